/*
 * Caches parameter values by user and parameter name in memory, reading from
 * ConfigurationController only on a miss; Flush drops one entry or all of them, so the next read
 * goes back to the database.
 */
using ZENRITIX.Core.Services;
using ZENRITIX.Data;
using ZENRITIX.Data.EF;
using NLog;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace ZENRITIX.Reporting.Services
{
    public class ConfigurationCache : IConfigurationCache
    {
        //store cached values so we don't have to get them from the database each
        private Dictionary<string, object> cachedValues = new Dictionary<string, object>();
        private Logger logger = LogManager.GetLogger("Configuration Cache");

        public T GetParameterValue<T>(User user, string name)
        {
            var key = GetKey(user, name);

            // A stored null still counts as a hit; asking for the same key with an incompatible T
            // makes the cast throw.
            if (cachedValues.ContainsKey(key))
            {
                return (T)cachedValues[key];
            }

            using (var controller = new ZENRITIX.Data.Controllers.ConfigurationController())
            {
                var value = controller.GetParameterValue<T>(user, name);
                cachedValues[key] = value;
                logger.Trace("Loaded parameter '{0} = {1}'", name, value);
                return value;
            }
        }

        public void Flush(User user, string name)
        {
            var key = GetKey(user, name);

            if (cachedValues.ContainsKey(key))
            {
                cachedValues.Remove(key);
            }
        }

        public void Flush()
        {
            cachedValues.Clear();
        }

        private string GetKey(User user, string name)
        {
            // A null user maps to '*', so a call with name 'Theme' and no user uses the key
            // '*_Theme'.
            return string.Format("{0}_{1}", user == null ? "*" : user.Username, name);
        }
    }
}
