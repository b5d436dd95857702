/*
 * Describes a named view of a layout with composition, unit-override and data-point range
 * settings, plus an in-memory list of its layers and helpers that build configuration keys. The
 * layer list is neither stored in the database nor serialized to XML.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
namespace ZENRITIX.Data.EF
{
    [Serializable]
    public class View
    {
        public int Id { get; set; }

        public int LayoutId { get; set; }

        public string Name { get; set; }

        public int CompositionMode { get; set; }

        public bool OverrideCalculatedUnits { get; set; }

        public int MeasurementTypeUnits { get; set; }

        public double MinimumDataPoint { get; set; }

        /// <summary>
        /// New views default to a range of 0 to 100.
        /// </summary>
        public double MaximumDataPoint { get; set; } = 100;

        /// <summary>
        /// Makes a shallow copy with Id reset to 0. ViewLayers is not duplicated, so the copy and
        /// the source share one list instance.
        /// </summary>
        public View Clone()
        {
            var copy = (View)MemberwiseClone();
            copy.Id = 0;
            return copy;
        }

        [NotMapped]
        [XmlIgnore]
        public List<ViewLayer> ViewLayers { get; set; }

        /// <summary>
        /// Returns "LayoutView" for every view, whatever its Id.
        /// </summary>
        public string GetViewConfigurationId()
        {
            return string.Format("LayoutView");
        }

        /// <summary>
        /// Appends Id, so a view with Id 7 gives "LayoutView Gradient 7", and a clone that has not
        /// yet been given an Id gives "LayoutView Gradient 0".
        /// </summary>
        public string GetGradientConfigurationId()
        {
            return string.Format("LayoutView Gradient {0}", Id);
        }

        public string GetFilterConfigurationId()
        {
            return string.Format("LayoutView Filters {0}", Id);
        }
    }
}
