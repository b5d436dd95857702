/*
 * Marks a filter property as a user-editable setting; Filter.BuildControls reads these values when
 * it creates controls.
 */
using System;

namespace ZENRITIX.Core.Graphics.Filters
{
    [AttributeUsage(AttributeTargets.Property)]
    public class FilterParameterAttribute : Attribute
    {
        #region Properties

        public String Name { get; set; }

        /// <summary>
        /// Minimum and Maximum are the clamp range that DoubleFilterControl applies to typed text;
        /// they are ignored for boolean settings.
        /// </summary>
        public Double Minimum { get; set; }

        public Double Maximum { get; set; }

        public String Unit { get; set; }

        #endregion
    }
}
