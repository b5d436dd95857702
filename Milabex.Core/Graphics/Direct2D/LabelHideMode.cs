namespace Milabex.Graphics.Direct2D
{
    /// <summary>
    /// When <see cref="Direct2DSurface.DrawLabel"/> leaves a label out.
    /// </summary>
    public enum LabelHideMode
    {
        /// <summary>The label is always drawn.</summary>
        Never,
        /// <summary>The label is left out when it does not fit in its bounds.</summary>
        Always,
        /// <summary>The short text is left out when the long one fits.</summary>
        IfOtherVisible,
        /// <summary>The label is left out when its position lies outside its bounds.</summary>
        OffScreen,
        /// <summary>Only the short text is drawn when the long one does not fit.</summary>
        MissingData
    }
}
