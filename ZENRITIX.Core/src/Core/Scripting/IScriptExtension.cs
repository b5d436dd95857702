/*
 * Declares a script extension exposing a read-only name and description.
 */
namespace ZENRITIX.Core.Scripting
{
    public interface IScriptExtension
    {
        string Name { get; }

        string Description { get; }
    }
}
