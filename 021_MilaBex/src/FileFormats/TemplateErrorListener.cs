using System.Windows.Forms;
using Antlr4.StringTemplate;
using MilaBex.FileFormats.ReportingTank;
using MilaBex.Forms;


namespace MilaBex.FileFormats
{
    public partial class TemplateErrorListener : ITemplateErrorListener
    {
    }
}
