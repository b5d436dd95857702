/*
 * Defines a filter that exposes one editor parameter of each kind: double, float, integer and
 * boolean. Each number has a 0 to 100 range. The float and integer values are presented as double
 * properties and narrowed when stored.
 */
using ZENRITIX.Core.Graphics.Filters;
using System;
using SharpDX.Toolkit.Content;
using SharpDX.Toolkit.Graphics;
using SharpDX.Toolkit;
using SharpDX;
using NLog;

namespace ZENRITIX.CoreModules.Graphics.Filters
{
    public class ControlTestFilter : Filter
    {
        #region Constructor
        public ControlTestFilter()
        {
        }
        #endregion

        #region Internal state
        private double doubleTest = 0d;
        private float floatTest = 0f;
        private int integerTest = 0;
        private bool boolTest = false;
        #endregion

        #region Filter implementation
        /// <summary>
        /// Returns a new instance, not a copy, so the current parameter values are not carried
        /// over.
        /// </summary>
        public override Filter New()
        {
            return new ControlTestFilter();
        }

        public override string Name
        {
            get
            {
                return "Control Test";
            }
        }

        [FilterParameter(Name = "Double test", Minimum = 0, Maximum = 100)]
        public double DoubleTest
        {
            get
            {
                return doubleTest;
            }

            set
            {
                doubleTest = value;
            }
        }

        [FilterParameter(Name = "Float test", Minimum = 0, Maximum = 100)]
        public double FloatTest
        {
            get
            {
                return floatTest;
            }

            set
            {
                // Narrowed to float on store, so reading back can differ slightly; for example,
                // 0.1 returns about 0.10000000149.
                floatTest = (float)value;
            }
        }

        [FilterParameter(Name = "Integer test", Minimum = 0, Maximum = 100)]
        public double IntegerTest
        {
            get
            {
                return integerTest;
            }

            set
            {
                // The cast truncates toward zero, so setting 42.9 stores and returns 42.
                integerTest = (int)value;
            }
        }

        [FilterParameter(Name = "Boolean test")]
        public bool BooleanTest
        {
            get
            {
                return boolTest;
            }

            set
            {
                boolTest = value;
            }
        }

        public override void Process(RenderTarget2D renderTarget)
        {
        }
        #endregion
    }
}
