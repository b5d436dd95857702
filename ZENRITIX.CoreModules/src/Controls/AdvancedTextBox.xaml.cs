/*
 * Lets the user edit the note attached to the object currently selected in the property editor. A
 * button click reads that object and, if it implements IHasNotes, loads the first note stored for
 * it through NoteController. If there is none, a new note is created, seeded with older text kept
 * on the entity itself (area, marker or B-scan), and added. The body is then shown in a modal
 * editor dialog and written back with the current time only if the dialog is confirmed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Controls
{
	/// <summary>
	/// Interaction logic for LongTextbox.xaml
	/// </summary>
	public partial class LongTextbox : UserControl
	{
		public LongTextbox()
		{
			this.InitializeComponent();
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			var vm = Milabex.WPF.Services.ServiceManager.GetService<Core.Services.IPropertyEditorService>().SelectedObject;

			if (vm is Data.Model.IHasNotes)
			{
				using (Data.Controllers.NoteController controller = new Data.Controllers.NoteController())
				{
					Data.Model.IHasNotes item = vm as Data.Model.IHasNotes;
					// Only the first listed note is edited; any further notes for the same entity
					// are left alone.
					Data.EF.Note note = controller.ListNotes(item.EntityId, item.EntityType).FirstOrDefault();
					if (note == null)
					{
						note = new Data.EF.Note()
						{
							ObjectType = (int)item.EntityType,
							ParentId = item.EntityId
						};
						// The new note is added before the dialog opens, so it is kept even if the
						// user then cancels.
						note.Body = GetLegacyNoteText(item.EntityType, item.EntityId);
						controller.AddNote(note);
					}


					var noteEditorViewModel = new CoreModules.ViewModels.Dialogs.NoteEditorDialogViewModel();
					noteEditorViewModel.Notes = note.Body;

					bool? result = Milabex.WPF.Services.ServiceManager.GetService<Core.Services.IWindowManagerService>().ShowDialog(Milabex.WPF.Localization.TranslationManager.Instance.Translate("Edit_notes"), "Views/Images/Toolbar/comment_edit.png", noteEditorViewModel);
					// A null or false result skips the update, leaving body and date as stored.
					if (result.HasValue && result.Value == true)
					{
						note.Body = noteEditorViewModel.Notes;
						note.Date = DateTime.Now;
						controller.UpdateNote(note);
					}
				}
			}
		}

		private string GetLegacyNoteText(Data.Model.ObjectType itemType, int itemId)
		{
			switch (itemType)
			{
				case Data.Model.ObjectType.CScanArea:
					return GetLegacyAreaNoteText(itemId);

				case Data.Model.ObjectType.Marker:
				case Data.Model.ObjectType.PrefabMarker:
					return GetLegacyMarkerNoteText(itemId);

				case Data.Model.ObjectType.BScan:
					return GetLegacyBScanNoteText(itemId);

				// Entity types with no older text field start with an empty body.
				default:
					return "";
			}
		}

		/// <summary>
		/// Each lookup opens its own ShapeController and returns empty text when no entity has that
		/// id.
		/// </summary>
		private string GetLegacyBScanNoteText(int id)
		{
			using (Data.Controllers.ShapeController ctrl = new Data.Controllers.ShapeController())
			{
				Data.EF.BScan bscan = ctrl.GetBScan(id);
				if (bscan != null)
				{
					return bscan.Notes;
				}
				return "";
			}
		}

		private string GetLegacyAreaNoteText(int id)
		{
			using (Data.Controllers.ShapeController ctrl = new Data.Controllers.ShapeController())
			{
				Data.EF.Area area = ctrl.GetArea(id);
				if (area != null)
				{
					return area.Notes;
				}
				return "";
			}
		}

		private string GetLegacyMarkerNoteText(int id)
		{
			using (Data.Controllers.ShapeController ctrl = new Data.Controllers.ShapeController())
			{
				Data.EF.Marker marker = ctrl.GetMarker(id);
				if (marker != null)
				{
					return marker.Text;
				}
				return "";
			}
		}
	}

	public class LongTextEditor
	{
		public LongTextEditor()
		{
		}
	}
}
