/*
 * Asks for a quick-action command line in a dialog and, when the dialog returns true, runs the
 * commands it contains. Commands are separated by commas. Each one is split on spaces into a
 * case-insensitive name and its parameters, and is run by handing a separate action to the
 * layout's ActionManager. This action therefore cannot be undone itself, while the actions it
 * starts are recorded by the ActionManager. A failing command is reported in a message box.
 */
using Milabex.WPF.Core.UndoRedo;
using System;
using Milabex.WPF.Localization;
using ZENRITIX.CoreModules.ViewModels.Dialogs;
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Graphics.Shapes.Items;
using Milabex.Core;
using Milabex.WPF.Services;
using ZENRITIX.Core.WPF;
using Milabex.WPF.Core;
using System.Linq;
using System.Globalization;
using System.Windows;
using ZENRITIX.Data.Model;
using ZENRITIX.Data.Controllers;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    public class QuickActionAction : LayoutAction
    {
        private Selection selection;

        public QuickActionAction(LayoutManager layoutManager, Selection selection) : base(layoutManager)
        {
            this.Name = TranslationManager.Instance.Translate("Quick_action");
            this.selection = selection;
        }

        protected override void ExecuteCore()
        {
            QuickActionDialogViewModel dialog = new QuickActionDialogViewModel();
            bool? result = ServiceManager.GetService<IWindowManagerService>().ShowDialog("Enter Quick Action command", "\\Views\\Images\\Toolbar\\application_go.png", dialog);
            // The dialog result is nullable; only an explicit true runs the commands, and false or
            // null leave the layout unchanged.
            if (result == true)
            {
                try
                {
                    ProcessQuickActionCommands(dialog.QuickActionCommandText);
                }
                catch (Exception ex)
                {
                    // An exception stops the remaining commands, while earlier ones have already
                    // run; for example, "M 10 5, R abc, ZF" moves the selection, fails on R and
                    // never zooms.
                    System.Windows.MessageBox.Show(ex.Message, this.Name, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void ProcessQuickActionCommands(string commandText)
        {
            foreach (string commandSequenceText in commandText.Split(','))
            {
                // Blank segments, such as those from a trailing comma or ",,", are skipped.
                if (string.IsNullOrWhiteSpace(commandSequenceText))
                    continue;

                ProcessQuickActionCommand(commandSequenceText);
            }
        }

        private void ProcessQuickActionCommand(string commandText)
        {
            // Empty entries are removed, so "  m   10  5 " becomes the name "m" with parameters
            // "10" and "5".
            string[] commandParameters = commandText.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (commandParameters.Length == 0)
                return;

            string commandName = commandParameters[0].Trim();
            string[] parameters = commandParameters.Skip(1).ToArray();
            // A name that matches no case is ignored without an error.
            switch (commandName.ToUpper())
            {
                case "AB":
                    AlignSelection(parameters, AlignDirection.Bottom);
                    break;
                case "AL":
                    AlignSelection(parameters, AlignDirection.Left);
                    break;
                case "AT":
                    AlignSelection(parameters, AlignDirection.Top);
                    break;
                case "AR":
                    AlignSelection(parameters, AlignDirection.Right);
                    break;
                case "CV":
                    CenterView(parameters);
                    break;
                case "M":
                    MoveSelection(parameters);
                    break;
                case "R":
                    AddSelectionRotation(parameters);
                    break;
                case "RR":
                    SetSelectionRotation(parameters);
                    break;
                case "SH":
                    StackSelection(parameters, TileDirection.Horizontal);
                    break;
                case "SV":
                    StackSelection(parameters, TileDirection.Vertical);
                    break;
                case "ZF":
                    ZoomFit(parameters);
                    break;
            }
        }

        protected override void UnExecuteCore()
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Runs only with exactly two parameters; other counts are ignored. Values are parsed with
        /// the invariant culture, so "M 1.5 -2" uses a dot as the decimal separator. The
        /// selection's current world bounds are passed as the initial bounds.
        /// </summary>
        private void MoveSelection(string[] parameters)
        {
            if (parameters.Length == 2)
            {
                double moveH = Double.Parse(parameters[0], CultureInfo.InvariantCulture);
                double moveV = Double.Parse(parameters[1], CultureInfo.InvariantCulture);
                this.LayoutManager.ActionManager.Execute(new MoveSelectionAction(this.LayoutManager, selection, selection.WorldBounds.Value, moveH, moveV));
            }
        }

        /// <summary>
        /// The parameters are ignored here, as they are for stacking and zoom-fit.
        /// </summary>
        private void AlignSelection(string[] parameters, AlignDirection direction)
        {
            this.LayoutManager.ActionManager.Execute(new AlignSelectionAction(this.LayoutManager, selection, direction));
        }

        private void StackSelection(string[] parameters, TileDirection direction)
        {
            this.LayoutManager.ActionManager.Execute(new StackSelectionAction(this.LayoutManager, selection, direction));
        }

        private void ZoomFit(string[] parameters)
        {
            this.LayoutManager.ActionManager.Execute(new ZoomFitAction(this.LayoutManager));
        }

        private void SetSelectionRotation(string[] parameters)
        {
            // Reads only the first parameter, so extra ones are ignored. With no parameter, the
            // index is out of range and the error reaches the message box.
            double rotation = Double.Parse(parameters[0], CultureInfo.InvariantCulture);
            this.LayoutManager.ActionManager.Execute(new SetSelectionRotationAction(this.LayoutManager, selection, rotation));
        }

        private void AddSelectionRotation(string[] parameters)
        {
            double rotation = Double.Parse(parameters[0], CultureInfo.InvariantCulture);
            // R rotates about the center of the selection's current world bounds; RR hands the
            // value to SetSelectionRotationAction instead.
            this.LayoutManager.ActionManager.Execute(new AddSelectionRotationAction(this.LayoutManager, selection, rotation, selection.WorldBounds.Value.GetCenter()));
        }

        private void CenterView(string[] parameters)
        {
            if (parameters.Length == 2)
            {
                double x = Double.Parse(parameters[0], CultureInfo.InvariantCulture);
                double y = Double.Parse(parameters[1], CultureInfo.InvariantCulture);
                // The y value is negated, so "CV 100 50" centers on Point(100, -50). Any parameter
                // count other than two uses the parameterless CenterDisplayAction.
                this.LayoutManager.ActionManager.Execute(new CenterDisplayAction(this.LayoutManager, new Point(x, -y)));
            }
            else
                this.LayoutManager.ActionManager.Execute(new CenterDisplayAction(this.LayoutManager));
        }
    }
}
