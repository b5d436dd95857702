// Stand-in for Actipro's IntelliPrompt content types (SyntaxEditor WPF library).
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt
{
    /// <summary>Makes the content of a pop-up.</summary>
    public interface IContentProvider
    {
        object GetContent();
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;

    /// <summary>Content from a small HTML subset: &lt;b&gt;, &lt;i&gt;, &lt;br/&gt; and entities.</summary>
    public class HtmlContentProvider : IContentProvider
    {
        private static readonly Regex Token = new Regex(@"<(/?)(b|i|br)\s*/?>|[^<]+|<", RegexOptions.IgnoreCase);
        private readonly string html;

        public HtmlContentProvider(string html)
        {
            this.html = html ?? string.Empty;
        }

        public object GetContent()
        {
            var block = new TextBlock { TextWrapping = TextWrapping.Wrap };
            int bold = 0, italic = 0;
            foreach (Match m in Token.Matches(html))
            {
                string tag = m.Groups[2].Value.ToLowerInvariant();
                bool closing = m.Groups[1].Value == "/";
                if (tag == "b")
                    bold = Math.Max(0, bold + (closing ? -1 : 1));
                else if (tag == "i")
                    italic = Math.Max(0, italic + (closing ? -1 : 1));
                else if (tag == "br")
                    block.Inlines.Add(new LineBreak());
                else
                    block.Inlines.Add(new Run(WebUtility.HtmlDecode(m.Value))
                    {
                        FontWeight = bold > 0 ? FontWeights.Bold : FontWeights.Normal,
                        FontStyle = italic > 0 ? FontStyles.Italic : FontStyles.Normal
                    });
            }
            return block;
        }
    }

    /// <summary>
    /// The quick-info provider for indicator tags, registered as a language service. The plain editor
    /// shows no quick-info pop-ups, so nothing asks it for content.
    /// </summary>
    public class IndicatorQuickInfoProvider
    {
    }
}
