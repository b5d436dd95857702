/*
 * Typed lookup of per-user parameters, with flushing of one entry or all entries.
 */
using ZENRITIX.Data.EF;

namespace ZENRITIX.Core.Services
{
    public interface IConfigurationCache
    {
        T GetParameterValue<T>(User user, string name);

        void Flush(User user, string name);

        void Flush();
    }
}
