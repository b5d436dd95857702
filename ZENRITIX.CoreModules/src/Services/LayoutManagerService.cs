/*
 * Caches one NewLayoutManager per layout id. A lock makes concurrent callers for the same id share
 * one instance, and only the first caller starts the layout load.
 */
using System.Collections.Generic;
using ZENRITIX.Core.Services;
using Milabex.WPF.Services;

namespace ZENRITIX.CoreModules.Services
{
    public class LayoutManagerService : Service, ILayoutManagerService
    {
        private object layoutManagerLock = new object();
        private Dictionary<int, NewLayoutManager> layoutManagers = new Dictionary<int, NewLayoutManager>();

        public NewLayoutManager GetLayoutManager(int layoutId)
        {
            lock (layoutManagerLock)
            {
                if (layoutManagers.ContainsKey(layoutId))
                {
                    return layoutManagers[layoutId];
                }
                var newlm = new NewLayoutManager();
                layoutManagers.Add(layoutId, newlm);
                // The load is started but not awaited here, so the returned manager may still be
                // loading.
                newlm.LoadLayoutAsync(layoutId);
                return newlm;
            }
        }

        public void RemoveLayoutManager(NewLayoutManager layoutManager)
        {
            lock (layoutManagerLock)
            {
                // The entry is found by the manager's own Layout.Id, and removing an id that is
                // not cached does nothing.
                if (layoutManagers.ContainsKey(layoutManager.Layout.Id))
                {
                    layoutManagers.Remove(layoutManager.Layout.Id);
                }
            }
        }
    }
}
