/*
 * Represents one imported scan group's link to the target View picked for it in the import wizard,
 * along with its data source details and unit names. Changing SelectedView first passes the
 * previously picked view back to the wizard's shared binding bookkeeping, then claims the new one
 * there and refreshes its unit name. The selectable list always starts with EmptyView, followed by
 * a per-row list that can be sorted or extended with a newly created view.
 */
using ZENRITIX.Data;
using ZENRITIX.Data.EF;
using System.Collections.Generic;
using System.Linq;

namespace ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards
{
	public class LayerViewBinding: Milabex.WPF.Core.ViewModelBase
	{
		public string DeviceName { get; set; }
		public ScanGroup ScanGroup { get; set; }
		public string ScanGroupName { get; set; }
		public string DataSourceName { get; set; }
		public int MeasurementType { get; set; }
		public string DataSourceMeasurementTypeName { get; set; }
		public string DataSourceMeasurementUnitName { get; set; }
		public string viewMeasurementUnitName;
		public string ViewMeasurementUnitName
		{
			get { return viewMeasurementUnitName; }
			set { Set(() => ViewMeasurementUnitName, ref viewMeasurementUnitName, value); }
		}
		private View selectedView;
		public View SelectedView
		{
			get { return selectedView; }
			set
			{
				if (SelectedView != null && SelectedView.Id != 0)//if already a existing view is selected add to existing bindings.
				{
					ImportDataWizardDialogViewModel.AddViewToLayerBinding(SelectedView, ScanGroupName, this);
				}
				// Set reports true only when the value actually changed; a null view or one with
				// Id 0 counts as no view and clears the unit name.
				if (Set(() => SelectedView, ref selectedView, value))
				{
					if (SelectedView != null && SelectedView.Id != 0)
					{
						ImportDataWizardDialogViewModel.RemoveViewFromLayerBinding(SelectedView, ScanGroupName, this);
						// The stored MeasurementTypeUnits number is cast to the enum so the
						// provider can return its display name.
						ViewMeasurementUnitName = MeasurementNameProvider.GetMeasurementTypeUnitName((MeasurementDataTypeUnits)SelectedView.MeasurementTypeUnits);
					}
					else
						ViewMeasurementUnitName = "";

				}
			}
		}
		public System.Windows.Input.ICommand CreateNewViewCommand { get; private set; }

		void DoCreateNewView(object param)
		{
			// A null result means no view was created; otherwise the view is listed, the list
			// refreshed, and selected, which runs the setter's binding bookkeeping.
			View createdView = ImportDataWizardDialogViewModel.CreateNewView();
			if (createdView != null)
			{
				AvailableViewsInternal.Add(createdView);
				NotifyPropertyChanged(() => AvailableViews);
				SelectedView = createdView;
			}
		}
		public IEnumerable<View> AvailableViews
		{
			get
			{
				// Built lazily, so each read reflects the current internal list.
				yield return EmptyView;
				foreach (var view in AvailableViewsInternal)
				{
					yield return view;
				}
			}
		}
		public View EmptyView { get; set; }

		public void SortViews()
		{
			// EmptyView is not in this list, so it stays first after sorting by Name.
			AvailableViewsInternal = AvailableViewsInternal.OrderBy(v => v.Name).ToList();
			NotifyPropertyChanged(() => AvailableViews);
		}
		internal List<View> AvailableViewsInternal { get; private set; } = new List<View>();
		public ImportDataWizardDialogViewModel ImportDataWizardDialogViewModel { get; private set; }
		public LayerViewBinding(ImportDataWizardDialogViewModel importDataWizardViewModel)
		{
			this.ImportDataWizardDialogViewModel = importDataWizardViewModel;
		}
	}
}
