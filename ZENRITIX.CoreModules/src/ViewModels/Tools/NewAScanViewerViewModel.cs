/*
 * Backs an A-scan viewer and gate-measurement editor. It holds the current A-scan bytes, up to
 * five gates and a gate/operation diagram edited through GateEditorViewModel. Mouse handlers turn
 * control coordinates into a sample index and a 0–255 amplitude to place a gate, and gate results
 * come from IAScanViewerService in TrackGateIndex order. Measurements run on the selected OpenCL
 * device, and the returned floats are uploaded as a texture to the layout's ScanLayoutInfo.
 * Redraws are requested by bumping RenderCount. Event-aggregator subscriptions are made in the
 * constructor and dropped when a ToolItemClosedEvent names this instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ZENRITIX.Core.Controls;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.CoreModules.Controls.GateEditor;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.LicenseServer.Data;
using Milabex.Core;
using Milabex.DSP.UT;
using Milabex.IO.AScan;
using Milabex.WPF.Core;
using Milabex.WPF.Services;
using SharpDX.Toolkit.Graphics;
using System.IO;
using SharpDX.Direct3D11;
using Texture2D = SharpDX.Toolkit.Graphics.Texture2D;

namespace ZENRITIX.CoreModules.ViewModels.Tools
{
  /// <summary>
  /// AScan viewer view model.  View model for the a-scan viewer control.
  /// </summary>
  public class NewAScanViewerViewModel : ToolItemViewModel
  {
    #region Constants

    /// <summary>
    /// Maximum number of measurements that can be active at one time.
    /// </summary>
    private const int MAX_MEASUREMENT_COUNT = 1;

    /// <summary>
    /// Maximum number of gates that can be active on a measurement at one time.
    /// </summary>
    private const int MAX_GATE_COUNT = 5;

    #endregion Constants

    #region Constructor

    /// <summary>
    /// Constructor for AScan viewer view model - initializes internal properties.
    /// </summary>
    public NewAScanViewerViewModel()
    {
      Title = "AScan Viewer";
      // The editor must exist before IsEditEnabled is assigned at the end of the constructor,
      // because that setter attaches or detaches a GateEditorViewModel handler.
      GateEditorViewModel = new GateEditorViewModel();
      GateEditorViewModel.ElementSelected += GateEditorViewModel_ElementSelected;
      CreateCursors();
      // GetDevices has to run first: GetDefaultOpenCLDevice searches OpenCLDevices, which
      // GetDevices fills.
      GetDevices();
      // Assigning SelectedOpenCLDevice here goes through its setter, so the chosen device is also
      // initialised in the service and written back as the saved default.
      GetDefaultOpenCLDevice();
      SubscribeEvents();
      // The backing field starts as true, so this assignment is a real change: Set returns true,
      // the title becomes "AScan Viewer" and the GraphChanged handler is detached (it was never
      // attached, so the removal has no effect).
      IsEditEnabled = false;
    }

    private void SubscribeEvents()
    {
      // These subscriptions live on the shared aggregator; UnsubscribeEvents must remove exactly
      // the same two handlers.
      var eventAggregator = ServiceManager.GetService<IEventAggregator>();
      eventAggregator.GetEvent<MeasurementUnitChangedEvent>().Subscribe(OnMeasurementUnitChanged);
      eventAggregator.GetEvent<ToolItemClosedEvent>().Subscribe(OnToolItemClosed);
    }

    private void OnToolItemClosed(ToolItemEventArgs obj)
    {
      // The closed event is published for every tool item, so only the event naming this instance
      // triggers the unsubscribe.
      if (obj.ViewModel == this)
      {
        UnsubscribeEvents();
      }
    }

    private void UnsubscribeEvents()
    {
      var eventAggregator = ServiceManager.GetService<IEventAggregator>();
      eventAggregator.GetEvent<MeasurementUnitChangedEvent>().Unsubscribe(OnMeasurementUnitChanged);
      eventAggregator.GetEvent<ToolItemClosedEvent>().Unsubscribe(OnToolItemClosed);
    }

    private void OnMeasurementUnitChanged(MeasurementUnitEventArgs obj)
    {
      // Only unit changes raised by a layout home are handled, and only once this viewer has a
      // layout manager to compare against.
      if (obj.Host is LayoutHomeViewModel
        && layoutManager != null)
      {
        var layoutHome = (LayoutHomeViewModel)obj.Host;
        // Layouts are matched by Id so that a unit change in a different layout leaves this
        // viewer's unit alone.
        if (layoutManager.Layout.Id == layoutHome.LayoutManager.Layout.Id)
        {
          MeasurementUnit = obj.MeasurementUnit;
          // Re-reads the measurement at the last queried position so the shown value is converted
          // into the new unit at once.
          SetMeasurementValueFromPoint(lastMeasurementPosition);
        }
      }
    }

    private void OnScanReprocessed(ScanEventArgs obj)
    {
    }
    #endregion Constructor

    /// <summary>
    /// Pin A-scan mode (static display).
    /// </summary>
    public bool PinMode { get; set; }
    #region SampleRate

    private double sampleRate = 50.0;

    public double SampleRate
    {
      get
      {
        return sampleRate;
      }
      set
      {
        Set(() => SampleRate, ref sampleRate, value);
      }
    }

    #endregion

    #region MaterialVelocity

    private double materialVelocity = 4.96;

    public double MaterialVelocity
    {
      get
      {
        return materialVelocity;
      }
      set
      {
        Set(() => MaterialVelocity, ref materialVelocity, value);
      }
    }

    #endregion

    #region MeasurementUnit

    private MeasurementUnit measurementUnit = MeasurementUnit.Metric;

    public MeasurementUnit MeasurementUnit
    {
      get
      {
        return measurementUnit;
      }
      set
      {
        Set(() => MeasurementUnit, ref measurementUnit, value);
      }
    }

    #endregion

    #region SelectedOpenCLDevice

    private OpenCLDeviceInfo selectedOpenCLDevice;

    /// <summary>
    /// Selected OpenCL device.  The device used for re-processing.
    /// </summary>
    public OpenCLDeviceInfo SelectedOpenCLDevice
    {
      get
      {
         return selectedOpenCLDevice;
      }
      set
      {
        // Set returns true only when the device actually changes, so reselecting the same entry
        // neither reinitialises OpenCL nor rewrites the saved default.
        if (Set(() => SelectedOpenCLDevice, ref selectedOpenCLDevice, value))
        {
          // Clearing the selection leaves the service's OpenCL state as it was and saves nothing.
          if (SelectedOpenCLDevice != null)
          {
            ServiceManager.GetService<IAScanViewerService>().InitializeOpenCL(SelectedOpenCLDevice.Platform, SelectedOpenCLDevice.Device);
            SetDefaultOpenCLDevice();
          }
        }
      }
    }

   
    /// <summary>
    /// Save the default OpenCL device in the global settings.
    /// </summary>
    private void SetDefaultOpenCLDevice()
    {
      using (var configurationController = new ConfigurationController())
      {
        // The default is stored by device name under the key "DefaultOpenCLDevice" with arguments
        // 0, 0; GetDefaultOpenCLDevice must read with the same key and arguments.
        configurationController.SetGlobalSettingValue("DefaultOpenCLDevice", 0, 0, SelectedOpenCLDevice.Device.Name);
      }
    }

    /// <summary>
    /// Get the default OpenCL device from the global settings.
    /// </summary>
    private void GetDefaultOpenCLDevice()
    {
      using (var configurationController = new ConfigurationController())
      {
        // A null result means no default has been saved yet.
        var defaultDeviceName = configurationController.GetGlobalSettingValueOrDefault<string>("DefaultOpenCLDevice", 0, 0, null);
        if (defaultDeviceName != null)
        {
          // Devices are matched by name only, so if two devices share a name the first one in the
          // list wins.
          var deviceInfo = OpenCLDevices.FirstOrDefault(d => d.Device.Name == defaultDeviceName);
          if (deviceInfo != null)
          {
            SelectedOpenCLDevice = deviceInfo;
          }
        }
        // Falls back to the first device when nothing was saved or the saved name is no longer
        // present; with an empty list the selection stays null.
        if (SelectedOpenCLDevice == null && OpenCLDevices.Count > 0)
        {
          SelectedOpenCLDevice = OpenCLDevices[0];
        }
      }
    }

    #endregion SelectedOpenCLDevice

    #region OpenCLDevices

    /// <summary>
    /// Available OpenCL devices for re-processing.
    /// </summary>
    public List<OpenCLDeviceInfo> OpenCLDevices
    {
      get;
      private set;
    }
    /// <summary>
    /// Get a list of available OpenCL device for re-processing.
    /// </summary>
    public void GetDevices()
    {
      // The list is replaced wholesale and the change is announced explicitly, because this
      // auto-property does not raise notifications itself.
      OpenCLDevices = ServiceManager.GetService<IAScanViewerService>().GetOpenCLDevices();
      NotifyPropertyChanged(() => OpenCLDevices);
      if(OpenCLDevices.Count > 0)
      {
        IsOpenCLDeviceAvailable = true;
      }
      else
      {
        // Because GetDevices runs from the constructor, this warning appears each time a viewer is
        // created on a machine without a usable device.
        ServiceManager.GetService<IWindowManagerService>().ShowWarning("No suitable OpenCL device found, re-processing will not be available.\r\nPlease ensure that you have installed the latest drivers for your graphics card.");
        IsOpenCLDeviceAvailable = false;
      }
    }

    #endregion OpenCLDevices

    /// <summary>
    /// Whether an OpenCL device is available for re-processing or not.
    /// </summary>
    #region IsOpenCLDeviceAvailable

    private bool isOpenCLDeviceAvailable;

    public bool IsOpenCLDeviceAvailable
    {
      get
      {
        return isOpenCLDeviceAvailable;
      }
      set
      {
        Set(() => IsOpenCLDeviceAvailable, ref isOpenCLDeviceAvailable, value);
      }
    }

    #endregion IsOpenCLDeviceAvailable  
    /// <summary>
    /// Create cursors used in this view model.
    /// </summary>
    private void CreateCursors()
    {
      ActiveCursor = Cursors.Arrow;
      // Loads the grab cursor from a resource in this assembly; it is shown while the diagram is
      // panned with the middle mouse button.
      GrabCursorActive = new Cursor(System.Windows.Application.GetResourceStream(new Uri("/ZENRITIX.CoreModules;component/Views/Images/Cursors/grab_active.cur", UriKind.Relative)).Stream);
    }

    /// <summary>
    /// Scan that was loaded on to this view.
    /// </summary>
    public Scan Scan
    {
      get
      {
        return scan;
      }
      set
      {
        // The scan supplies the texture dimensions in DoCalculateMeasurements and is passed to the
        // gate calculation.
        Set(() => Scan, ref scan, value);
      }
    }
    private Scan scan;

    /// <summary>
    /// Receives the measurement texture produced by DoCalculateMeasurements.
    /// </summary>
    public ScanLayoutInfo ScanLayoutInfo { get; set; }

    /// <summary>
    /// View the gates are calculated for.
    /// </summary>
    public View ActiveView
    {
      get
      {
        return activeView;
      }
      set
      {
        // Passed together with Scan to the service when gate results are calculated.
        Set(() => ActiveView, ref activeView, value);
      }
    }
    private View activeView;

    /// <summary>
    /// Display mode for processing.
    /// </summary>
    public bool UseAlternativeGateMode
    {
      get
      {
        return useAlternativeGateMode;
      }
      set
      {
        Set(() => UseAlternativeGateMode, ref useAlternativeGateMode, value);
      }
    }
    private bool useAlternativeGateMode;

    public bool IsDirty
    {
      get
      {
        return isDirty;
      }
      set
      {
        // Set to true when a gate is placed with the mouse or the diagram changes; nothing in this
        // class sets it back to false.
        Set(() => IsDirty, ref isDirty, value);
      }
    }

    private bool isDirty;

    public AScanInfo AScanInfo
    {
      get
      {
        return aScanInfo;
      }
      set
      {
        Set(() => AScanInfo, ref aScanInfo, value);
      }
    }
    private AScanInfo aScanInfo;


    #region SelectedElement

    private ElementViewModel selectedElement;

    public ElementViewModel SelectedElement
    {
      get
      {
        return selectedElement;
      }
      set
      {
        // Selecting an element clears SelectedMeasurement, and a non-null SelectedMeasurement
        // clears SelectedElement. The Set guards stop these two setters from calling each other
        // endlessly, because the second assignment is either to null or to an unchanged value.
        if (Set(() => SelectedElement, ref selectedElement, value))
        {
          if (SelectedElement != null)
          {
            SelectedMeasurement = null;
            GateEditorViewModel.SetSelectedElement(SelectedElement);
          }
          else
          {
            // A null selection clears the editor's own selection too, keeping both views in step.
            GateEditorViewModel.ClearSelectedElements();
          }
        }
      }
    }

    private void GateEditorViewModel_ElementSelected(object sender, ElementSelectedEventArgs e)
    {
      // The previous gate is deselected first, so picking a non-gate element leaves no gate
      // highlighted or active.
      SelectedGate = null;
      if (!(e.Element is OutputElement)) //We don't allow deletion of the sole output element
      {
        IsRemovableGraphElementSelected = true;
      }
      else
      {
        IsRemovableGraphElementSelected = false;
      }
      if (e.Element is GateElement)
      {
        // For gate elements the gate becomes SelectedGate as well, which clears
        // SelectedMeasurement and redraws the A-scan.
        SelectedGate = (e.Element as GateElement).GateInfo;
      }
      // The order here matters: the SelectedGate setter publishes the gate as the property target,
      // and the publish below runs last, so the property panel ends up on the element itself, or
      // on nothing if the element has no properties.
      SelectedElement = e.Element;
      if (e.Element is IHasProperties)
      {
        ServiceManager.GetService<IEventAggregator>().GetEvent<PropertyTargetActivatedEvent>().Publish(
          new PropertyTargetActivatedEventArgs(((IHasProperties)e.Element)));
      }
      else
      {
        ServiceManager.GetService<IEventAggregator>().GetEvent<PropertyTargetActivatedEvent>().Publish(
          new PropertyTargetActivatedEventArgs(null));
      }
    }

    /// <summary>
    /// Find the element (gate) for the instance of the gateinfo specified.
    /// </summary>
    /// <param name="gateInfo">The gate info to retrieve the element for.</param>
    /// <returns></returns>
    private GateElement FindElementForGate(IEnumerable<ElementViewModel> elements, GateInfo gateInfo)
    {
      // Linear search returning the first gate element whose GateInfo compares equal with ==;
      // returns null when no element matches.
      foreach (var element in elements)
      {
        if (element is GateElement
          && ((element as GateElement).GateInfo) == gateInfo)
        {
          return (element as GateElement);
        }
      }
      return null;
    }

    #endregion SelectedElement

    /// <summary>
    /// Wether Ascan viewer item is selected, then will allow to remove that item on cancel command.
    /// </summary>
    #region IsRemovableGraphElementSelected

    private bool isRemovableGraphElementSelected;

    public bool IsRemovableGraphElementSelected
    {
      get
      {
        return isRemovableGraphElementSelected;
      }
      set
      {
        Set(() => IsRemovableGraphElementSelected, ref isRemovableGraphElementSelected, value);
      }
    }

    #endregion IsRemovableGraphElementSelected

    public override Size GetDefaultFloatSize()
    {
      return new Size(600, 600);
    }


    #region RemoveSelectedElementsCommand

    public ICommand RemoveSelectedElementsCommand { get; set; }

    private void DoRemoveSelectedElements(object param)
    {
      // Delegates to the same logic as the remove-element command.
      DoRemoveElement(param);
    }

    #endregion

    #region RemoveGateCommand

    public ICommand RemoveGateCommand { get; set; }

    private void DoRemoveGate(object param)
    {
      // Drops the gate from the gate list and detaches its property-change handler before its
      // elements are removed from the diagrams.
      RemoveGate(SelectedGate);
      // Each measurement that has a stored diagram loses its element for this gate, so the gate
      // vanishes from every measurement and not only from the open diagram.
      foreach (var measurement in Measurements)
      {
        if (measurement.GateMeasurementDiagram != null)
        {
          var gateElement = FindElementForGate(
            measurement.GateMeasurementDiagram.Elements, SelectedGate);
          if (gateElement != null)
          {
            measurement.GateMeasurementDiagram.Elements.Remove(gateElement);
            // The connections to remove come from SelectedElement, so this relies on
            // SelectedElement being the selected gate's element, which DoRemoveElement ensures
            // before calling here.
            foreach (ConnectionViewModel connection in SelectedElement.AttachedConnections)
            {
              if (connection.From != null)
              {
                // Each connection is unlinked at both ends, on the source connector's list and on
                // the target connector, and then removed from both the stored diagram and the live
                // editor.
                connection.From.Connections.Remove(connection);
              }
              if (connection.To != null)
              {
                connection.To.Connection = null;
              }

              measurement.GateMeasurementDiagram.Connections.Remove(connection);
              GateEditorViewModel.Connections.Remove(connection);
            }
          }
        }
      }
      // The live editor element is removed once, after all stored diagrams have been processed.
      GateEditorViewModel.RemoveElement(SelectedElement);
      // Clearing SelectedGate publishes a null property target and redraws; clearing
      // SelectedElement then clears the editor selection.
      SelectedGate = null;
      SelectedElement = null;
    }

    #endregion RemoveGateCommand

    #region RemoveConnectionCommand
    public ICommand RemoveConnectionCommand { get; set; }

    public void DoRemoveConnection(object param)
    {
      // Does nothing unless the editor has a selected connector that actually carries a
      // connection.
      if (GateEditorViewModel.SelectedConnector != null)
      {
        var connectionToDelete = GateEditorViewModel.SelectedConnector.Connection;
        if (connectionToDelete == null)
        {
          return;
        }
        GateEditorViewModel.RemoveConnection(connectionToDelete);
        // Measurements are recalculated straight away so the displayed texture reflects the graph
        // without the removed link.
        DoCalculateMeasurements(null);
      }
    }
    #endregion RemoveConnectionCommand

    #region RemoveElementCommand

    public ICommand RemoveElementCommand { get; set; }

    public void DoRemoveElement(object param)
    {
      // Element removal and measurement removal are checked independently. Because the selection
      // setters clear one another, usually only one of the two branches applies.
      if (SelectedElement != null)
      {
        if (SelectedElement is GateElement)
        {
          // Gate elements are removed from all measurements, and only after the user confirms.
          if (Gates.Count > 0)
          {
            if (ServiceManager.GetService<IWindowManagerService>().Confirm(
            "This action cannot be undone.\r\nAre you sure you want to remove the selected gate from all measurements ?"))
            {
              DoRemoveGate(null);
            }
          }
        }
        else
        {
          if (ServiceManager.GetService<IWindowManagerService>().Confirm(
            "This action cannot be undone.\r\nAre you sure you want to remove the selected element ?"))
          {
            var element = SelectedElement;
            if (element != null)
            {
              GateEditorViewModel.RemoveElement(element);
            }
          }
        }
      }
      if (SelectedMeasurement != null)
      {
        // The last measurement cannot be removed. The add commands stop at MAX_MEASUREMENT_COUNT
        // (1), so measurements created only through them always lead to the warning branch.
        if (Measurements.Count > 1)
        {
          if (ServiceManager.GetService<IWindowManagerService>().Confirm(
          "This action cannot be undone.\r\nAre you sure you want to remove the selected measurement ?"))
          {
            Measurements.Remove(SelectedMeasurement);
            // Index 0 exists because at least one measurement remains after the removal; selecting
            // it also publishes it as the property target.
            SelectedMeasurement = Measurements[0];
          }
        }
        else
        {
          ServiceManager.GetService<IWindowManagerService>().ShowWarning("You must have at least one measurement!");
        }
      }
    }
    #endregion RemoveElementCommand

    #region GateDragHandler

    private GateDragHandler gateDragHandler;

    public GateDragHandler GateDragHandler
    {
      get
      {
        return gateDragHandler;
      }
      set
      {
        Set(() => GateDragHandler, ref gateDragHandler, value);
      }
    }

    #endregion 

    #region GateDropHandler

    private GateDropHandler gateDropHandler;

    public GateDropHandler GateDropHandler
    {
      get
      {
        return gateDropHandler;
      }
      set
      {
        Set(() => GateDropHandler, ref gateDropHandler, value);
      }
    }

    #endregion 

    #region GateEditorViewModel

    private GateEditorViewModel gateEditorViewModel;

    public GateEditorViewModel GateEditorViewModel
    {
      get
      {
        return gateEditorViewModel;
      }
      set
      {
        Set(() => GateEditorViewModel, ref gateEditorViewModel, value);
      }
    }

    #endregion GateEditorViewModel

    #region Measurements
    /// <summary>
    /// Backing collection for Measurements.
    /// </summary>
    public ObservableCollection<GateMeasurementInfo> measurements = new ObservableCollection<GateMeasurementInfo>();
    public ObservableCollection<GateMeasurementInfo> Measurements
    {
      get
      {
        return measurements;
      }
      set
      {
        Set(() => Measurements, ref measurements, value);
      }
    }


    #endregion Measurements

    #region AScanData

    private byte[] aScanData;

    public byte[] AScanData
    {
      get
      {
        return aScanData;
      }
      set
      {
        // The following steps run only when a different array reference is assigned.
        if (Set(() => AScanData, ref aScanData, value))
        {
          if (aScanData != null)
          {
            // In pin mode the gate results are kept as they were when the A-scan changes;
            // availability is still updated below.
            if (!PinMode)
            {
              // Gate results are recalculated only when there is at least one gate.
              if (Gates.Count > 0)
              {
                CalculateGates();
              }
            }
            IsAScanUnavailable = false;
          }
          else
          {
            IsAScanUnavailable = true;
            // With no A-scan, the displayed measurement value is reset to zero.
            MeasurementValue = 0f;
          }
        }
      }
    }

    #endregion AScanData

    #region Gates

    private ObservableCollection<GateInfo> gates = new ObservableCollection<GateInfo>();
    /// <summary>
    /// Palette cycled by the gate and measurement counters. With 14 entries, gate number 15 uses
    /// (15 - 1) % 14 = 0 and gets the first colour again.
    /// </summary>
    private readonly Color[] InitialColors = new Color[]
    {
        Colors.Aqua,
        Colors.Beige,
        Colors.Bisque,
        Colors.ForestGreen,
        Colors.Gold,
        Colors.GreenYellow,
        Colors.Honeydew,
        Colors.Lavender,
        Colors.LemonChiffon,
        Colors.LightGreen,
        Colors.LightSkyBlue,
        Colors.LightSlateGray,
        Colors.MistyRose,
        Colors.OliveDrab,
    };

    /// <summary>
    /// Created lazily in the Gates getter. Outside code can only read gates, so every addition goes
    /// through AddGate, which keeps the PropertyChanged handler paired with list membership.
    /// </summary>
    private ReadOnlyObservableCollection<GateInfo> readOnlyGates;
    /// <summary>
    /// Both counters start at 1 and only ever increase, so numbers in default names are not reused
    /// after a removal.
    /// </summary>
    private int newGateIndex = 1;
    private int newMeasurementIndex = 1;

    /// <summary>
    /// Gates that have been added to this view model.
    /// </summary>
    public ReadOnlyObservableCollection<GateInfo> Gates
    {
      get
      {
        if (readOnlyGates == null)
        {
          readOnlyGates = new ReadOnlyObservableCollection<GateInfo>(gates);
        }
        return readOnlyGates;
      }
    }

    /// <summary>
    /// Clear existing gates
    /// </summary>
    public void ClearGates()
    {
      // Handlers are detached before clearing, so removed gates no longer take part in the
      // single-reference-gate rule.
      foreach (var gateInfo in gates)
      {
        gateInfo.PropertyChanged -= GateInfo_PropertyChanged;
      }
      gates.Clear();
      // Redraws so the cleared gates disappear from the A-scan.
      ForceDraw();
    }
    /// <summary>
    /// Clear existing diagram.
    /// </summary>
    public void ClearDiagram()
    {
      GateEditorViewModel.ClearDiagram();
    }

    /// <summary>
    /// Add a gate to this view model.
    /// </summary>
    /// <param name="gateInfo"></param>
    public void AddGate(GateInfo gateInfo)
    {
      // No duplicate or limit check is made here; AddNewGate enforces MAX_GATE_COUNT. Adding the
      // same instance twice lists it twice and subscribes twice.
      gateInfo.PropertyChanged += GateInfo_PropertyChanged;
      gates.Add(gateInfo);
    }

    /// <summary>
    /// Remove the specified gate from this view model.
    /// </summary>
    /// <param name="gateInfo"></param>
    public void RemoveGate(GateInfo gateInfo)
    {
      gateInfo.PropertyChanged -= GateInfo_PropertyChanged;
      gates.Remove(gateInfo);
    }

    private void GateInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Keeps at most one reference gate. If gates A (reference) and B exist and B becomes the
      // reference, A is set to false. That change raises A's own event, but its value is false, so
      // no further clearing happens.
      if (e.PropertyName == "IsReferenceGate")
      {
        var gateInfo = (GateInfo)sender;
        if (gateInfo.IsReferenceGate)
        {
          foreach (var gate in gates)
          {
            if (gate != gateInfo)
            {
              gate.IsReferenceGate = false;
            }
          }
        }
      }
    }

    #endregion Gates

    /// <summary>
    /// Whether this view is showing the edit measurements surface.
    /// </summary>
    #region IsEditEnabled

    private bool isEditEnabled = true;

    public bool IsEditEnabled
    {
      get
      {
        return isEditEnabled;
      }
      set
      {
        // The GraphChanged handler is attached only on a false-to-true change and detached on a
        // true-to-false change, so it is never attached twice.
        if (Set(() => IsEditEnabled, ref isEditEnabled, value))
        {
          if(IsEditEnabled)
          {
            Title = "AScan Reprocessing Editor";
            GateEditorViewModel.GraphChanged += GateEditorViewModel_GraphChanged;
            
          }
          else
          {
            Title = "AScan Viewer";
            GateEditorViewModel.GraphChanged -= GateEditorViewModel_GraphChanged;
          }
        }
      }
    }

    private void GateEditorViewModel_GraphChanged(object sender, GraphChangedEventArgs e)
    {
      // Every graph edit in edit mode recalculates the measurements and marks the viewer dirty.
      RecalculateMeasurements();
      IsDirty = true;
    }

    private void RecalculateMeasurements()
    {
      // With no gates there is nothing to measure, so the OpenCL pass is skipped.
      if (Gates.Count > 0)
      {
        DoCalculateMeasurements(null);
      }
    }

    #endregion IsEditEnabled

    #region SelectedGate

    private GateInfo selectedGate;

    /// <summary>
    /// Selected gate used to show the gate editor surface.
    /// </summary>
    public GateInfo SelectedGate
    {
      get
      {
        return selectedGate;
      }
      set
      {
        // A non-null gate clears SelectedMeasurement. Every change redraws the A-scan and
        // publishes the gate, or null, as the property target.
        if (Set(() => SelectedGate, ref selectedGate, value))
        {
          if (SelectedGate != null)
          {
            SelectedMeasurement = null;
          }
          ForceDraw();
          ServiceManager.GetService<IEventAggregator>().GetEvent<PropertyTargetActivatedEvent>().Publish(new PropertyTargetActivatedEventArgs(SelectedGate));
        }
      }
    }

    #endregion SelectedGate

    #region ActiveCursor

    private Cursor activeCursor;
    private const int GATE_Y_OFFSET = 120;
    private Point graphEditorScrollOffset;

    public Cursor ActiveCursor
    {
      get
      {
        return activeCursor;
      }
      set
      {
        Set(() => ActiveCursor, ref activeCursor, value);
      }
    }

    #endregion ActiveCursor

    private void SaveActiveMeasurement()
    {
      var gateMeasurementDiagram = new GateMeasurementDiagram();
      gateMeasurementDiagram.Elements.AddRange(GateEditorViewModel.Elements);
      gateMeasurementDiagram.Connections.AddRange(GateEditorViewModel.Connections);
    }

    #region GraphEditorScrollOffset

    public Point GraphEditorScrollOffset
    {
      get
      {
        return graphEditorScrollOffset;
      }
      set
      {
        Set(() => GraphEditorScrollOffset, ref graphEditorScrollOffset, value);
      }
    }

    #endregion GraphEditorScrollOffset

    #region SelectedMeasurement

    private GateMeasurementInfo selectedMeasurement;

    public GateMeasurementInfo SelectedMeasurement
    {
      get
      {
        return selectedMeasurement;
      }
      set
      {
        if (Set(() => SelectedMeasurement, ref selectedMeasurement, value))
        {
          if (SelectedMeasurement != null)
          {
            SelectedGate = null;
            SelectedElement = null;
            GateEditorViewModel.ClearSelectedElements();
          }
          ServiceManager.GetService<IEventAggregator>().GetEvent<PropertyTargetActivatedEvent>().Publish(new PropertyTargetActivatedEventArgs(SelectedMeasurement));
        }
      }
    }

    private void ClearPropertyTarget()
    {
      ServiceManager.GetService<IEventAggregator>().GetEvent<PropertyTargetActivatedEvent>()
        .Publish(new PropertyTargetActivatedEventArgs(null));
    }

    #endregion SelectedMeasurement

    #region FontSize
    public int FontSize
    {
      // Fixed font size exposed to the view.
      get { return 9; }
    }
    #endregion FontSize

    /// <summary>
    /// True from a mouse press that places the selected gate until the matching release;
    /// DoMouseMove only drags the gate end while it is set.
    /// </summary>
    private bool settingGateLocation;

    #region MouseDownCommand
    public ICommand MouseDownCommand { get; set; }

    private void DoMouseDown(object param)
    {
      // Mouse placement only applies when a gate is selected.
      if (SelectedGate != null)
      {
        var args = (MouseButtonEventArgs)param;
        var position = args.GetPosition((IInputElement)args.Source);
        // Capturing the mouse keeps move and release events coming even if the pointer leaves the
        // control during the drag.
        CaptureMouse(args.Source);
        var aScanPosition = ConvertToAScanPosition(position);
        if (aScanPosition.HasValue)
        {
          // The old result is cleared so a stale result is not drawn at the new position.
          SelectedGate.GateResult = null;
          SelectedGate.Start = (int)aScanPosition.Value.X;
          SelectedGate.End = (int)aScanPosition.Value.X;
          // Screen Y grows downwards while amplitude grows upwards, so the Y value is inverted. A
          // point at 55 on the 0–255 scale gives level 200.
          SelectedGate.Level = (int)(255 - aScanPosition.Value.Y);
          settingGateLocation = true;
          IsDirty = true;
        }
        // Redraws even when the press falls outside the plot area and the gate is left unchanged.
        ForceDraw();
      }
    }

    #endregion MouseDownCommand

    #region MouseUpCommand

    public ICommand MouseUpCommand { get; set; }

    private void DoMouseUp(object param)
    {
      var args = (MouseButtonEventArgs)param;
      args.GetPosition((IInputElement)args.Source);
      // Capture is released on every release, whether or not a gate was being placed.
      ReleaseMouse(args.Source);
      if (settingGateLocation)
      {
        // Normalises a leftward drag: a start of 300 and an end of 120 become 120 to 300.
        if (SelectedGate.Start > SelectedGate.End)
        {
          var end = SelectedGate.Start;
          SelectedGate.Start = SelectedGate.End;
          SelectedGate.End = end;
        }

        // The offset for a tracking gate is re-derived from its new start.
        if (SelectedGate.TrackGate != null)
        {
          SetTrackingOffset(SelectedGate);
        }
        // For a floating gate, the absolute level is converted into a level relative to the peak.
        if (SelectedGate.IsFloating)
        {
          SetFloatLevel(SelectedGate);
        }
        settingGateLocation = false;
        // Recalculates measurements (which also refreshes gate results) before redrawing.
        DoCalculateMeasurements(null);
        ForceDraw();
      }
    }

    private void SetTrackingOffset(GateInfo trackingGate)
    {
      // If the tracked gate has no result yet, the previous offset is kept.
      if (trackingGate.TrackGate.GateResult != null)
      {
        // A start of 400 with a tracked flank at 350 gives an offset of 50.
        var diff = trackingGate.Start - trackingGate.TrackGate.GateResult.FlankPosition;
        trackingGate.TrackOffset = diff;
      }
    }

    private void SetFloatLevel(GateInfo floatingGate)
    {
      // Gets the amplitude over the gate's start–end span from the service, which works on this
      // view model's A-scan buffer.
      var max = ServiceManager.GetService<IAScanViewerService>().GetAmplitude(floatingGate.Start, floatingGate.End, floatingGate.Level, ref aScanData);
      // A zero maximum is replaced with 255, which avoids dividing by zero and leaves the level
      // unchanged.
      if (max == 0)
      {
        max = 255;
      }
      float level = floatingGate.Level;
      // Rescales the level against the peak: a level of 100 with a maximum of 200 gives (100 /
      // 200) × 255 = 127.5, truncated to 127.
      floatingGate.Level = (int)((level / max) * 255f);
    }

    #endregion MouseUpCommand

    #region MouseMoveCommand
    public ICommand MouseMoveCommand { get; set; }

    private void DoMouseMove(object param)
    {
      // Only the end moves while dragging; the start stays at the press point.
      if (settingGateLocation)
      {
        var args = (MouseEventArgs)param;
        var position = args.GetPosition((IInputElement)args.Source);
        var aScanPosition = ConvertToAScanPosition(position);
        // Positions outside the plot area leave the end where it was.
        if (aScanPosition.HasValue)
        {
          SelectedGate.End = (int)aScanPosition.Value.X;
        }
        ForceDraw();
      }
    }

    #endregion MouseMoveCommand

    private void CaptureMouse(object source)
    {
      // Sources that are not UIElements are ignored, with no capture taken.
      UIElement ctrl = source as UIElement;
      if (ctrl != null)
      {
        ctrl.CaptureMouse();
      }
    }

    private void ReleaseMouse(object source)
    {
      UIElement ctrl = source as UIElement;
      if (ctrl != null)
      {
        ctrl.ReleaseMouseCapture();
      }
    }

    private Point? ConvertToAScanPosition(Point screenPosition)
    {
      // The plot area is the control size minus a 25-unit margin. With a width of 525, the plot is
      // 500 wide, so X = 250 gives 0.5.
      var xPercent = screenPosition.X / (AScanControlWidth - ASCAN_VIEWER_MARGIN);
      var yPercent = screenPosition.Y / (AScanControlHeight - ASCAN_VIEWER_MARGIN);
      // Positions outside the plot area return null and callers then ignore them.
      if (xPercent < 0 || yPercent < 0 || xPercent > 1 || yPercent > 1)
      {
        return null;
      }
      // Maps the fractions to a sample index and an amplitude: 0.5 over 1000 samples gives index
      // 500, and 0.2 vertically gives 51.
      return new Point(xPercent * AScanData.Length, yPercent * 255);
    }

    private const double ASCAN_VIEWER_MARGIN = 25d;

    #region AScanControlWidth

    private double aScanControlWidth;

    public double AScanControlWidth
    {
      get
      {
        return aScanControlWidth;
      }
      set
      {
        Set(() => AScanControlWidth, ref aScanControlWidth, value);
      }
    }

    #endregion

    #region AScanControlHeight

    private double aScanControlHeight;

    public double AScanControlHeight
    {
      get
      {
        return aScanControlHeight;
      }
      set
      {
        Set(() => AScanControlHeight, ref aScanControlHeight, value);
      }
    }

    #endregion

    /// <summary>
    /// Cause the viewer to redraw the AScan.
    /// </summary>
    private void ForceDraw()
    {
      // The view watches RenderCount for changes; only the fact that it changes matters, not its
      // value.
      RenderCount++;
    }

    private long renderCount;


    #region RenderCount

    public long RenderCount
    {
      get
      {
        return renderCount;
      }
      set
      {
        Set(() => RenderCount, ref renderCount, value);
      }
    }

    #endregion

    #region AddGateCommand

    public ICommand AddGateCommand { get; set; }

    private void DoAddGate(object param)
    {
      // Gates created by this command are placed at the diagram origin.
      AddNewGate(new Point(0, 0));
    }

    private void AddNewGate(Point position)
    {
      // At most MAX_GATE_COUNT (5) gates are allowed; the sixth attempt only shows a warning.
      if (Gates.Count < MAX_GATE_COUNT)
      {
        // The colour index uses the counter before it is incremented, so gate n gets palette entry
        // (n - 1) mod 14. Every new gate spans samples 0–100 at level 128.
        var gateInfo = new GateInfo { Color = InitialColors[(newGateIndex - 1) % InitialColors.Length], Name = string.Format("New Gate [{0}]", newGateIndex++), Level = 128, Start = 0, End = 100 };
        AddGate(gateInfo);
        // Selecting the new gate clears the selected measurement and publishes the gate to the
        // property panel before its diagram element is added.
        SelectedGate = gateInfo;
        var gateElement = new GateElement(gateInfo);
        gateElement.X = position.X;
        gateElement.Y = position.Y;
        GateEditorViewModel.AddElement(gateElement);
      }
      else
      {
        ServiceManager.GetService<IWindowManagerService>().ShowWarning(string.Format("ZENRITIX supports a maximum of {0} gates.", MAX_GATE_COUNT));
      }
    }

    #endregion AddGateCommand

    #region AddExistingGateCommand
    public ICommand AddExistingGateCommand { get; set; }

    private void DoAddExistingGate(object param)
    {
      // The command parameter must be a GateInfo; any other type fails the cast.
      var gateInfo = (GateInfo)param;
      // A gate may appear in the open diagram only once.
      var existingElement = FindElementForGate(GateEditorViewModel.Elements, gateInfo);
      if (existingElement == null)
      {
        // A gate already in the gate list is always allowed; a gate from elsewhere is allowed only
        // while fewer than five gates exist. Only the diagram element is added here, and the gate
        // list is left unchanged.
        if (Gates.Contains(gateInfo) || Gates.Count < MAX_GATE_COUNT)
        {
          SelectedGate = gateInfo;
          // Uses the position of the last diagram mouse press, so context-menu commands place the
          // element where the menu was opened.
          var graphPosition = new Point(graphMouseDownLocation.X, graphMouseDownLocation.Y);
          var gateElement = new GateElement(gateInfo);
          gateElement.X = graphPosition.X;
          gateElement.Y = graphPosition.Y;
          GateEditorViewModel.AddElement(gateElement);
        }
        else
        {
          ServiceManager.GetService<IWindowManagerService>().ShowWarning(string.Format("ZENRITIX supports a maximum of {0} gates.", MAX_GATE_COUNT));
        }
      }
      else
      {
        ServiceManager.GetService<IWindowManagerService>().ShowWarning(string.Format("Gate '{0}' is already used in measurement", gateInfo.Name));
        // The existing element is selected so the user can see where the gate is already used.
        SelectedElement = existingElement;
      }
    }
    #endregion AddExistingGateCommand
    #region ApplyGatesCommand

    public ICommand ApplyGatesCommand { get; set; }

    private void DoApplyGates(object param)
    {
      // Applying needs an OpenCL device; without one only a warning is shown.
      if (OpenCLDevices.Count > 0)
      {
        ServiceManager.GetService<IAScanViewerService>().ApplyMeasurement();
      }
      else
      {
        ServiceManager.GetService<IWindowManagerService>().ShowWarning("No suitable OpenCL device found, re-processing is not available");
      }
    }
    #endregion ApplyGatesCommand

    #region AddMeasurementCommand
    public ICommand AddMeasurementCommand { get; set; }

    private void DoAddMeasurement(object param)
    {
      if (Measurements.Count < MAX_MEASUREMENT_COUNT)
      {
        // Shares the measurement counter and palette with the empty-measurement command.
        var measurement = new GateMeasurementInfo
        {
          Color = InitialColors[(newMeasurementIndex - 1) % InitialColors.Length],
          Name = string.Format("New Measurement [{0}]", newMeasurementIndex++),
        };
        Measurements.Add(measurement);
        SelectedMeasurement = measurement;
      }
      else
      {
        ServiceManager.GetService<IWindowManagerService>().ShowWarning(string.Format("ZENRITIX supports a maximum of {0} measurements.", MAX_MEASUREMENT_COUNT));
      }
    }
    #endregion AddMeasurementCommand

    #region AddEmptyMeasurementCommand
    public ICommand AddEmptyMeasurementCommand { get; set; }

    private void DoAddEmptyMeasurement(object param)
    {
      if (Measurements.Count < MAX_MEASUREMENT_COUNT)
      {
        var measurement = new GateMeasurementInfo
        {
          Color = InitialColors[(newMeasurementIndex - 1) % InitialColors.Length],
          Name = string.Format("New Measurement [{0}]", newMeasurementIndex++),
        };
        // Unlike DoAddMeasurement, this creates a stored diagram that already holds the output
        // element bound to the new measurement.
        measurement.GateMeasurementDiagram = new GateMeasurementDiagram();
        measurement.GateMeasurementDiagram.Elements.Add(new OutputElement(measurement));
        Measurements.Add(measurement);
        SelectedMeasurement = measurement;
      }
      else
      {
        ServiceManager.GetService<IWindowManagerService>().ShowWarning(string.Format("ZENRITIX supports a maximum of {0} measurements.", MAX_MEASUREMENT_COUNT));
      }
    }
    #endregion AddEmptyMeasurementCommand

    #region AddGateOperationCommand
    public ICommand AddGateOperationCommand { get; set; }

    private void DoAddGateOperation(object param)
    {
      var operation = param as string;
      ElementViewModel elementViewModel = null;
      // Maps operation codes to diagram elements; a null or unknown code adds nothing.
      switch (operation)
      {
        case "ADD":
          elementViewModel = new AddOperationElement();
          break;
        case "SUB":
          elementViewModel = new SubOperationElement();
          break;
        case "MIN":
          elementViewModel = new MinOperationElement();
          break;
        case "MAX":
          elementViewModel = new MaxOperationElement();
          break;
        case "MUL":
          elementViewModel = new MulOperationElement();
          break;
        case "DIV":
          elementViewModel = new DivOperationElement();
          break;
        case "VAL":
          elementViewModel = new ValueElement(0f);
          break;
      }
      // Added at the element's default position; the at-cursor variant below sets a position
      // instead.
      if (elementViewModel != null)
      {
        GateEditorViewModel.AddElement(elementViewModel);
      }
    }

    #endregion AddGateOperationCommand

    #region GraphMouseDownCommand
    public ICommand GraphMouseDownCommand { get; set; }

    /// <summary>
    /// Handles the canvas mouse down event at the window level, so we have access to the application coordinates
    /// of the context menu.
    /// </summary>
    /// <param name="param"></param>
    private void DoGraphMouseDown(object param)
    {
      var args = (MouseButtonEventArgs)param;
      // Positions are taken relative to the enclosing ScrollViewer, so they match what the user
      // sees in the diagram.
      var scrollViewer = ((FrameworkElement)args.Source).FindParent<ScrollViewer>();
      var screenPosition = args.GetPosition((IInputElement)scrollViewer);
      // Remembered for the at-cursor commands, which run later from the context menu.
      this.graphMouseDownLocation = screenPosition;
      // Only the middle button starts panning.
      if (args.ChangedButton == MouseButton.Middle)
      {
        StartDraggingGraph(scrollViewer, screenPosition);
        graphMouseDragLocation = screenPosition;
      }
    }

    #endregion GraphMouseDownCommand

    #region GraphMouseUpCommand

    public ICommand GraphMouseUpCommand { get; set; }

    private void DoGraphMouseUp(object param)
    {
      var args = (MouseButtonEventArgs)param;
      // Only a middle-button release ends panning; other buttons leave the drag state alone.
      if (args.ChangedButton == MouseButton.Middle)
      {
        EndDraggingGraph((IInputElement)args.Source);
      }
    }

    private void StartDraggingGraph(IInputElement inputElement, Point screenPosition)
    {
      draggingGraph = true;
      this.graphMouseDragLocation = screenPosition;
      // Capture keeps move events arriving on the captured element while the pointer is outside
      // it.
      inputElement.CaptureMouse();
      ActiveCursor = GrabCursorActive;
    }

    private void EndDraggingGraph(IInputElement inputElement)
    {
      draggingGraph = false;
      inputElement.ReleaseMouseCapture();
      // The normal arrow cursor is restored when panning ends.
      ActiveCursor = Cursors.Arrow;
    }


    #endregion GraphMouseUpCommand

    #region GraphMouseMoveCommand

    public ICommand GraphMouseMoveCommand { get; set; }

    private void DoGraphMouseMove(object param)
    {
      if (draggingGraph)
      {
        var args = (MouseEventArgs)param;
        // The event source is cast to ScrollViewer; the scroll offsets below are applied to it.
        var scrollViewer = (ScrollViewer)(args.Source);
        var screenPosition = args.GetPosition((IInputElement)scrollViewer);
        // Deltas are measured from the previous move, not from the press point, and the stored
        // point is then advanced.
        var deltaX = screenPosition.X - this.graphMouseDragLocation.X;
        var deltaY = screenPosition.Y - this.graphMouseDragLocation.Y;
        this.graphMouseDragLocation = screenPosition;

        // Offsets are reduced by the movement so the content follows the pointer: moving right by
        // 10 lowers the horizontal offset by 10.
        scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - deltaX);
        scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - deltaY);
      }
    }

    #endregion GraphMouseMoveCommand

    #region AddGateOperationAtCursorCommand

    public ICommand AddGateOperationAtCursorCommand { get; set; }

    private void DoAddGateOperationAtCursor(object param)
    {
      var operation = param as string;
      ElementViewModel elementViewModel = null;
      switch (operation)
      {
        case "ADD":
          elementViewModel = new AddOperationElement();
          break;
        case "SUB":
          elementViewModel = new SubOperationElement();
          break;
        case "MIN":
          elementViewModel = new MinOperationElement();
          break;
        case "MAX":
          elementViewModel = new MaxOperationElement();
          break;
        case "MUL":
          elementViewModel = new MulOperationElement();
          break;
        case "DIV":
          elementViewModel = new DivOperationElement();
          break;
        case "VAL":
          elementViewModel = new ValueElement(0);
          break;
      }
      if (elementViewModel != null)
      {
        // Placed at the last diagram mouse-press position, where the context menu was opened.
        var graphPosition = new Point(graphMouseDownLocation.X, graphMouseDownLocation.Y);
        elementViewModel.X = graphPosition.X;
        elementViewModel.Y = graphPosition.Y;
        GateEditorViewModel.AddElement(elementViewModel);
      }
    }
    #endregion AddGateOperationAtCursorCommand

    #region AddNewGateAtCursorCommand

    public ICommand AddNewGateAtCursorCommand { get; set; }

    private void DoAddNewGateAtCursor(object param)
    {
      var graphPosition = new Point(graphMouseDownLocation.X, graphMouseDownLocation.Y);
      // Goes through AddNewGate, so the five-gate limit and the default colour and name apply here
      // too.
      AddNewGate(graphPosition);
    }

    #endregion AddNewGateAtCursorCommand

    public bool GraphContainsGate(GateInfo gateInfo)
    {
      // True when any element in the open diagram wraps the given gate, compared with ==.
      foreach (var element in GateEditorViewModel.Elements)
      {
        var gateElement = element as GateElement;
        if (gateElement != null
          && gateElement.GateInfo == gateInfo)
        {
          return true;
        }
      }
      return false;
    }
    private bool draggingGraph = false;
    private Point graphMouseDownLocation;
    private Point graphMouseDragLocation;

    public void AddGateToGraph(GateInfo gateInfo, Point position)
    {
      // Converts a drop point to diagram coordinates by adding the scroll offset, then shifts it
      // by the fixed element offsets. A drop at (200, 150) with scroll (30, 10) becomes (155,
      // 100).
      var graphPosition = new Point(position.X + GraphEditorScrollOffset.X + GATE_ELEMENT_CENTER_XOFFSET,
        position.Y + GraphEditorScrollOffset.Y + GATE_ELEMENT_CENTER_YOFFSET);
      var gateElement = new GateElement(gateInfo);
      gateElement.X = graphPosition.X;
      gateElement.Y = graphPosition.Y;
      GateEditorViewModel.AddElement(gateElement);
    }

    private const double GATE_ELEMENT_CENTER_XOFFSET = -75d;

    private const double GATE_ELEMENT_CENTER_YOFFSET = -60d;

    

    #region CalculateMeasurementsCommand
    public ICommand CalculateMeasurementsCommand { get; set; }

    private Texture2D measurementTexture;

    public void DoCalculateMeasurements(object param)
    {
      // Without an OpenCL device the call does nothing, not even refresh gate results.
      if (OpenCLDevices.Count > 0)
      {
        // Gate results are refreshed before the measurement pass.
        CalculateGates();
        var data = ServiceManager.GetService<IAScanViewerService>().CalculateMeasurements();
        if (data != null)
        {
          // One float per scan data point: a 100 × 50 scan gives a 5000-element texture.
          var texture = Texture2D.New(LayoutManager.Renderer.GraphicsDevice, (int)Scan.DataWidth, (int)Scan.DataHeight, SharpDX.Toolkit.Graphics.PixelFormat.R32.Float, TextureFlags.ShaderResource, 1, ResourceUsage.Default);
          float[] setData = new float[texture.Width * texture.Height];
          // The buffer always matches the texture size; a shorter result leaves the remaining
          // texels at zero, while a longer one makes Array.Copy throw.
          Array.Copy(data, setData, data.Length);
          texture.SetData(setData);
          // The old texture is disposed only if the layout still shows the texture this view model
          // created; a texture put there by other code is not disposed here.
          var previousTexture = ReferenceEquals(ScanLayoutInfo.Texture, measurementTexture) ? measurementTexture : null;
          // The new texture is assigned before the old one is disposed, so the layout never refers
          // to a disposed texture.
          ScanLayoutInfo.LockTexture = true;
          ScanLayoutInfo.Texture = texture;
          measurementTexture = texture;
          if (previousTexture != null)
          {
            previousTexture.Dispose();
          }
          // Both this viewer and the layout are redrawn, and then the value at the lock location
          // is refreshed.
          ForceDraw();
          LayoutManager.ForceDraw();
          SetMeasurementValueFromLockLocation();
        }
      }
    }
    #endregion CalculateMeasurementsCommand

    private void CalculateGates()
    {
      var gateService = ServiceManager.GetService<IAScanViewerService>();
      var gateResults = gateService.CalculateGates(Scan, ActiveView);
      if (gateResults != null)
      {
        var count = 0;
        // Raw results are assigned in TrackGateIndex order, so the gate with the lowest index
        // receives slot 0; a null result leaves every gate's previous result in place.
        foreach (var gate in Gates.OrderBy(g => g.TrackGateIndex))
        {
          gate.GateResult = GateResult.FromRawData(gateResults, count);
          count++;
        }
      }
    }

    #region NudgeGateUpCommand
    public ICommand NudgeGateUpCommand { get; private set; }

    private void DoNudgeGateUp(object param)
    {
      if (SelectedGate != null)
      {
        // Moves the threshold by one step; no clamping is applied here.
        SelectedGate.Level++;
        CalculateGates();
        ForceDraw();
      }
    }
    #endregion NudgeGateUpCommand

    #region NudgeGateDownCommand
    public ICommand NudgeGateDownCommand { get; private set; }

    private void DoNudgeGateDown(object param)
    {
      if (SelectedGate != null)
      {
        SelectedGate.Level--;
        CalculateGates();
        ForceDraw();
      }
    }
    #endregion NudgeGateDownCommand
    #region NudgeGateLeftCommand
    public ICommand NudgeGateLeftCommand { get; private set; }

    private void DoNudgeGateLeft(object param)
    {
      if (SelectedGate != null)
      {
        // A tracking gate moves by changing its offset from the tracked flank; any other gate
        // moves its start only, so its end stays put and its span grows by one.
        if(SelectedGate.TrackGate!=null)
        {
          SelectedGate.TrackOffset--;
        }
        else
        {
          SelectedGate.Start--;
        }
        CalculateGates();
        ForceDraw();
      }
    }

    #endregion NudgeGateLeftCommand
    #region NudgeGateRightCommand
    public ICommand NudgeGateRightCommand { get; private set; }

    private void DoNudgeGateRight(object param)
    {
      if (SelectedGate != null)
      {
        // Mirrors the left nudge: the offset for a tracking gate, otherwise the start only.
        if (SelectedGate.TrackGate != null)
        {
          SelectedGate.TrackOffset++;
        }
        else
        {
          SelectedGate.Start++;
        }
        CalculateGates();
        ForceDraw();
      }
    }
    #endregion NudgeGateRightCommand

    #region MeasurementValue

    private float measurementValue;

    public float MeasurementValue
    {
      get
      {
        return measurementValue;
      }
      set
      {
        Set(() => MeasurementValue, ref measurementValue, value);
      }
    }

    /// <summary>
    /// Kept so that a unit change can recompute the value at the same place.
    /// </summary>
    private Point lastMeasurementPosition;

    #endregion
    public bool IsAScanUnavailable
    {
      get
      {
        return isAScanUnavailable;
      }
      set
      {
        // IsAScanAvailable is derived from this flag, so its change is announced here.
        if (Set(() => IsAScanUnavailable, ref isAScanUnavailable, value))
        {
          NotifyPropertyChanged(() => IsAScanAvailable);
        }
      }
    }
    /// <summary>
    /// Starts as unavailable until non-null A-scan data is assigned.
    /// </summary>
    private bool isAScanUnavailable = true;

    public bool IsAScanAvailable
    {
      get
      {
        return !IsAScanUnavailable;
      }
    }

    private void SetMeasurementValueFromLockLocation()
    {
      // Reads the value at the renderer's A-scan location marker.
      SetMeasurementValueFromPoint(LayoutManager.Renderer.AscanLocationShape.Position.ToPoint());
    }

    public void SetMeasurementValueFromPoint(Point position)
    {
      this.lastMeasurementPosition = position;
      var measurementValue = LayoutManager.Renderer.GetMeasurement(position);
      // The float extremes are treated as "no value" and shown as 0.
      if (measurementValue == float.MinValue || measurementValue==float.MaxValue)
      {
        measurementValue = 0;
      }
      // The raw value is passed through MeasurementUnit.ToSmallUnitFromMM for the current unit
      // before display.
      MeasurementValue = (float)MeasurementUnit.ToSmallUnitFromMM((double)measurementValue, 0);
    }

    private Cursor GrabCursorActive { get; set; }

    #region LayoutManager

    private LayoutManager layoutManager;

    public LayoutManager LayoutManager
    {
      get
      {
        return layoutManager;
      }
      set
      {
        // Assigned without Set, so no change notification is raised; it does keep MeasurementUnit
        // in step with the layout and falls back to Metric when cleared.
        layoutManager = value;
        if (layoutManager != null)
        {
          MeasurementUnit = layoutManager.MeasurementUnit;
        }
        else
        {
          MeasurementUnit = MeasurementUnit.Metric;
        }
      }
    }

    #endregion LayoutManager

    /// <summary>
    /// Read the a-scan header and raw a-scan data stored for the specified scan.
    /// </summary>
    private byte[] GetAScanData(Scan scan, out AScanDataHeader header)
    {
      // The header lives at the A-scan path, and the samples are in a sibling file with "_DATA"
      // appended: "scan1" pairs with "scan1_DATA".
      var aScanPath = ServiceManager.GetService<IFileManagerService>().GetAScanPath(scan);
      var aScanDataPath = string.Format("{0}_DATA", aScanPath);
      // Both files are opened before anything is read, so either one being absent makes the call
      // throw.
      using (var headerStream = File.OpenRead(aScanPath))
      {
        using (var dataStream = File.OpenRead(aScanDataPath))
        {
          header = AScanDataHeader.Read(headerStream);
          // The whole data file is read into one buffer sized from the stream length, which is
          // cast to int for the read.
          var data = new byte[dataStream.Length];
          dataStream.Read(data, 0, (int)dataStream.Length);
          return data;
        }
      }
    }
  }
}
