namespace ZENRITIX.CoreModules.ViewModels.Dialogs
{
    /// <summary>
    /// Representation of composition mode in data composition through selection.
    /// </summary>
    public class CompositionMode
    {
        /// <summary>
        /// Id number of the composition mode.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Name of the composition mode.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Initializes a representation of composition mode in data composition through selection.
        /// </summary>
        /// <param name="id">Id number of the composition mode.</param>
        /// <param name="name">Name of the composition mode.</param>
        public CompositionMode(int id, string name)
        {
            this.Id = id;
            this.Name = name;
        }
    }
}
