/*
 * Checks every argument first, so any debugger can attach before the pipe runner starts.
 */
using MilaBex.SignalProcessing;
using System.Diagnostics;

namespace Filter
{
    class Program
    {
        static void Main(string[] args)
        {
            #region Start with debugging?
            {
                bool isRequested = false;
                foreach (string arg in args)
                {
                    // The match ignores case and looks for a substring, so "DEBUG=TRUE" or
                    // "nodebug=true" also count.
                    if (arg.ToLower().Contains("debug=true"))
                    {
                        isRequested = true;
                    }
                }
                if (isRequested == true)
                {
                    Debugger.Launch();
                }
            }
            #endregion

            // Passes null as its only argument; nothing from args reaches this call.
            SandboxHelper.RunExternalPipe(null);

        }
    }
}
