/*
 * View-model for an A-scan display that exposes sample bytes, font size, a render counter, gates
 * with a selected gate, sample rate and material velocity as properties. Each setter passes its
 * backing field and the new value to the inherited Set helper, along with a lambda that names the
 * property.
 */
using ZENRITIX.CoreModules.Controls.GateEditor;
using ZENRITIX.Data.EF;
using ZENRITIX.Framework.Graphics;
using Milabex.DSP.UT;
using Milabex.WPF.Controls;
using Milabex.WPF.Core;
using Milabex.WPF.Services;
using System.Collections.Generic;

namespace ZENRITIX.CoreModules.Graphics.RenderHelpers
{
    public class NewAScanXamlContainerViewModel : ViewModelBase
    {
        private byte[] ascanData;

        public byte[] AScanData
        {
            get { return ascanData; }
            set { Set(() => AScanData, ref ascanData, value); }
        }

        private double fontSize;

        public double FontSize
        {
            get { return fontSize; }
            set { Set(() => FontSize, ref fontSize, value); }
        }

        private int renderCount;

        /// <summary>
        /// Nothing in this class changes RenderCount; it moves only when assigned from outside.
        /// </summary>
        public int RenderCount
        {
            get { return renderCount; }
            set { Set(() => RenderCount, ref renderCount, value); }
        }
        
        private List<GateInfo> gates;

        /// <summary>
        /// Adding to or removing from the current list keeps the same reference and so never goes
        /// through Set; only assigning a new list does.
        /// </summary>
        public List<GateInfo> Gates
        {
            get { return gates; }
            set { Set(() => Gates, ref gates, value); }
        }

        private GateInfo selectedGate;

        /// <summary>
        /// SelectedGate is stored on its own, and nothing here checks that it is one of the entries
        /// in Gates.
        /// </summary>
        public GateInfo SelectedGate
        {
            get { return selectedGate; }
            set { Set(() => SelectedGate, ref selectedGate, value); }
        }

        private double sampleRate;

        public double SampleRate
        {
            get { return sampleRate; }
            set { Set(() => SampleRate, ref sampleRate, value); }
        }

        private double materialVelocity;

        public double MaterialVelocity
        {
            get { return materialVelocity; }
            set { Set(() => MaterialVelocity, ref materialVelocity, value); }
        }

    }
}
