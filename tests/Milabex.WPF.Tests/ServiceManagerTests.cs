using System.Linq;
using Milabex.WPF.Services;
using Xunit;

namespace Milabex.WPF.Tests
{
    public class ServiceManagerTests
    {
        public interface IImporter { }
        public interface IUnregistered { }
        public abstract class ImporterBase : Service, IImporter { }
        public class CsvImporter : ImporterBase { }
        public class RmsImporter : ImporterBase { }

        [Fact]
        public void ServicesAreFoundByTheirInterfaceAndByWhatTheyAre()
        {
            var csv = new CsvImporter();
            var rms = new RmsImporter();
            // Modules register their concrete types (ServiceManager.AddService(typeof(CSVImportService), ...)).
            ServiceManager.AddService(typeof(CsvImporter), csv, ServiceLifetime.Singleton);
            ServiceManager.AddService(typeof(RmsImporter), rms);

            Assert.Same(csv, ServiceManager.GetService<CsvImporter>());
            Assert.Equal(new object[] { csv, rms }, ServiceManager.GetServices<IImporter>().Cast<object>());
            Assert.Equal(new object[] { csv, rms }, ServiceManager.GetServices<ImporterBase>().Cast<object>());
            Assert.True(ServiceManager.HasService<ImporterBase>());
            Assert.False(ServiceManager.HasService<IUnregistered>());
            Assert.Null(ServiceManager.GetService<IUnregistered>());
        }
    }
}
