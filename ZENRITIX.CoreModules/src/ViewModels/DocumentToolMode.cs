/*
 * Four document tool modes: select, drag, rectangle select or none.
 */
namespace ZENRITIX.CoreModules.ViewModels
{
    public enum DocumentToolMode { Select, Drag, RectangleSelect, None }
}
