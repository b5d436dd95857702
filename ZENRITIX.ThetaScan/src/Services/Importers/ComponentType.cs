/*
 * The layer code (ScanLayer.GateType, a 009 MeasurementDataType code) of the ThetaScan gate images:
 * the gate values are distances, shown in the module's mm views.
 */
namespace ZENRITIX.ThetaScan.Services.Importers
{
	public enum ComponentType
	{
		TrackingImage = ZENRITIX.Data.MeasurementDataType.Distance
	}
}
