namespace Milabex.WPF.Core
{
    public enum AlignDirection
    {
        Left,
        Right,
        Top,
        Bottom
    }
}
