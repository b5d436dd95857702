namespace Milabex.WPF.Bootstrap
{
    /// <summary>
    /// A plug-in module that <see cref="ModuleLoader"/> finds in the program folder.
    /// </summary>
    public interface IModule
    {
        string Name { get; }

        /// <summary>
        /// Called once the module is created (on the loading thread).
        /// </summary>
        void Initialize();

        /// <summary>
        /// Called on the UI thread when the application starts: registers services and windows.
        /// </summary>
        void Load();

        void Unload();
    }
}
