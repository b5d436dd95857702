/*
 * Declares an empty class with only a parameterless constructor.
 */
namespace ZENRITIX.Core.Scripting
{
    public class PackageScriptFileType
    {
        public PackageScriptFileType()
        {
        }
    }
}
