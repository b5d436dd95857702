/*
 * Abstract script package whose Install does nothing unless a subclass overrides it.
 */
using ZENRITIX.Core.Scripting;
using Milabex.Core.Application;

namespace ZENRITIX.Framework
{
    public abstract class ScriptPackage : IScriptPackage
    {
        public virtual void Install(IApplicationHost applicationHost)
        {
        }
    }
}
