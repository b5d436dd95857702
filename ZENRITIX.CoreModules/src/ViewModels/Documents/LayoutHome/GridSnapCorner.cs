/*
 * Names the four corners, from top-left to bottom-right, for grid snapping.
 */
namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome
{
    public enum GridSnapCorner { TopLeft, TopRight, BottomLeft, BottomRight }
}
