/*
 * Provides the tree-view node for one inspection layout and carries out the layout-level actions:
 * opening its home document, removing it, duplicating it and loading its views as child nodes. The
 * constructor subscribes to event-aggregator events that keep the node in step with the rest of
 * the application: closed documents, view changes and scan reprocessing. Removal and duplication
 * run their database and file work on thread-pool tasks and update the tree afterwards.
 * Duplication copies every dependent row of the layout and uses an IdMapper to record old-to-new
 * ids, so the copies point at each other and not at the source rows. Because each copy looks up
 * ids mapped by earlier steps, the order of the duplication steps matters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;

using ZENRITIX.Core.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.Services.Importers;
using ZENRITIX.CoreModules.ViewModels.Documents;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome;
using ZENRITIX.CoreModules.ViewModels.Treeview;
using ZENRITIX.Data;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using Group = ZENRITIX.Data.EF.Group;
using ZENRITIX.Data.Model;

using Milabex.Core;
using Milabex.WPF;
using Milabex.WPF.Core;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;

namespace ZENRITIX.CoreModules.ViewModels
{
	public class LayoutViewModel : TreeViewItemViewModel
	{
		private Layout layout;
		private IWindowManagerService windowManager;
		private bool isLockedForReprocessing;

		/// <summary>
		/// Splits a setting name into a text part and a trailing number. For example, "LayoutView
		/// 12" gives Name "LayoutView" and ViewId "12": the greedy [\w\s]+ first takes the digits
		/// too, then backs off until a whitespace and a digit run are left. The pattern is not
		/// anchored, so in "A 3 4" Name is "A 3" and ViewId is "4".
		/// </summary>
		private const string VIEWSETTING_REGEX = @"(?<Name>[\w\s]+)\s(?<ViewId>\d+)";

		#region Constructors and Initialization

		/// <summary>
		/// The node subscribes to its events at construction. UnsubscribeEvents is only reached
		/// after a successful removal, so until then the aggregator keeps calling this node's
		/// handlers.
		/// </summary>
		public LayoutViewModel(Layout layout, InspectionLayoutFolderViewModel parentFolder) : base(parentFolder, true)
		{
			this.layout = layout;
			this.windowManager = ServiceManager.GetService<IWindowManagerService>();
			SubscribeEvents();
		}

		private void SubscribeEvents()
		{
			IEventAggregator eventAggregator = ServiceManager.GetService<IEventAggregator>();
			eventAggregator.GetEvent<DocumentItemClosedEvent>().Subscribe(OnDocumentItemClosed);
			eventAggregator.GetEvent<LayoutViewsModifiedEvent>().Subscribe(OnLayoutViewsModified);
			eventAggregator.GetEvent<ScanReprocessingStartedEvent>().Subscribe(OnScanReprocessingStarted);
			eventAggregator.GetEvent<ScanReprocessingFinishedEvent>().Subscribe(OnScanReprocessingFinished);
		}

		private void UnsubscribeEvents()
		{
			IEventAggregator eventAggregator = ServiceManager.GetService<IEventAggregator>();

			eventAggregator.GetEvent<DocumentItemClosedEvent>().Unsubscribe(OnDocumentItemClosed);
			eventAggregator.GetEvent<LayoutViewsModifiedEvent>().Unsubscribe(OnLayoutViewsModified);
			eventAggregator.GetEvent<ScanReprocessingStartedEvent>().Unsubscribe(OnScanReprocessingStarted);
			eventAggregator.GetEvent<ScanReprocessingFinishedEvent>().Unsubscribe(OnScanReprocessingFinished);
		}

		/// <summary>
		/// Locks the node only when the reprocessing belongs to this layout; the comparison is by
		/// Id, not by object reference.
		/// </summary>
		private void OnScanReprocessingStarted(ScanReprocessingEventArgs obj)
		{
			if (layout.Id == obj.Layout.Id)
			{
				IsLockedForReprocessing = true;
			}
		}

		/// <summary>
		/// Clears the lock on any finished event, whatever layout or scan it concerns.
		/// </summary>
		private void OnScanReprocessingFinished(ScanEventArgs obj)
		{
			IsLockedForReprocessing = false;
		}

		public bool IsLockedForReprocessing
		{
			get { return isLockedForReprocessing; }
			// Set stores the value and raises the property-change notification for
			// IsLockedForReprocessing, so bound UI can react to the lock.
			set { Set(() => IsLockedForReprocessing, ref isLockedForReprocessing, value); }
		}

		#endregion

		/// <summary>
		/// Opens or focuses this layout's home document. If a document is already open, it is
		/// activated and switched to the given view. Otherwise a new LayoutHomeViewModel is built
		/// and registered with the window manager. ViewDocument stays set until
		/// OnDocumentItemClosed clears it, which is what lets a later call open a fresh document.
		/// </summary>
		public void ShowDocument(View view = null)
		{
			if (ViewDocument != null)
			{
				ServiceManager.GetService<IWindowManagerService>().ActivateDocument(ViewDocument);
				(ViewDocument as LayoutHomeViewModel).SetView(view);
			}
			else
			{
				ServiceManager.GetService<ILocationExplorerService>().SetCursor(System.Windows.Input.Cursors.Wait);
				// Pumps the dispatcher so the wait cursor is drawn before the blocking database
				// calls below.
				DispatcherHelper.DoEvents();
				using (InspectionController inspectionController = new InspectionController())
				using (LayoutController layoutController = new LayoutController())
				using (ConfigurationController configController = new ConfigurationController())
				{
					// With no view requested, the user parameter decides between the first view of
					// the layout and no view at all. If the layout has no views, FirstOrDefault
					// leaves view null anyway.
					if (view == null && (configController.GetParameterValue<bool>(UserContext.ActiveUser, "param_OpenFirstView")))
					{
						view = layoutController.ListViews(Layout).FirstOrDefault();
					}

					// The LayoutManager needs both the parent inspection and the layout; the
					// inspection is read fresh through the inspection's Id.
					LayoutManager layoutManager = new LayoutManager(inspectionController.GetInspection(Layout.InspectionId), Layout);
					this.ViewDocument = new LayoutHomeViewModel(layoutManager, view, false);
					ServiceManager.GetService<IWindowManagerService>().AddDocument(this.ViewDocument);
				}

				ServiceManager.GetService<ILocationExplorerService>().SetCursor(System.Windows.Input.Cursors.Arrow);
			}
		}

		/// <summary>
		/// Matches by reference, so only the closing of this node's own document resets
		/// ViewDocument.
		/// </summary>
		private void OnDocumentItemClosed(DocumentItemEventArgs obj)
		{
			if(obj.ViewModel == this.ViewDocument)
			{
				this.ViewDocument = null;
			}
		}

		#region RemoveLayoutCommand

		public ICommand RemoveLayoutCommand { get; private set; }

		/// <summary>
		/// Asks for confirmation, then deletes the layout on a thread-pool task. The continuation
		/// registered through GetAwaiter().OnCompleted runs after the task ends, whether it
		/// succeeded or failed. The wait message is always hidden. The tree node is removed and the
		/// events unsubscribed only when the task has no exception, so a failed delete leaves the
		/// node in place.
		/// </summary>
		public void DoRemoveLayout(object parameter)
		{
			if (this.windowManager.Confirm("This action cannot be undone\r\nAre you sure you want to continue?"))
			{
				this.windowManager.ShowWaitMessage("Removing layout", false, false, true);

				// Open documents are closed before the delete starts, while the layout rows still
				// exist.
				CloseDocuments(false);

				Task task = Task.Run(() =>
				{
					using (LayoutController layoutController = new LayoutController())
					{
						layoutController.RemoveLayout(this.layout);
					}
				});

				task.GetAwaiter().OnCompleted(() =>
				{
					if (task.Exception == null)
					{
						// Reading task.Exception in the check above also observes any failure, so
						// the exception is not rethrown here.
						this.Parent.Children.Remove(this);
						UnsubscribeEvents();
					}
					this.windowManager.HideWaitMessage();
				});
			}
		}

		/// <summary>
		/// Rebuilds the child view nodes when the views of this layout change. While the node still
		/// holds its dummy child, the children have not been loaded yet, and the later lazy load
		/// will read the current views anyway.
		/// </summary>
		private void OnLayoutViewsModified(LayoutViewEventArgs args)
		{
			if(args.Layout.Id == this.layout.Id)
			{
				if(!this.HasDummyChild)
				{
					this.Children.Clear();
					this.LoadChildren();
				}
			}
		}

		#endregion

		#region DuplicateLayout

		public ICommand DuplicateLayoutCommand { get; private set; }

		/// <summary>
		/// Saves the open document first so unsaved edits are in the database before it is copied.
		/// DoDuplicateLayoutAsync is not awaited, so this method returns as soon as the copy
		/// starts.
		/// </summary>
		public void DoDuplicateLayout(object param)
		{
			if (this.ViewDocument != null)
			{
				(ViewDocument as LayoutHomeViewModel).SaveLayout();
			}

			DoDuplicateLayoutAsync();
		}

		/// <summary>
		/// This method remaps the views used within the UserSetting named "LayoutView", which
		/// saves the list of views last displayed within Layout X (Example LayoutView 6 : LayoutView X).
		/// Since the duplicate layout has new view ids, the userSetting needs to be updated to 
		/// use those new ids so that we don't match with the 
		/// incorrect Ids with the views.
		/// </summary>
		/// <param name="userSetting">
		/// The user setting which contains the views used with the layout.
		/// </param>
		private void RemapLayoutViewSetting(UserSetting userSetting, IdMapper idMapper)
		{
			// A name that does not match is left unchanged.
			Match m = Regex.Match(userSetting.Name, VIEWSETTING_REGEX);
			if (m.Success)
			{
				string name = m.Groups["Name"].Value;
				// ViewId holds only digits, so the parse fails only on values beyond int range.
				// That exception reaches the catch in DoDuplicateLayoutAsync.
				int viewId = int.Parse(m.Groups["ViewId"].Value, System.Globalization.CultureInfo.InvariantCulture);

				int newViewId = idMapper.GetNewId(ObjectType.View, viewId);

				string viewName = string.Format("{0} {1}", name, newViewId);

				userSetting.Name = viewName;
			}
		}

		/// <summary>
		/// Copies the attachment file under a new GUID name in the attachment folder and returns
		/// the full path. DuplicateDocumentData returns only the file id instead. File.Copy without
		/// overwrite throws if the target exists, and it throws if the source file is missing.
		/// </summary>
		private string DuplicateAttachmentData(Attachment attachment)
		{
			string fileId = Guid.NewGuid().ToString();
			string path = Path.Combine(ServiceManager.GetService<IFileManagerService>().AttachmentPath, fileId);

			File.Copy(attachment.Path, path);

			return path;
		}

		/// <summary>
		/// Copies every attachment of one source parent onto its copy. The parent must already be
		/// mapped in idMapper, because the new ParentId is looked up there. Id is set to 0 so the
		/// store assigns a fresh one. The mapping then records whatever Id the add leaves on
		/// newAttachment. DXFAttachmentID settings later use that mapping.
		/// </summary>
		private void DuplicateAttachments(ObjectType parentType, int parentId, IdMapper idMapper)
		{
			using (AttachmentController controller = new AttachmentController())
			{
				List<Attachment> attachments = controller.ListAttachments(parentId, parentType);

				foreach (Attachment attachment in attachments)
				{
					Attachment newAttachment = attachment.Clone();
					newAttachment.ParentId = idMapper.GetNewId(parentType, attachment.ParentId);
					newAttachment.Id = 0;
					newAttachment.Path = DuplicateAttachmentData(attachment);

					controller.AddAttachment(newAttachment);
					idMapper.MapID(ObjectType.Attachment, attachment.Id, newAttachment.Id);
				}
			}
		}

		/// <summary>
		/// Documents keep only a file id relative to DocumentPath. The copy gets a new GUID id in
		/// the same folder, and that id is returned instead of a path.
		/// </summary>
		public string DuplicateDocumentData(ManagedDocument document)
		{
			string fileId = Guid.NewGuid().ToString();

			IFileManagerService fileManager = ServiceManager.GetService<IFileManagerService>();
			string originalPath = Path.Combine(fileManager.DocumentPath, document.FileId);
			string newPath = Path.Combine(fileManager.DocumentPath, fileId);

			File.Copy(originalPath, newPath);

			return fileId;
		}

		/// <summary>
		/// Same pattern as DuplicateAttachments: the parent must be mapped first, the Id is reset,
		/// and the file is copied before the row is added.
		/// </summary>
		private void DuplicateDocuments(ObjectType parentType, int parentId, IdMapper idMapper)
		{
			using (DocumentController documentController = new DocumentController())
			{
				List<ManagedDocument> documents = documentController.ListDocuments(parentId, parentType);

				foreach (var doc in documents)
				{
					ManagedDocument newDoc = doc.Clone();
					newDoc.ParentId = idMapper.GetNewId(parentType, doc.ParentId);
					newDoc.Id = 0;
					newDoc.FileId = DuplicateDocumentData(doc);
					documentController.AddDocument(newDoc);
					idMapper.MapID(ObjectType.Document, doc.Id, newDoc.Id);

				}
			}
		}

		/// <summary>
		/// Notes have no file to copy, only a row. The ParentId.Value read expects each listed note
		/// to carry a parent id.
		/// </summary>
		private void DuplicateNotes(ObjectType parentType, int parentId, IdMapper idMapper)
		{
			using (NoteController controller = new NoteController())
			{
				List<Note> notes = controller.ListNotes(parentId, parentType);

				foreach (Note note in notes)
				{
					Note newNote = note.Clone();
					newNote.ParentId = idMapper.GetNewId(parentType, note.ParentId.Value);
					newNote.Id = 0;

					controller.AddNote(newNote);
					idMapper.MapID(ObjectType.Note, note.Id, newNote.Id);
				}
			}
		}

		/// <summary>
		/// Copies the layout and everything hanging off it inside one Task.Run. The order is:
		/// layout, groups, scan groups, scan infos, shape kinds, plates, tracks, views, settings,
		/// and last the group primary entities, because each step reads ids mapped by earlier ones.
		/// On an exception, the partly built layout is deleted and the message is written to the
		/// wait window. On success, a node for the copy is added to the same folder.
		/// </summary>
		public async void DoDuplicateLayoutAsync()
		{
			Layout duplicateLayout = null;

			ServiceManager.GetService<IWindowManagerService>().ShowWaitMessage(TranslationManager.Instance.Translate("Duplicating_layout"), true, true, true);

			try
			{
			await Task.Run(() =>
			{
				using (GroupController groupController = new GroupController())
				using (ConfigurationController configController = new ConfigurationController())
				using (ShapeController shapeController = new ShapeController())
				using (LayoutController layoutController = new LayoutController())
				using (PlateController plateController = new PlateController())
				{
					IdMapper idMapper = new IdMapper();

					// duplicateLayout is captured by the lambda, so the catch block can still see
					// the layout if it was created before the failure.
					duplicateLayout = new Layout();
					duplicateLayout.Description = layout.Description + " (Copy)";
					duplicateLayout.InspectionId = layout.InspectionId;
					duplicateLayout.Name = layout.Name + " (Copy)";

					layoutController.AddLayout(duplicateLayout);
					// Saving here gives duplicateLayout its Id before it is mapped and used as
					// LayoutId by every child row below.
					layoutController.SaveChanges();

					idMapper.MapID(ZENRITIX.Data.Model.ObjectType.Layout, this.layout.Id, duplicateLayout.Id);

					//Duplicate Any Attachments
					DuplicateAttachments(ObjectType.Layout, this.layout.Id, idMapper);

					// Duplicate Groups 
					List<Group> oldGroups = groupController.ListGroups(this.layout);
					List<Group> newGroups = new List<Group>();
					// First pass: the clones still carry the source groups' parent GroupId values,
					// which are remapped in the next loop.
					foreach (Group group in oldGroups)
					{
						Group newGroup = group.Clone() as Group;
						newGroup.LayoutId = duplicateLayout.Id;
						groupController.AddGroup(newGroup);
						idMapper.MapID(ObjectType.Group, group.Id, newGroup.Id);
						newGroups.Add(newGroup);
					}

					// Second pass, because a parent group can come after its child in oldGroups
					// and would not be mapped yet during the first loop. A GroupId of null or 0
					// means no parent group and is left as is.
					foreach (Group group in newGroups)
					{
						if (group.GroupId.HasValue)
						{
							if (group.GroupId.Value != 0)
							{
								group.GroupId = idMapper.GetNewId(ObjectType.Group, group.GroupId.Value);
								groupController.UpdateGroup(group);
							}
						}
					}

					//Duplicate ScanGroups
					List<ScanGroup> scanGroups = layoutController.ListScanGroups(this.layout);
					// Scan groups must be mapped before scan layout infos and view layers, which
					// both look up ScanGroup ids.
					foreach (ScanGroup scanGroup in scanGroups)
					{
						ScanGroup newScanGroup = scanGroup.Clone() as ScanGroup;
						newScanGroup.LayoutId = duplicateLayout.Id;

						layoutController.AddScanGroup(newScanGroup);
						idMapper.MapID(ObjectType.ScanGroup, scanGroup.Id, newScanGroup.Id);
					}

					List<ScanLayoutInfo> scanLayoutInfos = layoutController.ListScanLayoutInfos(this.layout);
					foreach (ScanLayoutInfo infoToDuplicate in scanLayoutInfos)
					{
						ScanLayoutInfo newScanLayoutInfo = infoToDuplicate.Clone() as ScanLayoutInfo;

						if (newScanLayoutInfo.GroupId.HasValue)
						{
							if (newScanLayoutInfo.GroupId.Value != 0)
							{
								newScanLayoutInfo.GroupId = idMapper.GetNewId(ObjectType.Group, newScanLayoutInfo.GroupId.Value);
							}
						}

						newScanLayoutInfo.LayoutId = duplicateLayout.Id;
						// A ScanGroupId that is not nullable is always remapped, unlike the
						// optional GroupId above.
						newScanLayoutInfo.ScanGroupId = idMapper.GetNewId(ObjectType.ScanGroup, newScanLayoutInfo.ScanGroupId);

						layoutController.AddScanLayoutInfo(newScanLayoutInfo);
						idMapper.MapID(ObjectType.ScanLayoutInfo, infoToDuplicate.Id, newScanLayoutInfo.Id);
					}

					//Areas
					List<Area> areas = shapeController.ListAreas(this.layout);
					// Areas, measurements, markers, B-scans, shapes and plates follow the same
					// steps: remap the optional group, point at the new layout, add, map the id,
					// then copy the attachments, notes and documents of the source item.
					foreach (Area area in areas)
					{
						Area newArea = area.Clone() as Area;

						if (newArea.GroupId.HasValue)
						{
							if (newArea.GroupId.Value != 0)
							{
								newArea.GroupId = idMapper.GetNewId(ObjectType.Group, newArea.GroupId.Value);
							}
						}

						newArea.LayoutId = duplicateLayout.Id;

						shapeController.AddArea(newArea);
						idMapper.MapID(ObjectType.Area, area.Id, newArea.Id);

						DuplicateAttachments(ObjectType.Area, area.Id, idMapper);
						DuplicateNotes(ObjectType.Area, area.Id, idMapper);
						DuplicateDocuments(ObjectType.Area, area.Id, idMapper);
					}

					//Measurements
					List<Measurement> measurements = shapeController.ListMeasurements(this.layout);
					foreach (Measurement measurement in measurements)
					{
						Measurement newMeasurement = measurement.Clone() as Measurement;

						if (newMeasurement.GroupId.HasValue)
						{
							if (newMeasurement.GroupId.Value != 0)
							{
								newMeasurement.GroupId = idMapper.GetNewId(ObjectType.Group, newMeasurement.GroupId.Value);
							}
						}

						newMeasurement.LayoutId = duplicateLayout.Id;

						shapeController.AddMeasurement(newMeasurement);
						idMapper.MapID(ObjectType.Measurement, measurement.Id, newMeasurement.Id);

						DuplicateAttachments(ObjectType.Measurement, measurement.Id, idMapper);
						DuplicateNotes(ObjectType.Measurement, measurement.Id, idMapper);
						DuplicateDocuments(ObjectType.Measurement, measurement.Id, idMapper);

					}

					//Markers
					List<Marker> markers = shapeController.ListMarkers(this.layout);
					foreach (Marker marker in markers)
					{
						Marker newMarker = marker.Clone() as Marker;

						if (newMarker.GroupId.HasValue)
						{
							if (newMarker.GroupId.Value != 0)
							{
								newMarker.GroupId = idMapper.GetNewId(ObjectType.Group, newMarker.GroupId.Value);
							}
						}

						newMarker.LayoutId = duplicateLayout.Id;

						if (newMarker.ScanId.HasValue)
						{
							// A marker's ScanId is looked up in the ScanLayoutInfo map, so scan
							// layout infos must be copied before markers. The original marker's
							// value is used as the key.
							newMarker.ScanId = idMapper.GetNewId(ObjectType.ScanLayoutInfo, marker.ScanId.Value);
						}

						shapeController.AddMarker(newMarker);
						idMapper.MapID(ObjectType.Marker, marker.Id, newMarker.Id);

						DuplicateAttachments(ObjectType.Marker, marker.Id, idMapper);
						DuplicateNotes(ObjectType.Marker, marker.Id, idMapper);
						DuplicateDocuments(ObjectType.Marker, marker.Id, idMapper);
					}

					//BScan Lines
					List<BScan> bScans = shapeController.ListBScans(this.layout);
					foreach (BScan scan in bScans)
					{
						BScan newBScan = scan.Clone() as BScan;

						if (newBScan.GroupId.HasValue)
						{
							if (newBScan.GroupId.Value != 0)
							{
								newBScan.GroupId = idMapper.GetNewId(ObjectType.Group, newBScan.GroupId.Value);
							}
						}

						newBScan.LayoutId = duplicateLayout.Id;

						shapeController.AddBScan(newBScan);
						idMapper.MapID(ObjectType.BScan, scan.Id, newBScan.Id);

						DuplicateAttachments(ObjectType.BScan, scan.Id, idMapper);
						DuplicateNotes(ObjectType.BScan, scan.Id, idMapper);
						DuplicateDocuments(ObjectType.BScan, scan.Id, idMapper);
					}

					List<Shape> shapes = shapeController.ListShapes(this.layout);
					foreach (Shape shape in shapes)
					{
						// The clone is made through the ICloneable interface and cast back to
						// Shape.
						Shape newShape = (Shape)((ICloneable)shape).Clone();

						if (newShape.GroupId.HasValue)
						{
							if (newShape.GroupId.Value != 0)
							{
								newShape.GroupId = idMapper.GetNewId(ObjectType.Group, newShape.GroupId.Value);
							}
						}

						newShape.LayoutId = duplicateLayout.Id;

						shapeController.AddShape(newShape);
						idMapper.MapID(ObjectType.Shape, shape.Id, newShape.Id);

						DuplicateAttachments(ObjectType.Shape, shape.Id, idMapper);
						DuplicateNotes(ObjectType.Shape, shape.Id, idMapper);
						DuplicateDocuments(ObjectType.Shape, shape.Id, idMapper);
					}

					//Plate pieces
					List<PlateInfo> plates = plateController.ListPlates(this.layout);
					foreach (PlateInfo plate in plates)
					{
						PlateInfo newPlate = plate.Clone() as PlateInfo;

						if (newPlate.GroupId.HasValue)
						{
							if (newPlate.GroupId.Value != 0)
							{
								newPlate.GroupId = idMapper.GetNewId(ObjectType.Group, newPlate.GroupId.Value);
							}
						}

						newPlate.LayoutId = duplicateLayout.Id;

						plateController.AddPlate(newPlate);
						idMapper.MapID(ObjectType.Plate, plate.Id, newPlate.Id);

						DuplicateAttachments(ObjectType.Plate, plate.Id, idMapper);
						DuplicateNotes(ObjectType.Plate, plate.Id, idMapper);
						DuplicateDocuments(ObjectType.Plate, plate.Id, idMapper);
					}

					//Tracks
					List<TrackInfo> tracks = plateController.ListTracks(this.layout);
					// Tracks get their group and layout remapped like the other items, but no
					// attachments, notes or documents are copied for them.
					foreach (TrackInfo track in tracks)
					{
						TrackInfo newTrack = track.Clone() as TrackInfo;
						if (newTrack.GroupId.HasValue)
						{
							if (newTrack.GroupId.Value != 0)
							{
								newTrack.GroupId = idMapper.GetNewId(ObjectType.Group, newTrack.GroupId.Value);
							}
						}

						newTrack.LayoutId = duplicateLayout.Id;

						plateController.AddTrack(newTrack);
						idMapper.MapID(ObjectType.Track, track.Id, newTrack.Id);
					}

					//Views
					List<View> views = layoutController.ListViews(this.layout);
					// Each view's layers are listed from the source view and pointed at the new
					// view and the new scan group. Layer ids are not recorded in idMapper.
					foreach (View view in views)
					{
						View newView = view.Clone() as View;
						newView.LayoutId = duplicateLayout.Id;
						layoutController.AddView(newView);
						idMapper.MapID(ObjectType.View, view.Id, newView.Id);

						List<ViewLayer> layers = layoutController.ListViewLayers(view);
						foreach (ViewLayer viewLayer in layers)
						{
							ViewLayer newLayer = viewLayer.Clone() as ViewLayer;

							newLayer.ScanGroupId = idMapper.GetNewId(ObjectType.ScanGroup, viewLayer.ScanGroupId);
							newLayer.ViewId = newView.Id;

							layoutController.AddViewLayer(newLayer);
						}
					}

					// User settings are copied after views and attachments, because two kinds of
					// setting hold ids of those.
					List<UserSetting> layoutSettings = configController.ListUserSettings(layout.Id, ObjectType.Layout);

					foreach (UserSetting userSetting in layoutSettings)
					{
						UserSetting newUserSetting = userSetting.Clone();

						// Settings named LayoutView<n> carry a view id in the name, and
						// RemapLayoutViewSetting rewrites it. For example, "LayoutView 6" becomes
						// "LayoutView 15" when view 6 was copied as view 15.
						if (newUserSetting.Name.StartsWith("LayoutView"))
						{
							RemapLayoutViewSetting(newUserSetting, idMapper);
						}

						// The DXFAttachmentID value is an attachment id stored as text. A value
						// that is not an integer throws FormatException, which ends the whole
						// duplication through the catch below.
						if (newUserSetting.Name == "DXFAttachmentID")
						{
							int attachmentId = int.Parse(userSetting.Value, System.Globalization.CultureInfo.InvariantCulture);
							newUserSetting.Value = idMapper.GetNewId(ObjectType.Attachment, attachmentId).ToString();
						}

						newUserSetting.OwnerId = duplicateLayout.Id;
						newUserSetting.Id = 0;
						configController.AddUserSetting(newUserSetting);
					}

					// Runs last because a group's primary entity can be any of the item types
					// mapped above. A PrimaryEntityId of 0 means no primary entity.
					foreach (Group group in newGroups)
					{
						if (group.PrimaryEntityId != 0)
						{
							ObjectType primaryEntityType = (ObjectType)group.PrimaryEntityType;

							switch (primaryEntityType)
							{
								// For these three types the id is looked up in the Plate map. For
								// example, a group with type KeyGeometry and id 7 receives the new
								// id recorded for Plate 7.
								case ObjectType.KeyMeasurement:
								case ObjectType.KeyGeometry:
								case ObjectType.GeometryPoint:
									primaryEntityType = ObjectType.Plate;
									break;
							}

							group.PrimaryEntityId = idMapper.GetNewId(primaryEntityType, group.PrimaryEntityId);

							groupController.UpdateGroup(group);
						}
					}
				}
			});
			}
			catch (Exception ex)
			{
				// Only a layout that was saved, with a non-zero Id, is removed. Errors during this
				// removal are swallowed so the original message is still shown.
				if (duplicateLayout != null && duplicateLayout.Id != 0)
				{
					try
					{
						using (LayoutController layoutController = new LayoutController())
						{
							layoutController.RemoveLayout(duplicateLayout);
						}
					}
					catch (Exception)
					{
					}
				}

				ServiceManager.GetService<IWindowManagerService>().WaitOutputWriteln(ex.Message);
				ServiceManager.GetService<IWindowManagerService>().SetWaitComplete();
				// Returning here skips adding a tree node for the failed copy.
				return;
			}

			// This runs after the await, on the context captured when the method started, so the
			// tree is changed from the caller's thread.
			LayoutViewModel newLayout = new LayoutViewModel(duplicateLayout, (InspectionLayoutFolderViewModel)this.Parent);
			this.Parent.Children.Add(newLayout);

			ServiceManager.GetService<IWindowManagerService>().WaitOutputWriteln("Finished...");
			ServiceManager.GetService<IWindowManagerService>().SetWaitComplete();
		}

		#endregion

		#region RenameLayout

		public ICommand RenameLayoutCommand { get; private set; }

		public void DoRenameLayout(object parameter)
		{
			LocationHelper.RenameLayout(this);
		}

		#endregion

		#region ImportDataCommand

		public ICommand ImportCommand { get; private set; }

		public void DoImport(object parameter)
		{
			LocationHelper.ImportData(this);
		}

		#endregion

		#region OpenLayoutCommand

		public ICommand ViewLayoutCommand { get; private set; }

		/// <summary>
		/// A parameter that is not a View becomes null through the as cast, so both branches end up
		/// opening the layout with no specific view.
		/// </summary>
		public void DoViewLayout(object parameter)
		{
			if(parameter != null)
			{
				LocationHelper.ViewLayout(this, parameter as View);
			}
			else
			{
				LocationHelper.ViewLayout(this, null);
			}


			//reenable creating splits
			ServiceManager.GetService<IEventAggregator>().GetEvent<DocumentItemClosedEvent>().Unsubscribe(OnDocumentItemClosed);
			// Takes the closed-document handler off and adds it back, so after this call the
			// handler is registered even if an earlier Unsubscribe had removed it.
			ServiceManager.GetService<IEventAggregator>().GetEvent<DocumentItemClosedEvent>().Subscribe(OnDocumentItemClosed);
		}

		#endregion

		public override int Id
		{
			get { return this.layout.Id; }
		}

		/// <summary>
		/// Assigning the same name does nothing. A new name changes only the in-memory Layout
		/// entity, with nothing saved here, then raises the notification and renames the open
		/// document if there is one.
		/// </summary>
		public override string Name
		{
			get { return this.layout.Name; }
			set
			{
				if (this.layout.Name != value)
				{
					this.layout.Name = value;
					NotifyPropertyChanged(() => Name);

					if (this.ViewDocument != null)
						(ViewDocument as LayoutHomeViewModel).Rename(layout.Name);
				}
			}
		}

		public Layout Layout
		{
			get { return layout; }
		}

		public override ObjectType ObjectType
		{
			get { return ObjectType.Layout; }
		}

		/// <summary>
		/// Adds one ViewViewModel per view of the layout, in the order ListViews returns them.
		/// OnLayoutViewsModified clears Children before calling this again, so nodes are not added
		/// twice.
		/// </summary>
		protected override void LoadChildren()
		{
			MouseUtils.SetBusyState();

			using (LayoutController layoutController = new LayoutController())
			{
				List<View> views = layoutController.ListViews(layout);

				foreach (View view in views)
				{
					Children.Add(new ViewViewModel(view, this));
				}
			}
		}

		public void ReloadView()
		{
		}

		/// <summary>
		/// Does nothing when no document is open. Otherwise it clears the selection before removing
		/// the scan from the renderer, then forces a redraw so the scan disappears at once.
		/// </summary>
		public void RemoveScanFromView(Scan scan)
		{
			if (this.ViewDocument != null)
			{
				LayoutHomeViewModel homeModel = this.ViewDocument as LayoutHomeViewModel;
				homeModel.DoClearSelection(null);
				homeModel.LayoutManager.Renderer.RemoveScan(scan);
				homeModel.ForceDraw();
			}
		}
	}
}
