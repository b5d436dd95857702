/*
 * Joins the diagnostics of a compiler emit result into one string, one diagnostic per line,
 * keeping their order; no diagnostics yields an empty string.
 */
#region Includes

using System.Text;
using Microsoft.CodeAnalysis.Emit;

#endregion

namespace ZENRITIX.Core.Scripting
{
    public static class DiagnosticsHelper
    {
        public static string GetDiagnosticsMessage(EmitResult emitResult)
        {
            var sb = new StringBuilder();
            foreach (var diag in emitResult.Diagnostics)
            {
                sb.AppendLine(diag.ToString());
            }
            return sb.ToString();
        }
    }
}
