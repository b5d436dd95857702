namespace ZENRITIX.Framework.Scripting
{
    /// <summary>
    /// Marks a framework type that script extensions (<see cref="ScriptExtension{T}"/>) can target.
    /// Kept here, beside ScriptExtension, so that ZENRITIX.Framework and ZENRITIX.Core need no cycle.
    /// </summary>
    public interface IExtensible
    {
    }

    /// <summary>
    /// Marks an item that scripts can look up by path through IApplicationHost.GetItem.
    /// </summary>
    public interface IFrameworkItem
    {
    }
}
