/*
 * Holds the title and message of an information dialog plus two flags, DoNotShowAgain and
 * IsDoNotShowEnabled, which are false until a caller sets them. Every setter stores its value
 * through the base Set helper, passing a lambda that names the property being changed.
 */
namespace ZENRITIX.Core.ViewModels.Dialogs
{
	public class InformationDialogViewModel : DialogViewModel
	{
		private bool doNotShowAgain;
		private string informationTitle;
		private string informationMessage;
		private bool isDoNotShowEnabled;

		public bool DoNotShowAgain
		{
			get
			{
				return this.doNotShowAgain;
			}
			set
			{
				base.Set<bool>(() => this.DoNotShowAgain, ref this.doNotShowAgain, value);
			}
		}

		public string InformationTitle
		{
			get
			{
				return this.informationTitle;
			}
			set
			{
				base.Set<string>(() => this.InformationTitle, ref this.informationTitle, value);
			}
		}

		public string InformationMessage
		{
			get
			{
				return this.informationMessage;
			}
			set
			{
				base.Set<string>(() => this.InformationMessage, ref this.informationMessage, value);
			}
		}

		public bool IsDoNotShowEnabled
		{
			get
			{
				return this.isDoNotShowEnabled;
			}
			set
			{
				base.Set<bool>(() => this.IsDoNotShowEnabled, ref this.isDoNotShowEnabled, value);
			}
		}

		/// <summary>
		/// The constructor sets nothing, so both strings start as null.
		/// </summary>
		public InformationDialogViewModel()
		{
		}
	}
}
