/*
 * Four nudge directions: up, down, left and right, for layout actions.
 */
namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    public enum NudgeDirection { Up, Down, Left, Right }
}
