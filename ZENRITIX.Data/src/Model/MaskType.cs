/*
 * Mask shapes, solid or gradient and rectangle or circle, numbered 1 to 4.
 */
namespace ZENRITIX.Data.Model
{
    public enum MaskType
    {
        SolidRect = 1,
        SolidCircle = 2,
        GradientRect = 3,
        GradientCircle = 4
    }
}
