/*
 * Returns the embedded resource stream named "MilaBex.Templates." followed by the template
 * name, or null when no such resource exists.
 */
using System.IO;
using System.Reflection;

namespace MilaBex.Templates
{
    public static class TemplateFiles
    {
        public static Stream GetTemplate(string template)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            return assembly.GetManifestResourceStream("MilaBex.Templates." + template);
        }
    }
}
