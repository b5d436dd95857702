/*
 * Declares an empty class that has no members, state or behavior.
 */
using ZENRITIX.Core;
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Services;
using ZENRITIX.Data.EF;
using NLog;
using Milabex.WPF.Services;

namespace ZENRITIX.CoreModules.Documents
{
    public class DocumentImporter
    {
    }
}
