using System;
using System.Collections.Generic;
using System.Linq;

namespace MilaBex
{
    /// <summary>
    /// The colour bands of a palette: each ColourSettings runs from its start colour at
    /// startRatio to its end colour at endRatio, ratios from 0 to 1.
    /// </summary>
    [Serializable]
    public class ColourSettingsList : List<ColourSettings>
    {
        /// <summary>
        /// A copy whose band limits are moved so that the end of the first band lies at ratio,
        /// the rest stretched in proportion: for a black 0-0.5 / white 0.5-1 list, TweakList(0.1f)
        /// gives black 0-0.1 and white 0.1-1.
        /// </summary>
        public ColourSettingsList TweakList(float ratio)
        {
            var result = new ColourSettingsList();
            if (Count == 0)
                return result;
            var pivot = this.OrderBy(c => c.startRatio).First().endRatio;
            Func<float, float> move = r => r <= pivot
                ? (pivot <= 0 ? ratio : r / pivot * ratio)
                : (pivot >= 1 ? 1 : ratio + (r - pivot) / (1 - pivot) * (1 - ratio));
            foreach (var band in this)
            {
                var copy = new ColourSettings(band);
                copy.startRatio = move(band.startRatio);
                copy.endRatio = move(band.endRatio);
                result.Add(copy);
            }
            return result;
        }
    }
}
