/*
 * The event key for gradient activation, carrying GradientDataEventArgs.
 */
namespace ZENRITIX.Core.Events
{
    public class GradientDataActivatedEvent : PubSubEvent<GradientDataEventArgs>
    {

    }
}
