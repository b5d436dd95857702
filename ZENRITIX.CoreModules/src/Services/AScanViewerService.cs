/*
 * Drives the A-scan tool window. For a cursor position in a scan, it loads one A-scan through a
 * reader chosen by device, builds the gates from a stored gate configuration or from the reader's
 * header, and computes gate results with the OpenCL gate calculator on the CPU. The constructor
 * subscribes to events, and the handlers dereference the view model that CreateWindow creates, so
 * CreateWindow has to run before those events arrive. StartReanalysis creates a ReanalysisSession
 * and turns on edit mode. Edit mode makes CalculateGates use the kernel path and makes scan-target
 * changes be ignored. StopReanalysis restores the view, drops the session and clears the
 * calculator data.
 */
using ZENRITIX.Core.Context;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.CoreModules.Controls.GateEditor;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.Reanalysis;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome;
using ZENRITIX.CoreModules.ViewModels.Dialogs;
using ZENRITIX.CoreModules.ViewModels.Tools;
using ZENRITIX.Core;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using Cloo;
using Milabex.Core;
using Milabex.DSP;
using Milabex.DSP.UT;
using Milabex.IO.AScan;
using Milabex.WPF.IO;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using SharpDX.Toolkit.Graphics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using ZENRITIX.Data.Model;

namespace ZENRITIX.CoreModules.Services
{
  public class AScanViewerService : Service, IAScanViewerService
  {
    #region Private Fields

    /// <summary>
    /// Created in CreateWindow and read by nearly every member, so it is null until that call.
    /// </summary>
    private NewAScanViewerViewModel newAScanViewViewModel;
    /// <summary>
    /// Filled lazily by GetDataReader; the entries serve only as type templates for new reader
    /// instances.
    /// </summary>
    private List<IAScanDataReader> ascanDataReaders;
    private MeasurementUnit activeMeasurementUnit = MeasurementUnit.Metric;
    /// <summary>
    /// Reader for the current device; its header supplies the gates and the sample rate, and
    /// LoadAScan replaces it only when it is null or cannot handle the new scan's device.
    /// </summary>
    private IAScanDataReader activeDataReader;

    /// <summary>
    /// Serves edited gates, amplitude queries and the reanalysis session, which receives this same
    /// instance.
    /// </summary>
    private OpenCLGateCalculator openCLGateCalculator;
    /// <summary>
    /// Used only to fill in the header gates while the view model has no gates yet.
    /// </summary>
    private GateCalculator originalGateCalculator;
    /// <summary>
    /// Last scan loaded by LoadAScan; ClearAScanViewer resets it, and OnLayoutViewSelected rebuilds
    /// gates only while it is set.
    /// </summary>
    private Scan activeScan;

    /// <summary>
    /// Row-major offset of the last loaded A-scan, computed as row times data width plus column.
    /// </summary>
    private int lockPositionDataOffset;
    /// <summary>
    /// Non-null only between StartReanalysis and StopReanalysis; several members use it to decide
    /// whether reanalysis is running.
    /// </summary>
    private ReanalysisSession reanalysisSession;

    #endregion Private Fields

    #region Public Constructors

    /// <summary>
    /// Subscribing here means event handlers can fire before CreateWindow has created the view
    /// model.
    /// </summary>
    public AScanViewerService()
    {
      SubscribeEvents();
      CreateGateCalculators();
    }

    #endregion Public Constructors

    #region Public Properties

    public OpenCLGateCalculator OpenCLGateCalculator
    {
      get { return openCLGateCalculator; }
    }

    #endregion Public Properties

    #region Public Methods

    private void CreateGateCalculators()
    {
      openCLGateCalculator = new OpenCLGateCalculator();
      originalGateCalculator = new GateCalculator();
    }

    public List<OpenCLDeviceInfo> GetOpenCLDevices()
    {
      return openCLGateCalculator.GetDevices();
    }

    /// <summary>
    /// Evaluates a single gate window over the given buffer with the calculator's CPU amplitude
    /// routine.
    /// </summary>
    public int GetAmplitude(int gateStart, int gateEnd, int gateLevel, ref byte[] ascanData)
    {
      return openCLGateCalculator.Amplitude_CPU(0, gateStart, gateEnd, gateLevel, 0, ref ascanData);
    }

    /// <summary>
    /// The platform and device are normally chosen from the list returned by GetOpenCLDevices.
    /// </summary>
    public void InitializeOpenCL(ComputePlatform platform, ComputeDevice device)
    {
      openCLGateCalculator.InitializeOpenCL(platform, device, true);
    }

    /// <summary>
    /// Returns null for a null scan, and also when the view model has no gates yet, because that
    /// path builds gates instead of computing results. A result array comes back only in edit mode
    /// or when gates already exist. Example: on the first load of a scan, Gates is null, so peaks
    /// are detected and the header gates are calculated. CreateGates then builds the view model
    /// gates, and the next call takes the kernel path.
    /// </summary>
    public float[] CalculateGates(Scan scan, View view)
    {
      if (scan == null)
        return null;

      var multiplier = ReanalysisSession.GetDataMultiplier(scan);
      OpenCLGateInfo[] openCLGates;
      byte[] ascanData;
      float[] result = null;

      // In edit mode the gates from the editor always go through the kernel, whatever their state.
      if (this.ReprocessedGatesAvailable(scan, view))
      {
        openCLGates = CreateOpenCLGates();
        var dataWidth = activeDataReader.AScanDataHeader.DataDimensionSizes[0];
        ascanData = newAScanViewViewModel.AScanData;
        result = openCLGateCalculator.CalculateGatesKernel_CPU(openCLGates, openCLGates.Length, ref ascanData);
      }
      else
      {
        // No gates yet: the header gates are computed from the raw signal before CreateGates runs,
        // because CreateGates can fall back to CreateLegacyGates, which reads those same header
        // gates.
        if (newAScanViewViewModel.Gates == null)
        {
          var signalBuffer = new SignalBuffer1D<byte>(newAScanViewViewModel.AScanData);
          List<DataPoint1D<byte>> maximaPoints, minimaPoints;
          // Finds local minima and maxima at a 50 percent threshold; both lists feed the
          // calculation on the next lines.
          signalBuffer.PeakDetect(ThreshHoldPercent.Percent50, true, false, out minimaPoints, out maximaPoints);
          var gates = activeDataReader.AScanDataHeader.Gates;
          originalGateCalculator.CalculateGates(gates, signalBuffer, minimaPoints, maximaPoints, activeDataReader.AScanDataHeader.SampleRate.ToHz());
          newAScanViewViewModel.ClearGates();
          CreateGates(view, scan);
        }
        else
        {
          // Gates already exist, so they are reordered and renumbered by CreateOpenCLGates and
          // evaluated against the current A-scan buffer.
          openCLGates = CreateOpenCLGates();
          var dataWidth = activeDataReader.AScanDataHeader.DataDimensionSizes[0];
          ascanData = newAScanViewViewModel.AScanData;
          result = openCLGateCalculator.CalculateGatesKernel_CPU(openCLGates, openCLGates.Length, ref ascanData);
        }
      }

      return result;

     }

    /// <summary>
    /// Only the view model's edit flag decides the result; the scan and view arguments are not
    /// read.
    /// </summary>
    public bool ReprocessedGatesAvailable(Scan scan, View view)
    {
      if (newAScanViewViewModel.IsEditEnabled)
        return true;
      return false;
    }

    /// <summary>
    /// Null outside a reanalysis session.
    /// </summary>
    public Scan GetReanalysisScan()
    {
      if (reanalysisSession != null)
        return reanalysisSession.ActiveScan;
      return null;
    }

    public bool IsReprocessing { get; private set; }

    /// <summary>
    /// The order matters. The diagram and gates are cleared first. The calculator is reset before
    /// the session is built, because the session receives it. The diagram and gates are then loaded
    /// from the session, and measurements are computed. Edit mode is switched on, and from then on
    /// OnScanTargetChanged ignores new targets. IsDirty is cleared last, so that computing the
    /// initial measurements does not count as an unsaved change.
    /// </summary>
    public void StartReanalysis(object layoutManager, Scan scan, View view)
    {
      IsReprocessing = true;
      newAScanViewViewModel.LayoutManager = (LayoutManager)layoutManager;

      newAScanViewViewModel.GateEditorViewModel.ClearDiagram();
      newAScanViewViewModel.ClearGates();

      // May show a one-time data mismatch warning before any reanalysis work starts.
      CheckShowIntroduction((DeviceType)scan.DeviceId);
      
      // Clears earlier calculator state before the new session takes it.
      openCLGateCalculator.Reset();
      reanalysisSession = new ReanalysisSession((LayoutManager)layoutManager, openCLGateCalculator, scan, view);

      newAScanViewViewModel.GateEditorViewModel.LoadDiagram(reanalysisSession.ViewGateConfiguration.GateMeasurementInfo.GateMeasurementDiagram);

      foreach (GateInfo gateInfo in reanalysisSession.ViewGateConfiguration.ActiveGates)
        newAScanViewViewModel.AddGate(gateInfo);

      newAScanViewViewModel.DoCalculateMeasurements(null);
      newAScanViewViewModel.IsEditEnabled = true;
      newAScanViewViewModel.IsDirty = false;


      // Layout and inspection are loaded only to fill in the event arguments published on the next
      // lines.
      using (LayoutController layoutController = new LayoutController())
      {
        using (InspectionController inspecitonController = new InspectionController())
        {
          var layout = layoutController.GetLayout(view.LayoutId);
          var inspection = inspecitonController.GetInspection(scan.InspectionId);
          ServiceManager.GetService<IEventAggregator>().GetEvent<ScanReprocessingStartedEvent>().Publish(new ScanReprocessingEventArgs(scan, layout, inspection));
        }
      }
    }

    /// <summary>
    /// Both device branches read and write the same setting key, which defaults to true, so a Yes
    /// answer to either warning suppresses both from then on. Other device types show nothing.
    /// </summary>
    private void CheckShowIntroduction(DeviceType deviceType)
    {
      using (ConfigurationController configController = new ConfigurationController())
      {
        if (deviceType == DeviceType.DopplerIUT || deviceType == DeviceType.DopplerIC)
        {
          if (configController.GetUserSettingValueOrDefault<bool>(UserContext.ActiveUser, "Show_RMS_Data_Mismatch_Warning", 0, 0, true))
          {
            // Only a Yes result stores false; any other answer leaves the warning enabled.
            if (ServiceManager.GetService<IWindowManagerService>().ShowInfo(TranslationManager.Instance.Translate("Important_Information"), TranslationManager.Instance.Translate("RMS_Data_Mismatch_Warning"), true) == ShowInfoResult.Yes)
            {
              configController.SetUserSettingValue(UserContext.ActiveUser, "Show_RMS_Data_Mismatch_Warning", 0, 0, false);
            }
          }
        }
        else if (deviceType == DeviceType.Omniscan_MX2)
        {
          if (configController.GetUserSettingValueOrDefault<bool>(UserContext.ActiveUser, "Show_RMS_Data_Mismatch_Warning", 0, 0, true))
          {
            if (ServiceManager.GetService<IWindowManagerService>().ShowInfo(TranslationManager.Instance.Translate("Important_Information"), TranslationManager.Instance.Translate("Omniscan_Data_Mismatch_Warning"), true) == ShowInfoResult.Yes)
            {
              configController.SetUserSettingValue(UserContext.ActiveUser, "Show_RMS_Data_Mismatch_Warning", 0, 0, false);
            }
          }
        }
      }
    }

    /// <summary>
    /// Texture state is reset before ForceDraw so that the forced draw runs without the texture
    /// built during reanalysis. The session then restores the view settings. LayoutManager is
    /// cleared only after it has been used for drawing. The finished event carries the view model's
    /// current scan.
    /// </summary>
    public void StopReanalysis()
    {
      IsReprocessing = false;
      newAScanViewViewModel.IsEditEnabled = false;
      newAScanViewViewModel.ScanLayoutInfo.LockTexture = false;
      newAScanViewViewModel.ScanLayoutInfo.Texture = null;
      newAScanViewViewModel.ScanLayoutInfo.TextureData = null;
      // DataMissing set to true, with -1 for the detail level and the pending mip, marks that no
      // texture level is loaded.
      newAScanViewViewModel.ScanLayoutInfo.DataMissing = true;
      newAScanViewViewModel.ScanLayoutInfo.TextureDetailLevel = -1;
      newAScanViewViewModel.ScanLayoutInfo.PendingMip = -1;
      newAScanViewViewModel.LayoutManager.ForceDraw();

      // Guarded because StopReanalysis can be called without an active session.
      if (reanalysisSession != null)
      {
        reanalysisSession.RestoreViewSettings();
        reanalysisSession = null;
      }

      openCLGateCalculator.ClearData();
      newAScanViewViewModel.LayoutManager = null;
      ServiceManager.GetService<IEventAggregator>().GetEvent<ScanReprocessingFinishedEvent>().Publish(new ScanEventArgs(newAScanViewViewModel.Scan));
    }

    /// <summary>
    /// Sorts gates by TrackGateIndex and rewrites each gate's GateIndex to its sorted position,
    /// which is a side effect on the view model gates. Example: track indices 5, 2 and 9 sort to 2,
    /// 5, 9, and those gates get GateIndex 0, 1 and 2. GetSerializedGateConfiguration sorts the
    /// same way, so the two orders match.
    /// </summary>
    private OpenCLGateInfo[] CreateOpenCLGates()
    {
      var gateList = newAScanViewViewModel.Gates.OrderBy(g => g.TrackGateIndex).ToList();
      var gateCount = gateList.Count;
      var openCLGates = new OpenCLGateInfo[gateCount];
      for (int i = 0; i < gateCount; i++)
      {
        gateList[i].GateIndex = i;
        openCLGates[i] = gateList[i].ToOpenCLGateInfo();
      }
      return openCLGates;
    }


    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// All handlers use the view model, which exists only after CreateWindow.
    /// </summary>
    private void SubscribeEvents()
    {
      var eventAggregator = ServiceManager.GetService<IEventAggregator>();
      eventAggregator.GetEvent<ScanTargetChangedEvent>().Subscribe(OnScanTargetChanged);
      eventAggregator.GetEvent<LayoutViewSelectedEvent>().Subscribe(OnLayoutViewSelected);
      eventAggregator.GetEvent<ToolItemClosingEvent>().Subscribe(OnToolItemClosing);
      eventAggregator.GetEvent<ToolItemOpenedEvent>().Subscribe(OnToolItemOpened);
      eventAggregator.GetEvent<ToolItemActivatedEvent>().Subscribe(OnToolItemActivated);
      eventAggregator.GetEvent<DocumentItemClosingEvent>().Subscribe(OnDocumentItemClosing);

      eventAggregator.GetEvent<PropertyEditorPropertyChangedEvent>().Subscribe(OnPropertyEditorPropertyChanged);
    }

    /// <summary>
    /// Any property edit recomputes the measurements and marks them unsaved; CheckSaveChanges later
    /// offers to apply them.
    /// </summary>
    private void OnPropertyEditorPropertyChanged(PropertyEditorPropertyChangedEventArgs obj)
    {
      newAScanViewViewModel.DoCalculateMeasurements(null);
      newAScanViewViewModel.IsDirty = true;
    }

    private void OnDocumentItemClosing(DocumentItemEventArgs obj)
    {
    }

    private void OnToolItemOpened(ToolItemEventArgs obj)
    {
    }
    private void OnToolItemActivated(ToolItemEventArgs obj)
    {
    }
    /// <summary>
    /// Reacts only when the closing tool is this viewer; it empties the viewer and leaves edit
    /// mode.
    /// </summary>
    private void OnToolItemClosing(ToolItemEventArgs obj)
    {
      if (obj.ViewModel.Equals(newAScanViewViewModel))
      {
        ClearAScanViewer();
        newAScanViewViewModel.IsEditEnabled = false;
      }
    }
    /// <summary>
    /// Needs a loaded scan and reader. Outside reanalysis, CreateGatesAndMeasurements only clears
    /// the editor, because it returns early when there is no session.
    /// </summary>
    private void OnLayoutViewSelected(LayoutViewEventArgs obj)
    {
      if (activeScan != null && activeDataReader != null)
      {
        CreateGatesAndMeasurements(activeDataReader.AScanDataHeader, newAScanViewViewModel.AScanInfo, obj.View);
      }

    }

    /// <summary>
    /// New targets are ignored while editing, so a reanalysis in progress keeps its A-scan; they
    /// are also ignored while the tool is inactive. A null scan empties the viewer.
    /// </summary>
    private void OnScanTargetChanged(ScanTargetEventArgs args)
    {
      var wm = ServiceManager.GetService<IWindowManagerService>();

      if (wm.IsToolActive(newAScanViewViewModel) && !newAScanViewViewModel.IsEditEnabled)
      {
        if (args.Scan == null)
          ClearAScanViewer();
        else
          LoadAScan(args.LayoutHomeViewModel, args.Scan, args.ScanLayoutInfo, args.View, args.Position, args.CursorPosition);
      }
    }

    /// <summary>
    /// Clears the shown data, gates and measurements, and resets activeScan so OnLayoutViewSelected
    /// stops rebuilding.
    /// </summary>
    private void ClearAScanViewer()
    {
      newAScanViewViewModel.Scan = null;
      newAScanViewViewModel.AScanInfo = null;
      newAScanViewViewModel.AScanData = null;
      activeScan = null;
      newAScanViewViewModel.ClearGates();
      newAScanViewViewModel.Measurements.Clear();
    }

    /// <summary>
    /// Loads only when the scan has a non-blank A-scan id, a device id and an existing file.
    /// createGates is decided before the file check, so a changed scan whose file is missing still
    /// has its gates rebuilt at the end.
    /// </summary>
    public void LoadAScan(object viewModel, Scan scan, ScanLayoutInfo scanLayoutInfo, View activeView, Point dataPosition, Point cursorPosition)
    {
      var createGates = false;

      if (!string.IsNullOrWhiteSpace(scan.AScanId))
      {
        if (scan.DeviceId.HasValue)
        {
          // On the first load Scan is null and createGates stays false; CalculateGates' path for
          // missing gates covers that case.
          if (newAScanViewViewModel.Scan != null)
          {
            if (newAScanViewViewModel.Scan.Id != scan.Id)
            {
              createGates = true;
            }
            else if (newAScanViewViewModel.Gates.Count() == 0)
            {
              createGates = true;
            }
          }
          var path = ServiceManager.GetService<IFileManagerService>().GetAScanPath(scan);
          if (System.IO.File.Exists(path))
          {
            //check if we need to get a new data reader
            if (activeDataReader == null || !activeDataReader.SupportsDevice(scan.DeviceId.Value))
              activeDataReader = GetDataReader(scan.DeviceId.Value);

            var ascanInfo = new AScanInfo()
            {
              DeviceId = scan.DeviceId,
              InspectionId = scan.InspectionId,
              AScanId = scan.AScanId,
              DataPosition = dataPosition,
              DataWidth = (int)scan.DataWidth,
              DataHeight = (int)scan.DataHeight,
              DataOffset = (int)(dataPosition.Y * scan.DataWidth + dataPosition.X),
              SamplingRateHz = scan.SampleRate
            };

            lockPositionDataOffset = ascanInfo.DataOffset;
            newAScanViewViewModel.Scan = scan;
            newAScanViewViewModel.ScanLayoutInfo = scanLayoutInfo;
            newAScanViewViewModel.LayoutManager = (viewModel as LayoutHomeViewModel).LayoutManager;
            newAScanViewViewModel.AScanInfo = ascanInfo;

            // Reads the A-scan at DataPosition from the file; the buffer becomes the view model's
            // raw sample data used by gate calculation.
            var aScanBuffer = activeDataReader.GetAscanBuffer(path, ascanInfo.DataPosition, ascanInfo.DataWidth, 0);
            newAScanViewViewModel.AScanData = aScanBuffer.GetBuffer();
            newAScanViewViewModel.ActiveView = activeView;

            // activeScan is replaced only when the scan id changes.
            if (activeScan == null || activeScan.Id != scan.Id)
            {
              activeScan = scan;
            }

            CalculateGates(newAScanViewViewModel.Scan, newAScanViewViewModel.ActiveView);
                        
            newAScanViewViewModel.RenderCount++;
            newAScanViewViewModel.SetMeasurementValueFromPoint(cursorPosition);
          }
        }
      }
      if (createGates)
      {
        //create all gates based on default settings for this scantype
        CreateGates(activeView, scan);
      }

    }

    

    /// <summary>
    /// Loads the stored gate configuration for the view layer of the scan's group and adds the
    /// gates parsed from its diagram XML. The diagram needs exactly one Measurement element,
    /// because Single throws otherwise. The velocity is divided by 1000, so 5920 becomes 5.92.
    /// Without a stored configuration, the gates come from the reader header.
    /// </summary>
    private void CreateGates(View view, Scan scan)
    {
      newAScanViewViewModel.ClearGates();
      using (LayoutController layoutController = new LayoutController())
      {
        using (GateConfigurationController gcc = new GateConfigurationController())
        {
          ViewLayer layer = layoutController.GetViewLayer(view.Id, scan.ScanGroupId);
          GateConfiguration gateConfig = gcc.GetGateConfiguration(scan, view, layer);
          if (gateConfig != null)
          {
            var xDiagram = XDocument.Parse(gateConfig.GateDiagram);
            GateMeasurementDiagram diagram = new GateMeasurementDiagram();
            var xGates = GateMeasurementInfo.LoadGatesFromXML(xDiagram);
            xGates.ForEach((gate) =>
            {
              newAScanViewViewModel.AddGate(gate);
            });
            var xMeasurement = xDiagram.Root.Descendants("Measurement").Single();

            var refVelocity = float.Parse(xMeasurement.Attribute("materialvelocity").Value);
            var sampleRate = float.Parse(xMeasurement.Attribute("samplerate").Value);
            
            newAScanViewViewModel.SampleRate = sampleRate;
            newAScanViewViewModel.MaterialVelocity = refVelocity / 1000f;
          }
          else
          {
            CreateLegacyGates(scan);
          }
        }
      }
    }

    /// <summary>
    /// Builds one gate per header gate, in header order. Each gate gets the calculated start and
    /// level, and then either a peak position or a flank position set from the trigger point, with
    /// -1 marking the one that is not used. SampleRate and MaterialVelocity are set on every pass,
    /// so the last gate's velocity is the one that stays.
    /// </summary>
    private void CreateLegacyGates(Scan scan)
    {
      var gateList = new List<GateInfo>();
      foreach (AScanGateInfo gate in activeDataReader.AScanDataHeader.Gates)
      {
        // Receives the gates built so far, in header order.
        var gateInfo = GateInfo.FromAScanGateInfo(gate, gateList);

        //settings gates
        gateInfo.GateResult = new GateResult()
        {
          CalculatedLevel = (int)gate.CalculatedGateStartY,
          CalculatedStart = (int)gate.CalculatedGateStartX
        };

        switch (gate.Type)
        {
          case AScanGateType.Height_And_Width:                    // 2
          case AScanGateType.Height_And_Width_And_Sync:           // 3
          case AScanGateType.MaxHeight_of_Gate100Gate200:         // 6
          case AScanGateType.MaxHeight_of_Gate100Gate200_And_Sync:    // 7
          case AScanGateType.FollowGate_H_And_W:              //  9
            gateInfo.GateResult.FlankPosition = -1;
            // A missing trigger point gives position 0.
            gateInfo.GateResult.PeakPosition = gate.TriggerPoint == null ? 0 : (int)gate.TriggerPoint.Value.X;
            break;
          case AScanGateType.Width:
          case AScanGateType.Width_And_Sync:
          case AScanGateType.FollowGate_W:
            gateInfo.GateResult.FlankPosition = gate.TriggerPoint == null ? 0 : (int)gate.TriggerPoint.Value.X;
            gateInfo.GateResult.PeakPosition = -1;
            break;
          // Time of flight takes its flank from the calculated start instead of the trigger point.
          case AScanGateType.Time_Of_Flight:
            gateInfo.GateResult.FlankPosition = ((int)gate.CalculatedGateStartX);
            gateInfo.GateResult.PeakPosition = -1;
            break;
        }
        newAScanViewViewModel.AddGate(gateInfo);
        gateList.Add(gateInfo);
        newAScanViewViewModel.SampleRate = (activeDataReader.AScanDataHeader.SampleRateMHz);
        // A zero MHz value falls back to converting the header's SampleRate to hertz.
        if (newAScanViewViewModel.SampleRate == 0)
        {
          newAScanViewViewModel.SampleRate = SampleRate.ToHz(activeDataReader.AScanDataHeader.SampleRate);
        }
        newAScanViewViewModel.MaterialVelocity = gate.Velocity;
      }
      //Create reference gate for DopplerIUT and DopplerIC due to legacy support
      if (scan.DeviceId == 200 || scan.DeviceId == 201)
      {
        gateList[0].IsReferenceGate = true;
      }
    }

    /// <summary>
    /// Always clears the editor elements, connections, measurements and gates, and rebuilds them
    /// only from an active session's view gate configuration. Each element's connectors are emptied
    /// before the element is added, and the connections are then re-added through AddConnection by
    /// element and connector index. This way each link is created once, by the editor.
    /// </summary>
    private void CreateGatesAndMeasurements(AScanDataHeader ascanHeader, AScanInfo ascanInfo, View activeView)
    {
      newAScanViewViewModel.GateEditorViewModel.Elements.Clear();
      newAScanViewViewModel.GateEditorViewModel.Connections.Clear();
      newAScanViewViewModel.Measurements.Clear();
      newAScanViewViewModel.ClearGates();

      if (reanalysisSession == null)
        return;

      var viewGates = reanalysisSession.ViewGateConfiguration;

      if (viewGates == null)
        return;

      if (viewGates.ActiveGates != null)
      {
        //Add gates to control
        foreach (GateInfo gate in viewGates.ActiveGates)
          newAScanViewViewModel.AddGate(gate);

        //Add calculations to control
        newAScanViewViewModel.Measurements.Add(viewGates.GateMeasurementInfo);

        foreach (var element in viewGates.GateMeasurementInfo.GateMeasurementDiagram.Elements)
        {
          foreach (var input in element.InputConnectors)
            input.Connection = null;
          foreach (var output in element.OutputConnectors)
            output.Connections.Clear();
          newAScanViewViewModel.GateEditorViewModel.AddElement(element);
        }


        // Connector positions are found with IndexOf on the element's own connector lists, so they
        // follow the current connector order.
        foreach (var connection in viewGates.GateMeasurementInfo.GateMeasurementDiagram.Connections)
          newAScanViewViewModel.GateEditorViewModel.AddConnection(connection.From.Element, connection.From.Element.OutputConnectors.IndexOf(connection.From),
              connection.To.Element, connection.To.Element.InputConnectors.IndexOf(connection.To));
      }
    }

    /// <summary>
    /// Outside reanalysis it returns null. Inside, the diagram must hold exactly one OutputElement,
    /// because Single throws otherwise. Its sample rate and velocity (divided by 1000) are copied
    /// to the view model before the session computes C-scan values for the current gates.
    /// </summary>
    public float[] CalculateMeasurements()
    {
      if (reanalysisSession != null)
      {
        var outputElement = (OutputElement)(object)newAScanViewViewModel.GateEditorViewModel.Elements.Single(e => e is OutputElement);
        newAScanViewViewModel.SampleRate = outputElement.Measurement.SampleRate;
        newAScanViewViewModel.MaterialVelocity = outputElement.Measurement.MaterialVelocity / 1000f;
        var gateInfoArray = CreateOpenCLGates();
        return reanalysisSession.CalculateCScanForMeasurement(gateInfoArray);
      }
      return null;
    }

    /// <summary>
    /// A cancelled or closed dialog (null or false result) does nothing; exceptions from applying
    /// are shown to the user and not passed on.
    /// </summary>
    public void ApplyMeasurement()
    {
      var viewModel = new ApplyReprocessingDialogViewModel();
      var res = ServiceManager.GetService<IWindowManagerService>().ShowDialog("Apply gates and measurement", "/Views/Images/reanalysis.png", viewModel);
      if (res != null && res.Value)
      {
        try
        {
          ApplyMeasurement(viewModel.SelectedReanalysisOption.ReanalysisOptionType);
        }
        catch (Exception ex)
        {
          ServiceManager.GetService<IWindowManagerService>().ShowException(ex, true);
        }
      }
    }

    /// <summary>
    /// Requires at least one OpenCL device. IsDirty is cleared after any option that reaches the
    /// switch, including a value that matches no case.
    /// </summary>
    private void ApplyMeasurement(ReanalysisOptionType options)
    {
      if (openCLGateCalculator.GetDevices().Count > 0)
      {
        var gateInfoArray = this.CreateOpenCLGates();
        switch (options)
        {
          case ReanalysisOptionType.JustThisScan:
            reanalysisSession.ApplyMeasurementToScan(gateInfoArray);
            break;
          case ReanalysisOptionType.AllScansInGroup:
            reanalysisSession.ApplyMeasurementToAllScansInGroup(gateInfoArray);
            break;
          case ReanalysisOptionType.GroupScansInSelection:
            reanalysisSession.ApplyMeasurementToGroupScansInSelection(gateInfoArray);
            break;
        }
        
        newAScanViewViewModel.IsDirty = false;
      }
      else
      {
        ServiceManager.GetService<IWindowManagerService>().ShowWarning("No suitable GPU device found for reprocessing");
      }
    }

    /// <summary>
    /// OK maps to an empty string; any status not listed throws.
    /// </summary>
    private string GetTextForGateStatus(AScanGateStatus status)
    {
      switch (status)
      {
        case AScanGateStatus.Not_Calculated:
          return "NOT Calculated";
        case AScanGateStatus.No_Reference_Gate:
          return "NO Reference";
        case AScanGateStatus.Not_Triggered:
          return "NOT Triggered";
        case AScanGateStatus.OK:
          return "";
      }
      throw new Exception("Invalid gate status");
    }


    /// <summary>
    /// Must run before any handler or public member uses the view model.
    /// </summary>
    internal void CreateWindow()
    {
      newAScanViewViewModel = new NewAScanViewerViewModel();
      ServiceManager.GetService<IWindowManagerService>().RegisterTool(newAScanViewViewModel, true);
    }

    private void LoadReaders()
    {
      ascanDataReaders = ServiceManager.GetServices<IAScanDataReader>().ToList();
    }

    /// <summary>
    /// Returns a new instance of the first supporting reader type, so the active reader's header
    /// state is not shared with the registered service. The type needs a public parameterless
    /// constructor, and the method returns null when no reader supports the device.
    /// </summary>
    public IAScanDataReader GetDataReader(int deviceId)
    {
      if (ascanDataReaders == null)
        LoadReaders();
      foreach (IAScanDataReader reader in ascanDataReaders)
      {
        if (reader.SupportsDevice(deviceId))
        {
          return (IAScanDataReader)Activator.CreateInstance(reader.GetType());
        }
      }
      return null;
    }

    /// <summary>
    /// Writes gates first, in TrackGateIndex order, then the remaining elements, then the
    /// connections. SerializationIndex numbers gates and elements in one sequence. Example: 2 gates
    /// and 3 other elements get 0 and 1, then 2, 3 and 4. Each gate needs exactly one matching
    /// GateElement, because Single throws otherwise.
    /// </summary>
    public string GetSerializedGateConfiguration()
    {
      var gates = newAScanViewViewModel.Gates.OrderBy(g => g.TrackGateIndex).ToList();
      var elements = newAScanViewViewModel.GateEditorViewModel.Elements;
      var connections = newAScanViewViewModel.GateEditorViewModel.Connections;

      var sb = new StringBuilder();
      sb.Append("<Config>");
      int serializationIndex = 0;

      sb.Append("<Gates>");
      foreach (var gate in gates)
      {
        var element = elements.Single(e => e is GateElement && (e as GateElement).GateInfo == gate);
        element.SerializationIndex = serializationIndex++;
        element.Serialize(sb);
      }
      sb.Append("</Gates>");

      sb.Append("<Elements>");
      foreach (var element in elements.Where(e => !(e is GateElement)))
      {
        element.SerializationIndex = serializationIndex++;
        element.Serialize(sb);
      }
      sb.Append("</Elements>");

      sb.Append("<Connections>");
      foreach (var connection in connections)
        connection.Serialize(sb);
      sb.Append("</Connections>");

      sb.Append("</Config>");

      return sb.ToString();
    }

    /// <summary>
    /// Applying is offered only when OpenCL devices exist, and IsDirty is cleared whatever the
    /// answer, so the prompt appears once per change.
    /// </summary>
    public void CheckSaveChanges()
    {
      if (newAScanViewViewModel.IsDirty)
      {
        if (newAScanViewViewModel.OpenCLDevices.Count > 0)
          if (ServiceManager.GetService<IWindowManagerService>().Confirm("Do you want to apply the updated measurement settings"))
            ApplyMeasurement();
        newAScanViewViewModel.IsDirty = false;
      }
    }
    #endregion Private Methods

    public bool IsToolActive
    {
      get
      {
        return ServiceManager.GetService<IWindowManagerService>().IsToolActive(newAScanViewViewModel);
      }
    }

    /// <summary>
    /// Activates and docks the tool only when it is not already active, so an open tool keeps its
    /// position.
    /// </summary>
    public void ShowToolWindow(DocumentItemViewModel parent)
    {
      var windowManager = ServiceManager.GetService<IWindowManagerService>();
      if (!windowManager.IsToolActive(newAScanViewViewModel))
      {
        windowManager.ActivateTool(newAScanViewViewModel, false);
        windowManager.DockTool(parent, newAScanViewViewModel);
      }
    }
  }
}
