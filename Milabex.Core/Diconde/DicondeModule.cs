namespace Milabex.Core.Diconde
{
    /// <summary>The DICONDE information module an attribute tag belongs to (stored as int).</summary>
    public enum DicondeModule
    {
        Component = 0,
        ComponentStudy = 1,
        Series = 2,
        Equipment = 3,
        Image = 4
    }
}
