/*
 * Base class for pooled components. PoolId starts at 0 and is settable only inside the assembly,
 * and CleanUp and Initialize are empty hooks for subclasses to override, as Transform3DComponent
 * does with CleanUp.
 */
using ZENRITIX.Framework.Graphics.Interface;

namespace ZENRITIX.Framework.Graphics
{
    public abstract class ComponentPoolable : IComponent
    {
        protected ComponentPoolable()
        {
            PoolId = 0;
        }

        internal int PoolId { get; set; }

        public virtual void CleanUp()
        {
        }

        public virtual void Initialize()
        {
        }
    }
}
