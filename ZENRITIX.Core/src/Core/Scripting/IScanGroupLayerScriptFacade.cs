/*
 * Declares a scan group layer exposing only a settable name.
 */
namespace ZENRITIX.Core.Scripting
{
    public interface IScanGroupLayerScriptFacade
    {
        string Name { get; set; }
    }
}
