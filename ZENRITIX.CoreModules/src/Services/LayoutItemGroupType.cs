namespace ZENRITIX.CoreModules.Services
{
    /// <summary>What made a layout group (Group.Type): the user (groups made in the layout have Type 0) or an import.</summary>
    public enum LayoutItemGroupType
    {
        UserItemGroup = 0,
        ImportItemGroup = 1
    }
}
