/*
 * Holds one layer of a view, choosing a scan group, a gate name and a measurement type.
 */
using System;

namespace ZENRITIX.Data.EF
{
    [Serializable]
    public class ViewLayer
    {
        public int Id { get; set; }

        public int ViewId { get; set; }

        public int ScanGroupId { get; set; }

        public string GateName { get; set; }

        public int MeasurementType { get; set; }

        /// <summary>
        /// Makes a shallow copy with Id reset to 0. ViewId is kept, so the copy belongs to the same
        /// view.
        /// </summary>
        public ViewLayer Clone()
        {
            var copy = (ViewLayer)MemberwiseClone();
            copy.Id = 0;
            return copy;
        }
    }
}
