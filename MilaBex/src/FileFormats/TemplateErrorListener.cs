using System.Windows.Forms;
using Antlr4.StringTemplate;
using Antlr4.StringTemplate.Misc;
using MilaBex.FileFormats.ReportingTank;
using MilaBex.Forms;


namespace MilaBex.FileFormats
{
    /// <summary>
    /// Shows every StringTemplate error in a message box.
    /// </summary>
    public partial class TemplateErrorListener : ITemplateErrorListener
    {
        public void CompiletimeError(TemplateMessage msg)
        {
            Show(msg);
        }

        public void RuntimeError(TemplateMessage msg)
        {
            Show(msg);
        }

        public void IOError(TemplateMessage msg)
        {
            Show(msg);
        }

        public void InternalError(TemplateMessage msg)
        {
            Show(msg);
        }

        private static void Show(TemplateMessage msg)
        {
            MessageBox.Show(msg.ToString(), "Template error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
