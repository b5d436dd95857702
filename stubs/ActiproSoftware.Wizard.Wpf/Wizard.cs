// Stand-in for Actipro's Wizard control (Wizard WPF library): shows one page at a time, with a caption,
// and Back, Next, Finish and Cancel buttons. Finish and Cancel raise their events and then close the
// window that holds the wizard (dialog result true or false) unless a handler marks them handled.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/wizard", "ActiproSoftware.Windows.Controls.Wizard")]

namespace ActiproSoftware.Windows.Controls.Wizard
{
    public class WizardPage : ContentControl
    {
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register(
            "Caption", typeof(string), typeof(WizardPage), new FrameworkPropertyMetadata(null));

        /// <summary>Whether the page shows Next; null: on every page but the last.</summary>
        public static readonly DependencyProperty NextButtonVisibleProperty = DependencyProperty.Register(
            "NextButtonVisible", typeof(bool?), typeof(WizardPage), new FrameworkPropertyMetadata(null, OnButtonPropertyChanged));

        /// <summary>Whether the page shows Finish; null: on the last page only.</summary>
        public static readonly DependencyProperty FinishButtonVisibleProperty = DependencyProperty.Register(
            "FinishButtonVisible", typeof(bool?), typeof(WizardPage), new FrameworkPropertyMetadata(null, OnButtonPropertyChanged));

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        public bool? NextButtonVisible
        {
            get { return (bool?)GetValue(NextButtonVisibleProperty); }
            set { SetValue(NextButtonVisibleProperty, value); }
        }

        public bool? FinishButtonVisible
        {
            get { return (bool?)GetValue(FinishButtonVisibleProperty); }
            set { SetValue(FinishButtonVisibleProperty, value); }
        }

        private static void OnButtonPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (ItemsControl.ItemsControlFromItemContainer(d) as Wizard)?.UpdateButtons();
        }
    }

    public class Wizard : ItemsControl
    {
        public static readonly DependencyProperty SelectedPageProperty = DependencyProperty.Register(
            "SelectedPage", typeof(WizardPage), typeof(Wizard),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((Wizard)d).ShowSelectedPage()));

        public static readonly DependencyProperty NextButtonTextProperty = DependencyProperty.Register(
            "NextButtonText", typeof(string), typeof(Wizard), new FrameworkPropertyMetadata("Next >"));

        public static readonly RoutedEvent FinishEvent = EventManager.RegisterRoutedEvent(
            "Finish", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Wizard));

        public static readonly RoutedEvent CancelEvent = EventManager.RegisterRoutedEvent(
            "Cancel", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Wizard));

        public Wizard()
        {
            var panel = new FrameworkElementFactory(typeof(DockPanel));
            var buttons = new FrameworkElementFactory(typeof(StackPanel));
            buttons.SetValue(DockPanel.DockProperty, Dock.Bottom);
            buttons.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            buttons.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
            buttons.SetValue(MarginProperty, new Thickness(8));
            foreach (string name in new[] { "Back", "Next", "Finish", "Cancel" })
            {
                var button = new FrameworkElementFactory(typeof(Button), "PART_" + name);
                button.SetValue(MinWidthProperty, 75.0);
                button.SetValue(MarginProperty, new Thickness(4, 0, 0, 0));
                button.SetValue(ContentControl.ContentProperty, name == "Back" ? "< Back" : name);
                button.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnButtonClick));
                buttons.AppendChild(button);
            }
            panel.AppendChild(buttons);
            var caption = new FrameworkElementFactory(typeof(TextBlock), "PART_Caption");
            caption.SetValue(DockPanel.DockProperty, Dock.Top);
            caption.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
            caption.SetValue(MarginProperty, new Thickness(8));
            panel.AppendChild(caption);
            panel.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            Template = new ControlTemplate(typeof(Wizard)) { VisualTree = panel };
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Grid)));
            Loaded += (s, e) => ShowSelectedPage();
        }

        public WizardPage SelectedPage
        {
            get { return (WizardPage)GetValue(SelectedPageProperty); }
            set { SetValue(SelectedPageProperty, value); }
        }

        public string NextButtonText
        {
            get { return (string)GetValue(NextButtonTextProperty); }
            set { SetValue(NextButtonTextProperty, value); }
        }

        public event RoutedEventHandler Finish
        {
            add { AddHandler(FinishEvent, value); }
            remove { RemoveHandler(FinishEvent, value); }
        }

        public event RoutedEventHandler Cancel
        {
            add { AddHandler(CancelEvent, value); }
            remove { RemoveHandler(CancelEvent, value); }
        }

        private int SelectedIndex => SelectedPage == null ? -1 : Items.IndexOf(SelectedPage);

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is WizardPage;
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            ShowSelectedPage();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ((Button)GetTemplateChild("PART_Next")).SetBinding(ContentControl.ContentProperty,
                new System.Windows.Data.Binding("NextButtonText") { Source = this });
            UpdateButtons();
        }

        private void ShowSelectedPage()
        {
            if (SelectedPage == null || !Items.Contains(SelectedPage))
            {
                var first = Items.OfType<WizardPage>().FirstOrDefault();
                if (first != SelectedPage)
                {
                    SelectedPage = first;
                    return;
                }
            }
            foreach (var page in Items.OfType<WizardPage>())
                page.Visibility = page == SelectedPage ? Visibility.Visible : Visibility.Collapsed;
            UpdateButtons();
        }

        internal void UpdateButtons()
        {
            var caption = GetTemplateChild("PART_Caption") as TextBlock;
            if (caption == null)
                return;
            int index = SelectedIndex;
            bool last = index == Items.Count - 1;
            caption.Text = SelectedPage?.Caption;
            caption.Visibility = string.IsNullOrEmpty(caption.Text) ? Visibility.Collapsed : Visibility.Visible;
            ((Button)GetTemplateChild("PART_Back")).IsEnabled = index > 0;
            ((Button)GetTemplateChild("PART_Next")).Visibility = (SelectedPage?.NextButtonVisible ?? !last) ? Visibility.Visible : Visibility.Collapsed;
            ((Button)GetTemplateChild("PART_Next")).IsEnabled = index >= 0 && !last;
            ((Button)GetTemplateChild("PART_Finish")).Visibility = (SelectedPage?.FinishButtonVisible ?? last) ? Visibility.Visible : Visibility.Collapsed;
        }

        private static void OnButtonClick(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            var wizard = button.TemplatedParent as Wizard;
            if (wizard == null)
                return;
            int index = wizard.SelectedIndex;
            switch (button.Name)
            {
                case "PART_Back":
                    if (index > 0)
                        wizard.SelectedPage = (WizardPage)wizard.Items[index - 1];
                    break;
                case "PART_Next":
                    if (index >= 0 && index + 1 < wizard.Items.Count)
                        wizard.SelectedPage = (WizardPage)wizard.Items[index + 1];
                    break;
                case "PART_Finish":
                    wizard.End(FinishEvent, true);
                    break;
                case "PART_Cancel":
                    wizard.End(CancelEvent, false);
                    break;
            }
        }

        private void End(RoutedEvent routedEvent, bool result)
        {
            var args = new RoutedEventArgs(routedEvent, this);
            RaiseEvent(args);
            if (args.Handled)
                return;
            Window window = Window.GetWindow(this);
            if (window == null)
                return;
            try
            {
                window.DialogResult = result;
            }
            catch (InvalidOperationException)
            {
                // Not shown as a dialog.
                window.Close();
            }
        }
    }
}
