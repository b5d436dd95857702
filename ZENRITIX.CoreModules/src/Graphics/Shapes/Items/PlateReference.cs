/*
 * The plate corner a plate's dimensions are measured from (PlateInfo.PlateReference, 0 = none):
 * the forward/aft end at the upper/lower flange.
 */
namespace ZENRITIX.CoreModules.Graphics.Shapes.Items
{
    public enum PlateReference
    {
        FwdUpperFlange = 1,
        FwdLowerFlange = 2,
        AftUpperFlange = 3,
        AftLowerFlange = 4
    }
}
