namespace ZENRITIX.Core.Scripting.Facades
{
    public interface IComponentScriptFacade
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
        /// The name of this instance
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Creates an inspection for this instance
        /// </summary>
        /// <param name="name">The name of the inspection</param>
        /// <returns></returns>
        IInspectionScriptFacade CreateInspection(string name);

        /// <summary>
        /// Gets an inspection associated with this instance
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
