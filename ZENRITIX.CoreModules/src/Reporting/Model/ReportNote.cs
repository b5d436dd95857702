/*
 * A simple holder pairing a note's author with its text.
 */
namespace ZENRITIX.CoreModules.Reporting.Model
{
    public class ReportNote
    {
        public string Author { get; set; }
        public string Text { get; set; }
    }
}
