/*
 * Keeps a table that translates ids read during an import into the ids assigned on save, keyed by
 * object type plus old id so equal numbers of different types stay apart. MapID adds or overwrites
 * an entry, HasMapping and GetNewId query it, and Clear empties it.
 */
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Graphics.Loaders;
using ZENRITIX.CoreModules.Services.ExportManager;
using ZENRITIX.CoreModules.Services.Properties;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using System;
using System.Collections.Generic;

namespace ZENRITIX.CoreModules.Services.Importers
{
    public class IdMapper
    {
        Dictionary<Tuple<ObjectType, int>, int> mapLookup = new Dictionary<Tuple<ObjectType, int>, int>();

        public void MapID(ObjectType objectType, int oldId, int newId)
        {
            var tuple = new Tuple<ObjectType, int>(objectType, oldId);
            mapLookup[tuple] = newId;
        }

        public bool HasMapping(ObjectType objectType, int oldId)
        {
            // Ids of zero or below always report no mapping, even if MapID stored one.
            if (oldId <= 0)
                return false;

            var tuple = new Tuple<ObjectType, int>(objectType, oldId);
            return mapLookup.ContainsKey(tuple);
        }

        public int GetNewId(ObjectType objectType, int oldId)
        {
            // A result of 0 means either an input of 0 or no mapping. Negative ids are still
            // looked up here, unlike in HasMapping.
            if (oldId == 0)
                return 0;

            var tuple = new Tuple<ObjectType, int>(objectType, oldId);
            if (mapLookup.ContainsKey(tuple))
            {
                int newId = mapLookup[tuple];
                // Each successful remap writes a line to the window manager's wait output.
                Milabex.WPF.Services.ServiceManager.GetService<IWindowManagerService>().WaitOutputWriteln(String.Format("Remapped id for {0} : {1} -> {2}", tuple.Item1, tuple.Item2, newId));
                return newId;
            }
            return 0;
        }

        public void Clear()
        {
            mapLookup.Clear();
        }
    }
}
