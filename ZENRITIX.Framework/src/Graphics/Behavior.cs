/*
 * Per-entity logic with a setup hook, Initialize, and a per-run hook, Execute, each given the
 * entity.
 */
using ZENRITIX.Framework.Graphics.Interface;

namespace ZENRITIX.Framework.Graphics
{
    public abstract class Behavior
    {
        public abstract void Initialize(Entity entiy);
        public abstract void Execute(Entity entity);
    }
}
