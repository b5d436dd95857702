/*
 * Declares lookup of an event object by its EventBase-derived, default-constructible type.
 */
namespace ZENRITIX.Core.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }
}
