/*
 * Pooled component that keeps the list of behaviours attached to one entity and finds one of them
 * by type.
 */
using System.Collections.Generic;
using System.Linq;
using ZENRITIX.Framework.Graphics.Interface;

namespace ZENRITIX.Framework.Graphics
{
    [ComponentPool(InitialSize = 5, IsResizable = true, ResizeSize = 20, IsSupportMultiThread = false)]
    public class BehaviorHostComponent : ComponentPoolable
    {
        public List<Behavior> Behaviors { get; private set; } = new List<Behavior>();

        public T GetBehavior<T>()
            where T : Behavior
        {
            // Single throws unless exactly one behaviour matches. The `is T` test also matches
            // subclasses of T, so two derived behaviours make the lookup fail.
            return (T)Behaviors.Where(b => b is T).Single();
        }
    }
}
