/*
 * Plain data holder that ties a view id to its measurement, the gates active in it and their
 * compiled gate byte code.
 */
namespace ZENRITIX.CoreModules.Controls.GateEditor
{
    using Milabex.IO.AScan;
    using System;
    using System.Collections.Generic;

    public class ViewGateConfiguration
    {
        public Int32 ViewId { get;  set; }
        public GateMeasurementInfo GateMeasurementInfo { get; set; }
        public List<GateInfo> ActiveGates { get; set; }
        public byte[] CompiledGateCode { get; set; }
    }
}
