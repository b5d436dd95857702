/*
 * Code-behind for a user control whose constructor only loads its XAML content; it holds no logic
 * of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Milabex.Core;
using ZENRITIX.Data.Model;
using ZENRITIX.Data.EF;

namespace ZENRITIX.CoreModules.Controls
{
	public partial class PrefabPickerView : UserControl
	{
		#region Constructors

		public PrefabPickerView()
		{
			// Required to initialize variables
			InitializeComponent();
		}

		#endregion
	}
}
