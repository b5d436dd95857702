/*
 * Declares a service with a single readable, settable enabled flag.
 */
namespace ZENRITIX.Core.Services
{
    public interface IGradientEditorService
    {
        bool IsEnabled { get; set; }
    }
}
