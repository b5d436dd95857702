/*
 * Plain property bag for A-scan inputs: header info, a data reader, sample rate, gates, raw sample
 * bytes and font size.
 */
using Milabex.DSP.UT;
using Milabex.IO.AScan;
using Milabex.PDMS;
using System.Collections.Generic;
using System.Windows;

namespace ZENRITIX.CoreModules.Graphics.RenderHelpers
{
    /// <summary>
    /// It has no base class and raises no change events, so setting a property after a view has
    /// bound to it does not refresh that view.
    /// </summary>
    public class AScanXamlContainerViewModel
    {
        public AScanInfo AScanInfo { get; set; }
        public IAScanDataReader AScanDataReader { get; set; }
        public double SampleRate { get; set; }
        public List<AScanGateInfo> Gates { get; set; }
        public byte[ ] SampleData { get; set; }
        public double FontSize  { get; set; }

    }
}
