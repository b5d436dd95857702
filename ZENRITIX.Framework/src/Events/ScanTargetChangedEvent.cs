/*
 * Typed framework event carrying ScanTargetEventArgs; it adds no members of its own.
 */
namespace ZENRITIX.Framework.Events
{
    public class ScanTargetChangedEvent : FrameworkEvent<ScanTargetEventArgs>
    {

    }
}
