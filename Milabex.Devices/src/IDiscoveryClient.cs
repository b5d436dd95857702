/*
 * Runs discovery asynchronously and yields its results as a sequence of strings.
 */
namespace Milabex.Devices
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface IDiscoveryClient
    {
        Task<IEnumerable<string>> Discover();
    }
}
