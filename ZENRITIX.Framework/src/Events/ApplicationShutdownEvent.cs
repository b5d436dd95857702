/*
 * Typed framework event with no members of its own, carrying ApplicationEventArgs.
 */
namespace ZENRITIX.Framework.Events
{
    public class ApplicationShutdownEvent : FrameworkEvent<ApplicationEventArgs>
    {

    }
}
