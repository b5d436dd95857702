/*
 * Declares a package installed by passing it the application host.
 */
using ZENRITIX.Framework;

namespace ZENRITIX.Core.Scripting
{
    public interface IScriptPackage
    {
        void Install(IApplicationHost applicationHost);
    }
}
