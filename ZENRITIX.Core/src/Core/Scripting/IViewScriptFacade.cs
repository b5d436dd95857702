/*
 * Declares a named view to which scan group layers can be added.
 */
namespace ZENRITIX.Core.Scripting
{
    public interface IViewScriptFacade
    {
        string Name { get; set; }



        void AddLayer(IScanGroupLayerScriptFacade scanGroupLayerScriptFacade);
    }
}
