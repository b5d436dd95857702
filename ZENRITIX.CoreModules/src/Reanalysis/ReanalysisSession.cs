/*
 * Runs a gate-measurement diagram over a scan's stored A-scan data on an OpenCL device and writes
 * the result back as measurement layers for one view. The constructor snapshots the view and makes
 * sure the scan group has layers for it. It then loads the A-scan header and data into memory and
 * picks a gate configuration: a stored one, one built for the device, or an empty default.
 * CalculateCScanForMeasurement previews the diagram on the cached data. The ApplyMeasurement
 * methods reload each scan's data, run the same compiled diagram, and write a float texture plus
 * three mip levels to disk. They then save the diagram, and UpdateDataGroup and
 * RecalculateViewMeasurementType reconcile the measurement types of the layers and the view.
 */
using ZENRITIX.CoreModules.Controls.GateEditor;
using ZENRITIX.CoreModules.Ctrls;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.Graphics;
using ZENRITIX.CoreModules.Services.Importers;
using ZENRITIX.Core;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.Data;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using ZENRITIX.Modules;
using Milabex.Core;
using Milabex.DSP.UT;
using Milabex.IO;
using Milabex.IO.AScan;
using Milabex.IO.Delphi;
using Milabex.IO.THS;
using Milabex.WPF.Core;
using Milabex.WPF.Services;
using SharpDX.Toolkit.Graphics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace ZENRITIX.CoreModules.Reanalysis
{
	public class ReanalysisSession
	{
		/// <summary>
		/// Supplies the renderer, graphics device, scan manager, compositor and selection used
		/// throughout the session.
		/// </summary>
		private LayoutManager layoutManager;
		/// <summary>
		/// The scan the session was opened for; its header and data are the ones cached in
		/// ascanDataHeader and ascanData.
		/// </summary>
		private Scan scan;
		private View view;
		
		/// <summary>
		/// We store a copy of the original view values so that we can restore these values later
		/// </summary>
		private View originalView;

		/// <summary>
		/// Configuration settings for the view
		/// </summary>
		public ViewGateConfiguration ViewGateConfiguration { get; private set; }
		/// <summary>
		/// Runs the compiled gate program on the GPU; both the preview and the apply paths check
		/// its device list and allocation limit first.
		/// </summary>
		private OpenCLGateCalculator gateCalculator;
		/// <summary>
		/// Header of the session scan's A-scan file; DataDimensionSizes[1] is used as the
		/// samples-per-waveform width, and MeasurementBuilder reads it when constructing a device
		/// diagram.
		/// </summary>
		private AScanDataHeader ascanDataHeader;

		/// <summary>
		/// A-scan bytes of the session scan, loaded once in the constructor and used only by the
		/// preview calculation; the apply paths load their own copy per scan.
		/// </summary>
		private byte[] ascanData;
		/// <summary>
		/// Built on the renderer's graphics device and reused for every texture file written by
		/// WriteTextureToFileAndReturnPath.
		/// </summary>
		private ZipWriter zipWriter;
		private IFileManagerService fileManager;

		/// <summary>
		/// Takes a view whose settings this session may change temporarily; RestoreViewSettings
		/// puts four of them back from the snapshot.
		/// </summary>
		public ReanalysisSession( LayoutManager layoutManager, OpenCLGateCalculator gateCalculator, Scan scan, View view )
		{
			this.layoutManager = layoutManager;
			this.scan = scan;
			this.view = view;
			// The clone is what RestoreViewSettings copies from; RecalculateViewMeasurementType
			// also updates its MeasurementTypeUnits so a later restore keeps newly computed units.
			originalView = view.Clone();

			this.gateCalculator = gateCalculator;

			zipWriter = new ZipWriter( layoutManager.Renderer.GraphicsDevice );

			fileManager = ServiceManager.GetService<IFileManagerService>();

			
			// Must run before CreateViewGateConfiguration, which looks up the view layer for the
			// scan group and falls back to an empty default diagram when there is none.
			CheckCreateScanGroupLayers( scan );
			
			// Must run before CreateViewGateConfiguration because constructing a device-specific
			// diagram reads ascanDataHeader.
			LoadAScanData( scan );
			CreateViewGateConfiguration();
		}

		/// <summary>
		/// Currently edited scan
		/// </summary>
		public Scan ActiveScan { get { return scan; } }

		/// <summary>
		/// Undoes SetTemporaryViewConfiguration, which is called by each preview calculation and
		/// leaves the view's unit override switched on.
		/// </summary>
		public void RestoreViewSettings()
		{
			view.OverrideCalculatedUnits = originalView.OverrideCalculatedUnits;
			view.MeasurementTypeUnits = originalView.MeasurementTypeUnits;
			view.MaximumDataPoint = originalView.MaximumDataPoint;
			view.MinimumDataPoint = originalView.MinimumDataPoint;
		}


		private void CreateViewGateConfiguration()
		{
			ViewGateConfiguration = CreateConfigurationForScanView( scan, view );
		}

		/// <summary>
		/// Load the AScan header and data for a scan
		/// </summary>
		/// <param name="scan"></param>
		/// <returns></returns>
		public byte[] LoadAScanData( Scan scan )
		{
			// Also stores the header and data in the session fields, so calling it again replaces
			// the cached data used by CalculateCScanForMeasurement.
			var ffm = ServiceManager.GetService<IFileManagerService>();
			var ascanPath = ffm.GetAScanPath( scan );
			// The sample data sits next to the header file under the same path with a "_DATA"
			// suffix.
			string dataFilePath = string.Format( "{0}_DATA", ascanPath );

			using( var stream = File.OpenRead( ascanPath ) )
				ascanDataHeader = AScanDataHeader.Read( stream );

			// CScanAutomation data is stored with a per-cell index table and 16-bit samples, so it
			// is converted into the one-byte-per-sample grid the other devices already use.
			if( scan.DeviceId == (int)DeviceType.CScanAutomation )
				ascanData = LoadThetaScanAScanData( dataFilePath, (int)scan.DataWidth, (int)scan.DataHeight, ascanDataHeader.DataDimensionSizes[1] );
			else
				ascanData = LoadStandardAScanData( dataFilePath );

			return ascanData;
		}

		private byte[] LoadStandardAScanData( string ascanDataPath )
		{
			using( var stream = File.OpenRead( ascanDataPath ) )
			{
				var data = new byte[stream.Length];
				stream.Read( data, 0, (int)stream.Length );
				return data;
			}
		}

		/// <summary>
		/// Returns dataWidth * dataHeight * ascanWidth bytes laid out row by row with the row order
		/// reversed; cells with no waveform stay zero.
		/// </summary>
		private byte[] LoadThetaScanAScanData( string ascanDataPath, int dataWidth, int dataHeight, int ascanWidth )
		{
			THSCScanData scanData;
			byte[] rawData;
			using( var aScanDataStream = File.OpenRead( ascanDataPath ) )
			using( var br = new BinaryReader( aScanDataStream ) )
			{
				// The DelphiFileLoader consumes the header record, which holds the AScanIndex
				// table, and leaves the stream at the start of the sample bytes.
				scanData = new DelphiFileLoader<THSCScanData>( true ).Load( br );

				int restLength = (int)( aScanDataStream.Length - aScanDataStream.Position );
				rawData = br.ReadBytes( restLength ); // get the rest of the data out
			}

			// Example: 3 columns, 2 rows and 4 samples per waveform give a 24-byte buffer with 12
			// bytes per output row.
			var expectedData = new byte[dataWidth * dataHeight * ascanWidth];
			var singleWaveform = new byte[ascanWidth]; // We need to place this single AScan into the next two
			// We seem to need a bigger view of the data to make the right decision about what is above and below
			var wholeWaveform = new byte[singleWaveform.Length * 2];

			float gain = 2f;

			// Reformat the GraphicsScan data into aWaveform format data
			for( int row = 0; row < dataHeight; row++ )
			{
				for( int column = 0; column < dataWidth; column++ )
				{
					// AScanIndex is indexed column first; the value is a byte offset into rawData,
					// or -1 for an empty cell.
					var index = scanData.AScanIndex[ column, row ];
					if( index == -1 ) // There is nothing
						continue;

					// Source row 0 lands in the last output row; in the 3x2x4 example, row 0,
					// column 1 goes to (2-1-0)*12 + 1*4 = 16.
					var offsetInExpected = ( dataHeight - 1 - row ) * ( dataWidth * ascanWidth ) + column * ascanWidth;
					// A cell whose offset leaves fewer than 2 * ascanWidth bytes is skipped and
					// stays zero.
					if( rawData.Length - index < wholeWaveform.Length )
						continue; // Blank waveform
					Array.Copy( rawData, index, wholeWaveform, 0, wholeWaveform.Length );
					for( int i = 0; i < singleWaveform.Length; i++ )
						singleWaveform[ i ] = (byte)Math.Max( 0, Math.Min( gain * BitConverter.ToInt16( wholeWaveform, i << 1 ), 255 ) );
					Array.Copy( singleWaveform, 0, expectedData, offsetInExpected, ascanWidth );
				}
			}

			return expectedData;
		}

	

		/// <summary>
		/// Loads and creates a view gate configuration for a scan/view. This is for the reprocessing page only so it does NOT allow live updates - 
		/// the diagram must be recalculated whenever the user makes a change
		/// </summary>
		/// <param name="scan"></param>
		/// <param name="viewLayer"></param>
		/// <returns></returns>
		private ViewGateConfiguration TryLoadExistingConfiguration( Scan scan, ViewLayer viewLayer )
		{
			// Returns null when no configuration is stored for this scan, the session view and the
			// layer; otherwise it rebuilds the diagram from its stored XML.
			using( var gcc = new GateConfigurationController() )
			{
				var gateConfig = gcc.GetGateConfiguration( scan, view, viewLayer );
				if( gateConfig == null )
					return null;

				var info = GateMeasurementInfo.CreateFromXML( gateConfig.GateDiagram );
				return new ViewGateConfiguration()
				{
					ViewId = view.Id,
					GateMeasurementInfo = info,
					ActiveGates = GetActiveGates( info.GateMeasurementDiagram )
				};
			}
		}

		/// <summary>
		/// Create the default measurement info for a view
		/// </summary>
		/// <param name="view"></param>
		/// <returns></returns>
		private ViewGateConfiguration CreateConfigurationForScanView( Scan scan, View view )
		{
#pragma warning disable IDE0067
			// Fallback order: no view layer gives an empty default, a stored configuration wins,
			// then a diagram constructed for the device, and if the device is unsupported or
			// construction returns null, the empty default again.
			using( var lc = new LayoutController() )
#pragma warning restore IDE0067
			{
				var scanGroup = lc.GetScanGroup( scan.ScanGroupId );
				var vl = lc.GetViewLayer( view.Id, scan.ScanGroupId );
				// Use the default diagram
				if( vl == null )
				{
					// Default configurations have no active gates; only configurations with a real
					// diagram list gates from it.
					return new ViewGateConfiguration()
					{
						ViewId = view.Id,
						ActiveGates = new List<GateInfo>(),
						GateMeasurementInfo = MeasurementBuilder.CreateNewMeasurementForView( view )
					};
				}

				// try and create the diagram from the database
				var existingViewGateConfiguration = TryLoadExistingConfiguration( scan, vl );
				if( existingViewGateConfiguration == null )
				{
					if( MeasurementBuilder.CanConstructMeasurementForDevice( (DeviceType)scan.DeviceId ) )
					{
						var constructedConfiguration = MeasurementBuilder.CreateMeasurementForView( ascanDataHeader, this.scan, this.view, vl );
						if( constructedConfiguration != null )
						{
							return new ViewGateConfiguration()
							{
								ViewId = view.Id,
								GateMeasurementInfo = constructedConfiguration,
								ActiveGates = GetActiveGates( constructedConfiguration.GateMeasurementDiagram )
							};
						}
						else
						{
							return new ViewGateConfiguration()
							{
								ViewId = view.Id,
								ActiveGates = new List<GateInfo>(),
								GateMeasurementInfo = MeasurementBuilder.CreateNewMeasurementForView( view )
							};
						}
					}
					else
					{
						return new ViewGateConfiguration()
						{
							ViewId = view.Id,
							ActiveGates = new List<GateInfo>(),
							GateMeasurementInfo = MeasurementBuilder.CreateNewMeasurementForView( view )
						};
					}
				}
				else
				{
					return existingViewGateConfiguration;
				}
			}
		}

		/// <summary>
		/// Get a list of active gates from the diagram
		/// </summary>
		/// <param name="diagram"></param>
		/// <returns></returns>
		private List<GateInfo> GetActiveGates( GateMeasurementDiagram diagram )
		{
			// Collects the GateInfo of each GateElement in diagram order and ignores every other
			// element type.
			var gateInfos = new List<GateInfo>();
			foreach( var element in diagram.Elements )
			{
				GateElement gateElement = element as GateElement;
				if( gateElement != null )
					gateInfos.Add( gateElement.GateInfo );
			}
			return gateInfos;
		}

		/// <summary>
		/// Find out if data needs to mirrored horizontally for a scan - this is required for TOFD and some TOFD imports 
		/// possibly more in the future
		/// </summary>
		/// <param name="scan"></param>
		/// <returns></returns>
		public static int GetAlternativeRowFlip( Scan scan )
		{
			// Passed to the reprocess kernel; both TOFD camera device types get 1, and every other
			// device or a null scan gets 0.
			if( scan == null )
				return 0;

			switch( (DeviceType)scan.DeviceId )
			{
				case DeviceType.TOFD32Camera:
				case DeviceType.TOFD128Camera:
					return 1;
			}
			return 0;
		}

		/// <summary>
		/// Also passed to the kernel: 2 for the two TOFD camera device types, 1 otherwise or for a
		/// null scan.
		/// </summary>
		public static float GetDataMultiplier( Scan scan )
		{
			if( scan == null )
				return 1;

			switch( (DeviceType)scan.DeviceId )
			{
				case DeviceType.TOFD32Camera:
				case DeviceType.TOFD128Camera:
					return 2;
			}
			return 1;
		}

		/// <summary>
		/// Changes the live view, not the snapshot; RestoreViewSettings reverts it. Output types
		/// not listed leave the units as they were.
		/// </summary>
		private void SetTemporaryViewConfiguration()
		{
			// Let the current data type determine the view scaling
			view.OverrideCalculatedUnits = true;
			switch( GetOutputDataType() )
			{
				case ConnectionDataType.Distance:
					view.MeasurementTypeUnits = (int)MeasurementDataTypeUnits.mm_in;
					break;
				case ConnectionDataType.Percentage:
					view.MeasurementTypeUnits = (int)MeasurementDataTypeUnits.percent;
					break;
				case ConnectionDataType.Error:
				case ConnectionDataType.Unknown: // Display bottom of screen "???"
					view.MeasurementTypeUnits = (int)MeasurementDataTypeUnits.Indeterminate;
					break;
			}
		}

		/// <summary>
		/// Get the data type of the output element - i.e. what the final output of the diagram
		/// will be
		/// </summary>
		/// <returns></returns>
		private ConnectionDataType GetOutputDataType()
		{
			// Assumes the diagram has an output element with at least one input connector;
			// FindOutputElement returns null when there is none.
			return FindOutputElement( ViewGateConfiguration.GateMeasurementInfo.GateMeasurementDiagram.Elements ).InputConnectors[ 0 ].DataType;
		}

		/// <summary>
		/// Always compiles the session's current diagram, so every scan processed by the apply
		/// methods runs the same program regardless of its own settings.
		/// </summary>
		public byte[] CreateCalculationsBuffer()
		{
			var calcOutput = FindOutputElement( ViewGateConfiguration.GateMeasurementInfo.GateMeasurementDiagram.Elements );
			// Stupidly large
			var programBuffer = new byte[100];

			var interval = calcOutput.Measurement.SampleRate;
			// The sample rate and the material velocity divided by 1000 come from the output
			// element's measurement and are baked into the generated code.
			var programCode = calcOutput.GetGateCode( null, interval, calcOutput.Measurement.MaterialVelocity / 1000f ).ToArray();

			// The kernel receives a fixed 100-entry buffer; a 37-entry program fills the first 37
			// entries and the rest stay zero, while 101 entries throw.
			if( programCode.Length > 100 )
				throw new Exception( "Gate calculation exceeds maximum program length, please reduce the number of elements in the calculation." );

			Array.Copy( programCode, programBuffer, programCode.Length );
			return programBuffer;
		}

		/// <summary>
		/// Builds the opcodes as plain text
		/// </summary>
		/// <param name="outputElement"></param>
		private void WriteDebugCode( OutputElement outputElement )
		{
			// Joins each opcode text as "op, " into a local builder; any exception from generating
			// the text is swallowed.
			try
			{

				var text = outputElement.GetGateCodeAsText( null );
				var sb = new StringBuilder();
				text.ForEach( s => sb.Append( string.Format( "{0}, ", s ) ) );
			}
			catch( Exception )
			{
				// Ignore
			}
		}

		/// <summary>
		/// Returns the first OutputElement in enumeration order, or null if the sequence has none.
		/// </summary>
		private OutputElement FindOutputElement( IEnumerable<ElementViewModel> elements )
		{
			foreach( var element in elements )
			{
				if( element is OutputElement )
					return element as OutputElement;
			}

			return null;
		}


		/// <summary>
		/// Preview on the cached session data; returns null when no OpenCL device exists, when the
		/// data exceeds the device allocation limit (after a warning), when no gates are given, or
		/// when the kernel throws (after showing the exception).
		/// </summary>
		public float[] CalculateCScanForMeasurement( OpenCLGateInfo[] openCLGates )
		{
			if( gateCalculator.GetDevices().Count == 0 )
			{
				return null;
			}

			if( ascanData.Length > gateCalculator.DeviceMaxMemoryAllocationSize )
			{
				ServiceManager.GetService<IWindowManagerService>().ShowWarning( "The size of the AScan exceeds the maximum buffer size allocatable on the selected GPU. If you have an alternative GPU device available please select it from the dropdown list" );
				return null;
			}

			// Runs before the gate check, so the view's units switch to the diagram's output type
			// even when the call then returns null for an empty gate list.
			SetTemporaryViewConfiguration();

			var programBuffer = CreateCalculationsBuffer();

			int scanWidth = (int)scan.DataWidth;
			int scanHeight = (int)scan.DataHeight;
			// Samples per waveform come from the second header dimension, matching the width used
			// when the CScanAutomation data was reformatted.
			var ascanWidth = ascanDataHeader.DataDimensionSizes[ 1 ];
			int alternativeRowFlip = GetAlternativeRowFlip( scan );
			var dataMultiplier = GetDataMultiplier( scan );
			try
			{
				if( openCLGates.Length > 0 )
					return gateCalculator.ExecuteReprocessKernel( openCLGates, ref programBuffer, ref ascanData, ascanWidth, scanWidth, scanHeight, alternativeRowFlip, dataMultiplier );
			}
			catch( Exception ex )
			{
				ServiceManager.GetService<IWindowManagerService>().ShowException( ex, true );
			}
			return null;
		}

		public void UpdateDataGroup( List<Scan> scans, bool forceMeasurement = false )
		{
			// Works on the session scan's layer for the view, whatever scans are passed in.
			var layer = layoutManager.Renderer.ScanCompositor.FindLayerForView( scan, view );
			using( var sc = new ScanController() )
			using( var lc = new LayoutController() )
			{
				var group = lc.GetScanGroup( scan.ScanGroupId );

				var gateGroupLayer = lc.GetScanGroupLayer( group, layer );
				var measurementType = GetCalculationMeasurementType();
				// A missing group layer is created under the view's name with the current
				// calculation type, and the view layer's GateName is then aligned to that group
				// layer's name.
				if( gateGroupLayer == null )
				{
					gateGroupLayer = new ScanGroupLayer() { ScanGroupId = group.Id, LayerName = view.Name, MeasurementType = (int)measurementType, ImportedLayer = false };
					lc.AddScanGroupLayer( gateGroupLayer );
				}

				if( layer.GateName != gateGroupLayer.LayerName )
					layer.GateName = gateGroupLayer.LayerName;

				// Forcing takes the current diagram's type. Otherwise, an Unknown layer is
				// recomputed from stored configurations, and a type the helper does not consider
				// equivalent to the new one marks both records Unknown.
				if( forceMeasurement )
				{
					layer.MeasurementType = (int)measurementType;
					gateGroupLayer.MeasurementType = (int)measurementType;
				}
				else if( layer.MeasurementType == (int)MeasurementDataType.Unknown )
				{
					var mType = ReacalculateViewLayerMeasurementType( layer );
					layer.MeasurementType = (int)mType;
					gateGroupLayer.MeasurementType = (int)mType;
				}
				else if( !MeasurementDataTypeHelper.AreEquivalent( measurementType, (MeasurementDataType)layer.MeasurementType ) )
				{
					layer.MeasurementType = (int)MeasurementDataType.Unknown;
					gateGroupLayer.MeasurementType = (int)MeasurementDataType.Unknown;
				}

				lc.UpdateScanGroupLayer( gateGroupLayer );
				lc.UpdateViewLayer( layer );
			}

			// Runs after both records are saved, because it reads the view layers back from the
			// database.
			RecalculateViewMeasurementType();
		}

		/// <summary>
		/// Folds the measurement types of stored configurations for scans currently loaded in the
		/// scan manager. Distance and Distance give Distance, while a non-equivalent pair gives
		/// Unknown. No loaded configurations also gives Unknown.
		/// </summary>
		private MeasurementDataType ReacalculateViewLayerMeasurementType( ViewLayer viewLayer )
		{
			MeasurementDataType? groupMeasurementType = null;
			using( var gcc = new GateConfigurationController() )
			{
				var gateConfigurations = gcc.ListConfigurations( viewLayer );
				foreach( var gateConfiguration in gateConfigurations )
				{
					if( layoutManager.Renderer.ScanManager.ContainsScan( gateConfiguration.ScanId ) )
					{
						var mType = GetGateConfigurationMeasurementType( gateConfiguration );
						if( !groupMeasurementType.HasValue )
							groupMeasurementType = mType;
						else if( !MeasurementDataTypeHelper.AreEquivalent( groupMeasurementType.Value, mType ) )
							groupMeasurementType = MeasurementDataType.Unknown;
					}
				}
			}
			if( !groupMeasurementType.HasValue )
				groupMeasurementType = MeasurementDataType.Unknown;
			return groupMeasurementType.Value;
		}

		private MeasurementDataType GetGateConfigurationMeasurementType( GateConfiguration gateConfiguration )
		{
			var info = GateMeasurementInfo.CreateFromXML( gateConfiguration.GateDiagram );
			// Single throws unless the stored diagram has exactly one output element.
			var outputElement = (OutputElement)info.GateMeasurementDiagram.Elements.Single( e => e is OutputElement );

			// The output element's data type is set before it is read. Distance maps to Distance,
			// Percentage to Amplitude, and anything else to Unknown.
			GateMeasurementUtils.SetElementDataType( outputElement );
			var dataType = GateMeasurementUtils.GetElementDataType( outputElement );

			switch( dataType )
			{
				case ConnectionDataType.Distance:
					return MeasurementDataType.Distance;
				case ConnectionDataType.Percentage:
					return MeasurementDataType.Amplitude;
				case ConnectionDataType.Error:
				case ConnectionDataType.Unknown:
					return MeasurementDataType.Unknown;
			}
			return MeasurementDataType.Unknown;
		}

#pragma warning disable 168
		/// <summary>
		/// Applies the same fold as ReacalculateViewLayerMeasurementType across all layers of the
		/// view, then writes the resulting units to the view, the renderer's active view and the
		/// snapshot, and saves the view.
		/// </summary>
		private void RecalculateViewMeasurementType()
		{
			MeasurementDataType? groupMeasurementType = null;
			using( var lc = new LayoutController() )
			{
				var viewLayers = lc.ListViewLayers( view );
				foreach( var viewLayer in viewLayers )
				{
					if( groupMeasurementType == null ) {
						groupMeasurementType = (MeasurementDataType)viewLayer.MeasurementType;
					} else {
						if( !MeasurementDataTypeHelper.AreEquivalent( groupMeasurementType.Value, (MeasurementDataType)viewLayer.MeasurementType ) ) {
							groupMeasurementType = MeasurementDataType.Unknown;
						}
					}
				}

				view.MeasurementTypeUnits = (int)MeasurementDataTypeHelper.GetUnitsForMeasurementType( groupMeasurementType.Value );
				layoutManager.Renderer.ActiveView.MeasurementTypeUnits = view.MeasurementTypeUnits;
				// Keeps RestoreViewSettings from reverting to units that no longer match the
				// layers.
				originalView.MeasurementTypeUnits = view.MeasurementTypeUnits;
				lc.UpdateView( view );

				// Unknown here means the view's layers disagree, or at least one layer was already
				// Unknown, so the user is warned after the units are saved.
				if( groupMeasurementType == MeasurementDataType.Unknown ) {
					ServiceManager.GetService<IWindowManagerService>().ShowWarning( "Unable to determine measurement type for view!\r\nYou have created inconsistent measurements within the same view" );
				}
			}
		}
#pragma warning restore 168
		/// <summary>
		/// After the shared helper runs, a view with no layer for this scan group gets a new view
		/// layer and a matching scan group layer, both named after the view and typed Distance.
		/// </summary>
		private void CheckCreateScanGroupLayers( Scan scan )
		{
			ScanGroupHelper.CheckCreateScanGroupLayers( scan );

			using( var lc = new LayoutController() )
			{
				var scanGroup = lc.GetScanGroup( scan.ScanGroupId );
				var viewLayer = lc.GetViewLayer( view.Id, scanGroup.Id );
				if( viewLayer == null )
				{
					viewLayer = new ViewLayer() { ScanGroupId = scanGroup.Id, GateName = view.Name, ViewId = view.Id, MeasurementType = (int)MeasurementDataType.Distance };
					lc.AddViewLayer( viewLayer );

					var layer = new ScanGroupLayer() { ScanGroupId = scanGroup.Id, LayerName = view.Name, MeasurementType = (int)MeasurementDataType.Distance, ImportedLayer = false };
					lc.AddScanGroupLayer( layer );

					// Also added to the in-memory view so later lookups on this view object see
					// the new layer.
					view.ViewLayers.Add( viewLayer );
				}
			}
		}

		/// <summary>
		/// Only Percentage maps to Amplitude; Unknown and Error count as Distance here, while
		/// GetGateConfigurationMeasurementType maps them to Unknown.
		/// </summary>
		public MeasurementDataType GetCalculationMeasurementType()
		{
			var outputElement = FindOutputElement( ViewGateConfiguration.GateMeasurementInfo.GateMeasurementDiagram.Elements );
			var outputType = outputElement.InputConnectors[ 0 ].DataType;
			switch( outputType )
			{
				case ConnectionDataType.Unknown:
				case ConnectionDataType.Distance:
				case ConnectionDataType.Error:
					return MeasurementDataType.Distance;
				case ConnectionDataType.Percentage:
					return MeasurementDataType.Amplitude;
			}
			return MeasurementDataType.Distance;
		}

		/// <summary>
		/// Applies the diagram to the session scan only, then updates layer types without forcing
		/// and redraws the layout.
		/// </summary>
		public void ApplyMeasurementToScan( OpenCLGateInfo[] openCLGates )
		{
			var mipRenderer = new MipRenderer( layoutManager.Renderer.GraphicsDevice, layoutManager.Renderer.Content );
			ApplyMeasurementToScan( mipRenderer, scan, view, openCLGates );

			var scans = new List<Scan>();
			scans.Add( scan );
			UpdateDataGroup( scans, false );

			layoutManager.ForceDraw();
		}

		/// <summary>
		/// Processes one scan with its own freshly loaded A-scan data and the session's compiled
		/// diagram. It writes the texture and three mips, ensures a scan layer record, and saves
		/// the A-scan viewer's serialized diagram as this scan's gate configuration.
		/// </summary>
		public void ApplyMeasurementToScan( MipRenderer mipRenderer, Scan scan, View view, OpenCLGateInfo[] openCLGates )
		{
			// With no gates nothing is written and no event is published.
			if( openCLGates.Length == 0 )
				return;

			// Clears data held by the calculator before this scan's data is sent to the kernel.
			gateCalculator.ClearData();

			using( var gateController = new GateConfigurationController() )
			using( var lc = new LayoutController() )
			using( var sc = new ScanController() )
			{
				var layer = layoutManager.Renderer.ScanCompositor.FindLayerForView( scan, view );
				if( layer == null )
				{
					ServiceManager.GetService<IWindowManagerService>().WaitOutputWriteln( string.Format( "Unable to process scan '{0}'", scan.Name ), false );
					return;
				}

				string gateName = layer.GateName;

				var scanLayoutInfo = layoutManager.Renderer.ScanManager.GetScanLayoutInfoByScanID( scan.Id );

				// Load ascan data
				var ascanPath = fileManager.GetAScanPath( scan );
				string dataFilePath = string.Format( "{0}_DATA", ascanPath );

				// dataStream stays open while LoadThetaScanAScanData or LoadStandardAScanData
				// opens the same file again for reading.
				using( var stream = File.OpenRead( ascanPath ) ) using( var dataStream = File.OpenRead( dataFilePath ) )
				{
					var dataHeader = AScanDataHeader.Read( stream );

					byte[] scanAScanData;
					if( scan.DeviceId == (int)DeviceType.CScanAutomation )
						scanAScanData = LoadThetaScanAScanData( dataFilePath, (int)scan.DataWidth, (int)scan.DataHeight, dataHeader.DataDimensionSizes[ 1 ] );
					else
						scanAScanData = LoadStandardAScanData( dataFilePath );

					if( gateCalculator.GetDevices().Count == 0 )
					{
						// With no OpenCL device this returns silently, before any file or database
						// change.
						return;
					}

					if( scanAScanData.Length > gateCalculator.DeviceMaxMemoryAllocationSize )
					{
						ServiceManager.GetService<IWindowManagerService>().WaitOutputWriteln( "Unable to process AScan. The size of the AScan exceeds the maximum buffer size allocatable on the selected GPU. If you have an alternative GPU device available please select it from the dropdown list", false );
						return;
					}

					var programBuffer = CreateCalculationsBuffer();

					int scanWidth = (int)scan.DataWidth;
					int scanHeight = (int)scan.DataHeight;
					var ascanWidth = dataHeader.DataDimensionSizes[ 1 ];
					int alternativeRowFlip = GetAlternativeRowFlip( scan );
					var dataMultiplier = GetDataMultiplier( scan );

					float[] measurement = gateCalculator.ExecuteReprocessKernel( openCLGates, ref programBuffer, ref scanAScanData, ascanWidth, scanWidth, scanHeight, alternativeRowFlip, dataMultiplier );

					// Kill the cache so we don't get incorrect graphics 
					TextureCache.Remove( fileManager.GetScanPath( scan, gateName, 0 ) );

					var graphicsDevice = layoutManager.Renderer.GraphicsDevice;
					// One R32 float texel per scan cell, so the kernel result is expected to hold
					// DataWidth * DataHeight values.
					Texture2DBase texture = Texture2D.New( graphicsDevice, (int)scan.DataWidth, (int)scan.DataHeight, SharpDX.Toolkit.Graphics.PixelFormat.R32.Float );
					texture.SetData( measurement ); // Copy data from C# memory to graphics card memory

					// When the scan is on the layout, its layout info takes the new level-0
					// texture, which is why that texture is not disposed below.
					if( scanLayoutInfo != null )
						scanLayoutInfo.Texture = texture;

					var oldFile = WriteTextureToFileAndReturnPath( graphicsDevice, scan, layer.GateName, 0, texture );
					TextureCache.Remove( oldFile );

					// Each pass builds the next mip from the previous texture: level 0 yields 1, 1
					// yields 2 and 2 yields 3, each written to its own path and evicted from the
					// cache.
					for( int mip = 1; mip <= 3; mip++ )
					{
						var mipDataTexture = mipRenderer.GenerateDataMip( texture, 0 );

						var oldMipFile = WriteTextureToFileAndReturnPath( mipRenderer.GraphicsDevice, scan, layer.GateName, mip, mipDataTexture );
						TextureCache.Remove( oldMipFile );

						// On the first pass the level-0 texture is disposed only if no layout
						// holds it; on later passes the previous mip is always disposed.
						if( mip > 1 || scanLayoutInfo == null ) // Need to keep mip==0 for seed when it is attached to the layout
							texture.Dispose();

						texture = mipDataTexture; // So that next pass uses this mip
					}
					// After the loop, texture holds level 3, the only one not yet released.
					texture.Dispose(); // Dispose of the final mip
					// Runs after the files are written, so a new scan layer record points at data
					// that already exists.
					CheckCreateScanLayer( scan, layer.GateName );

					// The saved diagram comes from the A-scan viewer service, not from
					// ViewGateConfiguration.
					var gateDiagram = ServiceManager.GetService<IAScanViewerService>().GetSerializedGateConfiguration();
					var gateConfiguration = gateController.GetGateConfiguration( scan, view, layer );
					if( gateConfiguration == null )
					{
						gateConfiguration = new GateConfiguration() { ScanId = scan.Id, ViewId = view.Id, ViewLayerId = layer.Id, GateDiagram = gateDiagram };
						gateController.AddGateConfiguration( gateConfiguration );
					}
					else
					{
						gateConfiguration.GateDiagram = gateDiagram;
						gateController.UpdateGateConfiguration( gateConfiguration );
					}
				}
			}

			ServiceManager.GetService<IEventAggregator>().GetEvent<ScanReprocessedEvent>().Publish( new ScanEventArgs( this.scan ) );
		}

		// Check if the scan by filename and layer name
		private void CheckCreateScanLayer( Scan scan, string layerName )
		{
			// A new layer takes the current layer count as its number, so with 2 existing layers
			// it gets LayerNumber 2; its GateType comes from the session's diagram.
			using( var dbController = new ScanController() )
			{
				var scanLayer = dbController.GetScanLayer( scan, layerName );

				if( scanLayer == null )
				{
					// Get index for scan
					int numScanLayers = dbController.GetLayerCount( scan );
					var measurementType = GetCalculationMeasurementType();
					scanLayer = new ScanLayer() { LayerNumber = numScanLayers, ScanId = scan.Id, ScanFileId = scan.FileId, GateName = layerName, GateType = (int)measurementType };
					dbController.AddScanLayer( scanLayer );
				}
			}
		}

		// This updates the measurement on all scans in the group
		public void ApplyMeasurementToAllScansInGroup( OpenCLGateInfo[] openCLGates )
		{
			// Reprocesses every scan in the session scan's group in turn. Each failure is logged
			// and the loop goes on. The layer types are then updated with forceMeasurement set.
			var wm = ServiceManager.GetService<IWindowManagerService>();
			var mipRenderer = new MipRenderer( layoutManager.Renderer.GraphicsDevice, layoutManager.Renderer.Content );
			using( var lc = new LayoutController() )
			using( var sc = new ScanController() )
			{
				var group = lc.GetScanGroup( scan.ScanGroupId );
				var groupScans = sc.ListScans( group );

				double i = 1;
				wm.ShowWaitMessage( string.Format( "Reprocessing {0} scans", groupScans.Count ), false, true, false );
				DispatcherHelper.DoEvents();
				foreach( var s in groupScans )
				{
					try
					{
						// The counter only advances after a scan succeeds; with 4 scans and no
						// failures the progress reads 25, 50, 75 and 100, and a failed scan makes
						// the next one repeat the same value.
						wm.SetWaitProgress( 100d / groupScans.Count * i );
						wm.WaitOutputWriteln( string.Format( "Reprocessing Scan {0}", s.Name ), false );
						// Pumps the UI dispatcher so the progress and log lines repaint during the
						// synchronous loop.
						DispatcherHelper.DoEvents();
						ApplyMeasurementToScan( mipRenderer, s, view, openCLGates );
						i++;
					}
					catch( Exception ex )
					{
						wm.WaitOutputWriteln( string.Format( "Error : {0}", ex.Message ), false );
					}
				}

				wm.WaitOutputWriteln( "Updating data group", false );
				// Forcing sets the layer types to the current diagram's type instead of marking a
				// mismatch Unknown.
				UpdateDataGroup( groupScans, true );
				wm.WaitOutputWriteln( "", false );
				wm.WaitOutputWriteln( string.Format( "Reprocessing complete..." ), false );

				wm.WaitMessageEnableClose( true );
			}
		}

		// This updates the measurement on all scans in the selection
		public void ApplyMeasurementToGroupScansInSelection( OpenCLGateInfo[] openCLGates )
		{
			// Collects only the selected layout items that are scans in the session scan's group;
			// with none selected, no wait window is shown and nothing is processed.
			var groupScans = new List<Scan>();

			var wm = ServiceManager.GetService<IWindowManagerService>();
			var mipRenderer = new MipRenderer( layoutManager.Renderer.GraphicsDevice, layoutManager.Renderer.Content );
			using( var lc = new LayoutController() )
			using( var sc = new ScanController() )
			{
				var group = lc.GetScanGroup( scan.ScanGroupId );

				foreach( var item in layoutManager.Selection.SelectedItems )
				{
					var scanLayoutInfo = item as ScanLayoutInfo;
					if( scanLayoutInfo != null && scan != null && scanLayoutInfo.ScanGroupId == scan.ScanGroupId )
					{
						var s = sc.GetScan( scanLayoutInfo.ScanId );
						groupScans.Add( s );
					}
				}

				if( groupScans.Count > 0 )
				{
					double i = 1;
					wm.ShowWaitMessage( string.Format( "Reprocessing {0} scans", groupScans.Count() ), false, true, false );
					DispatcherHelper.DoEvents();
					foreach( var s in groupScans )
					{
						try
						{
							wm.SetWaitProgress( 100d / groupScans.Count * i );
							wm.WaitOutputWriteln( string.Format( "Reprocessing Scan {0}", s.Name ), false );
							DispatcherHelper.DoEvents();
							ApplyMeasurementToScan( mipRenderer, s, view, openCLGates );
							i++;
						}
						catch( Exception ex )
						{
							wm.WaitOutputWriteln( string.Format( "Error : {0}", ex.Message ), false );
						}
					}

					wm.WaitOutputWriteln( "Updating data group", false );
					// Unlike the whole-group path, this update is not forced, so a differing type
					// marks the layer Unknown.
					UpdateDataGroup( groupScans );
					wm.WaitOutputWriteln( "", false );
					wm.WaitOutputWriteln( string.Format( "Reprocessing complete..." ), false );

					wm.WaitMessageEnableClose( true );
				}
			}
		}

		private string WriteTextureToFileAndReturnPath( GraphicsDevice graphicsDevice, Scan scan, string layerName, int mipLevel, Texture2DBase texture )
		{
			// Returns the path so callers can evict it from TextureCache after the ZipWriter has
			// written the texture there.
			string scanPath = fileManager.GetScanPath( scan, layerName, mipLevel );
			zipWriter.Write( texture, scanPath );
			return scanPath;
		}
	}
}
