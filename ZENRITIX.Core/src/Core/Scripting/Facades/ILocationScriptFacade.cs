namespace ZENRITIX.Core.Scripting.Facades
{
    /// <summary>
    /// Represents an instance of a location
    /// </summary>
    public interface ILocationScriptFacade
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

        ILocationScriptFacade CreateLocation(string name);

        IAssetScriptFacade CreateAsset(string name);
    }
}
