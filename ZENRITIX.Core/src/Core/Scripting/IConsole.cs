/*
 * Declares text output through Write and Writeline, each taking a message or a format with
 * arguments, plus Clear.
 */
namespace ZENRITIX.Core.Scripting
{
    public interface IConsole
    {
        void Write(string message);

        void Writeline(string message);

        void Write(string format, params object[] args);

        void Writeline(string format, params object[] args);

        void Clear();
    }
}
