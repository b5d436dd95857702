namespace Milabex.WPF.Core
{
    /// <summary>
    /// An item whose editable properties the property editor shows.
    /// </summary>
    public interface IHasProperties
    {
        /// <summary>
        /// Returns the object whose properties the property grid edits.
        /// </summary>
        object GetProperties();
    }
}
