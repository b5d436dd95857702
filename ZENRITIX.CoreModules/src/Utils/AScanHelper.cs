/*
 * Gives callers a fresh A-scan data reader for a device id. It searches the IAScanDataReader
 * implementations registered in ServiceManager, which are collected by the static constructor.
 */
using Milabex.DSP.UT;
using Milabex.WPF.Services;
using ZENRITIX.CoreModules.Views.Tools;
using System.Collections.Generic;
using System.Linq;

namespace ZENRITIX.CoreModules.Utils;
public static class AScanHelper
{    
    private static AScanViewerView ascanViewer;
    public static List<IAScanDataReader> DataReaders;

    static AScanHelper()
    {
            DataReaders = ServiceManager.GetServices<IAScanDataReader>().ToList();
    }

    public static IAScanDataReader GetDataReader(int deviceId)
    {
            // If no readers were registered when the class was first used, the services are
            // queried again on every call until some are found.
            if (DataReaders.Count == 0)
                DataReaders = ServiceManager.GetServices<IAScanDataReader>().ToList();
            foreach (IAScanDataReader dataReader in DataReaders)
            {
                if (dataReader.SupportsDevice(deviceId))
                    return (IAScanDataReader)System.Activator.CreateInstance(dataReader.GetType());
            }

            return null;
    }

    public static bool IsAScanViewerVisible()
    {
            return (ascanViewer != null) && ascanViewer.IsVisible;
    }

    public static void ShowAScanViewer()
    {
    }

    public static void ClearAScanViewer()
    {        
    }
}
