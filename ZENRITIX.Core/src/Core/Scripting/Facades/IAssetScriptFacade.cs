namespace ZENRITIX.Core.Scripting.Facades
{
    /// <summary>
    /// Represents an instance of an asset
    /// </summary>
    public interface IAssetScriptFacade
    {
        /// <summary>
        /// Gets the id of this instance
        /// </summary>
        int AssetId { get; }

        /// <summary>
        /// Gets the object type of this instance
        /// </summary>
        int ObjectType { get; }

        /// <summary>
        /// Gets or sets the name of the asset
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Creates an inspection for this asset
        /// </summary>
        /// <param name="name">The name of the inspection</param>
        /// <returns>The newly created inspection</returns>
        IInspectionScriptFacade CreateInspection(string name);

        /// <summary>
        /// Gets an inspection associated with this asset
        /// </summary>
        /// <param name="name">The name of the inspection</param>
        /// <returns>The inspection instance</returns>
        IInspectionScriptFacade GetInspection(string name);

        /// <summary>
        /// Adds a tag to this instance
        /// </summary>
        /// <param name="name">The name of this tag. Must be unique per instance</param>
        /// <param name="value">The value of the tag</param>
        void AddTag(string name, object value, bool readOnly = true);
    }
}
