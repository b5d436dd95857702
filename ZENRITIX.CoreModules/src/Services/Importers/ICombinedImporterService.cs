/*
 * Contract for importing scans from a file: Init receives a MipRenderer, and ImportFile takes an
 * inspection, a file path, layout and custom options and an ImportResult, and returns a Scan list.
 */
using ZENRITIX.CoreModules.ViewModels;
using ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards;
using ZENRITIX.Data.EF;
using ZENRITIX.Devices;
using Milabex.Core.Commands;
using Milabex.Core.Logging;
using System.Collections.Generic;
using System.Windows;

namespace ZENRITIX.CoreModules.Services.Importers
{
    public interface ICombinedImporterService
    {
        void Init(MipRenderer mipRenderer);
        List<Scan> ImportFile(Inspection inspection, string filePath, ImportOptions layoutOptions, ICustomImportOptions customOptions, ImportResult result);
    }
}
