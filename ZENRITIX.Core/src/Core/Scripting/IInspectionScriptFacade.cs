namespace ZENRITIX.Core.Scripting
{
    /// <summary>
    /// Represents an inspection on an asset/component
    /// </summary>
    public interface IInspectionScriptFacade
    {
        /// <summary>
        /// Gets the id of this instance
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Gets the object type of this instance
        /// </summary>
        int ObjectType { get; }

        /// <summary>
        /// Gets or sets the name of this instance
        /// </summary>
        string Name { get; set; }

        ILayoutScriptFacade GetLayout(string name);

        /// <summary>
        /// Creates a new layout for this instance
        /// </summary>
        /// <param name="name">The name of the new layout</param>
        /// <returns>The new layout</returns>
        ILayoutScriptFacade CreateLayout(string name);
    }
}
