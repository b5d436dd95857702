/*
 * Declares the A-scan viewer service. It loads an A-scan for a scan, layout info and view at given
 * positions. It computes gates and measurements with OpenCL on a chosen platform and device, and
 * it starts and stops reanalysis of a scan and reports whether that is running. GetAmplitude takes
 * the A-scan bytes by ref together with the gate start, end and level. It also shows a tool
 * window, checks for unsaved changes and returns the gate settings in serialized form.
 */
using Cloo;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.DSP.UT;
using Milabex.Graphics;
using Milabex.WPF.Services;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.Core.Services
{
    public interface IAScanViewerService
    {
        OpenCLGateCalculator OpenCLGateCalculator { get; }
        IAScanDataReader GetDataReader(int deviceId);
        bool IsToolActive { get; }
        void ShowToolWindow(ViewModels.DocumentItemViewModel parent);
        void CheckSaveChanges();
        void LoadAScan(object viewModel, ZENRITIX.Data.EF.Scan scan, ZENRITIX.Data.EF.ScanLayoutInfo scanLayoutInfo, ZENRITIX.Data.EF.View activeView, System.Windows.Point position, System.Windows.Point cursorPosition);
        List<OpenCLDeviceInfo> GetOpenCLDevices();

        void InitializeOpenCL(ComputePlatform platform, ComputeDevice device);

        float[] CalculateMeasurements();
        float[] CalculateGates(ZENRITIX.Data.EF.Scan scan, ZENRITIX.Data.EF.View view);
        void ApplyMeasurement();
        int GetAmplitude(int gateStart, int gateEnd, int gateLevel, ref byte[] ascanData);
        ZENRITIX.Data.EF.Scan GetReanalysisScan();
        void StartReanalysis(object layoutManager, ZENRITIX.Data.EF.Scan scan, ZENRITIX.Data.EF.View view);
        void StopReanalysis();
        string GetSerializedGateConfiguration();
        bool IsReprocessing { get; }

    }
}
