/*
 * Declares an empty public class among the layout user actions; it has no base type, no members
 * and no behaviour.
 */
using ZENRITIX.Data.Model;
using ZENRITIX.CoreModules.Graphics.Shapes;
using SharpDX;
using System.Windows;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using Milabex.WPF.Core.UndoRedo;
using Milabex.Core;
using Plane = SharpDX.Plane;
using Ray = SharpDX.Ray;
using ZENRITIX.Data.EF;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions {
	/// <summary>
	/// Instances hold no state, so creating one does nothing.
	/// </summary>
	public class ModifyPlateUserAction {

  }
}
