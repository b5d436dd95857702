/*
 * Marker pin kinds with no explicit values, so they run from 0 to 4 in order.
 */
namespace ZENRITIX.Data.Model
{
    public enum MarkerType
    {
        GreenPin,
        RedPin,
        YellowPin,
        BluePin,
        AScanPin
    }
}
