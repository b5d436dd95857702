using System.IO;
using Milabex.WPF.Bootstrap;
using Xunit;

// Mono's test host now and then aborts when these classes load and scan assemblies side by side: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Milabex.WPF.Tests
{
    /// <summary>A module as the plug-ins write them.</summary>
    public class RecordingModule : IModule
    {
        public static int Initialized;
        public static int Loaded;

        public string Name
        {
            get { return "Recording"; }
        }

        public void Initialize() { Initialized++; }
        public void Load() { Loaded++; }
        public void Unload() { }
    }

    public class ModuleLoaderTests
    {
        [Fact]
        public void ModulesInTheFolderAreCreatedInitializedAndLoaded()
        {
            // The bootstrapper loads the modules of the program's folder; here, this test's folder.
            string folder = Path.GetDirectoryName(typeof(RecordingModule).Assembly.Location);
            var loader = new ModuleLoader();
            loader.LoadModulesFromDirectory(folder, false);

            Assert.Equal(1, RecordingModule.Initialized);
            Assert.Equal(0, RecordingModule.Loaded);

            loader.Startup();
            Assert.Equal(1, RecordingModule.Loaded);
        }
    }
}
