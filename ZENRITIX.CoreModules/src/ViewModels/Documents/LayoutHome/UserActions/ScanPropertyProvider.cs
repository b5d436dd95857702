using ZENRITIX.Data.EF;
using Milabex.WPF.Core;
using ZENRITIX.CoreModules.Services;
using Milabex.WPF.Core.UndoRedo;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions {
    public class ScanPropertyProvider : IHasProperties {

		/// <summary>
		/// The scan layout information
		/// </summary>
		ScanLayoutInfo scanLayoutInfo;

		/// <summary>
		/// The current layout manager
		/// </summary>
		LayoutManager layoutManager;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="scanLayoutInfo">The scan layout information</param>
		/// <param name="layoutManager">The layout manager</param>
		public ScanPropertyProvider(ScanLayoutInfo scanLayoutInfo,LayoutManager layoutManager) {			
			this.scanLayoutInfo = scanLayoutInfo;
			this.layoutManager = layoutManager;
		}

		/// <summary>
		/// Gets the instance of the properties wrapper
		/// </summary>
		public object GetProperties() {
			if(scanLayoutInfo.SourceType=="IMAGE") {
				return new ScanLayoutInfoImageProperties(scanLayoutInfo, layoutManager);
			} else {
				return new ScanLayoutInfoCScanProperties(scanLayoutInfo, layoutManager);
			}			
		}
	}
}
