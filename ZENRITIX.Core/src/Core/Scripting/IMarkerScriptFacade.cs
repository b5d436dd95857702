/*
 * Declares a marker whose only member is a settable Point position.
 */
using System.Windows;

namespace ZENRITIX.Core.Scripting
{
    public interface IMarkerScriptFacade
    {
        Point Position { get; set; }
    }
}
