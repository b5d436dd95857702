/*
 * Render layers as bit flags: nine single-bit values from 1 to 256, then aliases that map shape
 * kinds onto one bit or a union of two.
 */
using System;

namespace ZENRITIX.Data.Model
{
    [Flags]
    public enum RenderLayer
    {
        Back = 1,
        Front = 2,
        Label = 4,
        Overlay = 8,

        // Draw passes of the layout renderer, and what shapes draw in them.
        Base = 16,
        Top = 32,
        Shared = 64,
        Inspection = 128,
        Marker = 256,
        CompartmentsAndPlates = Base,
        AlwaysBelow = Base,
        Content = Front,
        Annotation = Front,
        ViewSpecific = Front,
        Image = Front,
        Text = Top,
        Above = Top,
        Notation = Top,
        TopLayer = Top,
        /// <summary>
        /// Plates is 16 + 32 = 48, so HasFlag tests for Base and for Top both succeed.
        /// </summary>
        Plates = Base | Top,
        Background = Back | Front,
        /// <summary>
        /// Modifications and AlwaysTop are both 2 + 32 = 34, so they compare equal.
        /// </summary>
        Modifications = Front | Top,
        AlwaysTop = Front | Top
    }
}
