// Stand-in for Actipro's dock site layout serializer (docking WPF library): writes the windows of a dock
// site, their titles and where they are (container, side, floating or closed) as a small XML file.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace ActiproSoftware.Windows.Controls.Docking.Serialization
{
    public enum DockSiteSerializationBehavior
    {
        All,
        ToolWindowsOnly
    }

    /// <summary>The layout of one dock site, as XML.</summary>
    public class XmlDockSiteLayout
    {
        internal XElement Root { get; set; }
    }

    public class DockSiteLayoutSerializer
    {
        private readonly XmlDockSiteLayout layout;

        public DockSiteLayoutSerializer(XmlDockSiteLayout layout)
        {
            this.layout = layout ?? throw new ArgumentNullException(nameof(layout));
        }

        public DockSiteSerializationBehavior SerializationBehavior { get; set; }

        /// <summary>Records the current layout of the dock site in the layout.</summary>
        public void CreateRootNodeFor(DockSite dockSite)
        {
            if (dockSite == null)
                throw new ArgumentNullException(nameof(dockSite));
            layout.Root = new XElement("DockSiteLayout",
                dockSite.ToolWindows.Cast<DockingWindow>().Concat(dockSite.DocumentWindows).Select(WindowNode));
        }

        /// <summary>Writes the recorded layout, keeping only tool windows for ToolWindowsOnly.</summary>
        public void SaveToFile(string path)
        {
            if (layout.Root == null)
                throw new InvalidOperationException("CreateRootNodeFor must be called first.");
            var root = new XElement(layout.Root);
            if (SerializationBehavior == DockSiteSerializationBehavior.ToolWindowsOnly)
                root.Elements("DocumentWindow").Remove();
            root.Save(path);
        }

        private static XElement WindowNode(DockingWindow window)
        {
            TabControl host = window.Host;
            string state = !window.IsOpen ? "Closed" : host?.Parent is Window ? "Floating" : "Docked";
            string id = !string.IsNullOrEmpty(window.Name) ? window.Name : window.DataContext?.GetType().FullName ?? string.Empty;
            var node = new XElement(window is DocumentWindow ? "DocumentWindow" : "ToolWindow",
                new XAttribute("Id", id),
                new XAttribute("Title", window.Title ?? string.Empty),
                new XAttribute("State", state));
            if (window.IsOpen && host != null && !string.IsNullOrEmpty(host.Name))
                node.Add(new XAttribute("Container", host.Name));
            if (window.IsOpen && host != null)
            {
                node.Add(new XAttribute("Width", host.ActualWidth), new XAttribute("Height", host.ActualHeight));
                if (host.Parent is Window floating)
                    node.Add(new XAttribute("Left", floating.Left), new XAttribute("Top", floating.Top));
            }
            return node;
        }
    }
}
