// Stand-in for Actipro's parse request dispatchers (text library). This plain editor makes no parse
// requests, so a dispatcher only has to exist and be disposed.
using System;

namespace ActiproSoftware.Text.Parsing
{
    public interface IParseRequestDispatcher : IDisposable
    {
    }

    /// <summary>The dispatcher that documents use, set by the application.</summary>
    public static class AmbientParseRequestDispatcherProvider
    {
        public static IParseRequestDispatcher Dispatcher { get; set; }
    }
}

namespace ActiproSoftware.Text.Parsing.Implementation
{
    using ActiproSoftware.Text.Parsing;

    public class ThreadedParseRequestDispatcher : IParseRequestDispatcher
    {
        public void Dispose()
        {
        }
    }
}
