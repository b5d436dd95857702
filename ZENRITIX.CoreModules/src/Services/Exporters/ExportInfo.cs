/*
 * Holds the exporter version, defaulting to the current one, and the total exported data size.
 */
using System;

namespace ZENRITIX.CoreModules.Services.Exporters
{
  public class ExportInfo
  {
    public const int CURRENT_EXPORTER_VERSION = 3;

    public int ExporterVersion { get; set; } = CURRENT_EXPORTER_VERSION;
    public Int64 DataSize { get; set; }
  }
}
