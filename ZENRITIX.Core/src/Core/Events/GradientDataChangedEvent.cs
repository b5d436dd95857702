/*
 * The event key for gradient changes, carrying GradientDataEventArgs.
 */
namespace ZENRITIX.Core.Events
{
    public class GradientDataChangedEvent : PubSubEvent<GradientDataEventArgs>
    {

    }
}
