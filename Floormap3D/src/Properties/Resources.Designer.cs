namespace Floormap3D.Properties
{
	/// <summary>
	/// Strongly typed access to Properties/Resources.resx (in the form the resource designer writes).
	/// </summary>
	internal class Resources
	{
		private static global::System.Resources.ResourceManager resourceMan;

		private static global::System.Globalization.CultureInfo resourceCulture;

		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
				{
					resourceMan = new global::System.Resources.ResourceManager("Floormap3D.Properties.Resources", typeof(Resources).Assembly);
				}
				return resourceMan;
			}
		}

		internal static global::System.Globalization.CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		internal static string Dialog_Aborted => ResourceManager.GetString("Dialog_Aborted", resourceCulture);

		internal static string Dialog_Error => ResourceManager.GetString("Dialog_Error", resourceCulture);

		internal static string Dialog_Information => ResourceManager.GetString("Dialog_Information", resourceCulture);

		internal static string Dialog_Question => ResourceManager.GetString("Dialog_Question", resourceCulture);

		internal static string Dialog_Warning => ResourceManager.GetString("Dialog_Warning", resourceCulture);

		internal static string FrmLicenseKey_Invalid => ResourceManager.GetString("FrmLicenseKey_Invalid", resourceCulture);

		internal static string FrmLoadCalibration_FileExists => ResourceManager.GetString("FrmLoadCalibration_FileExists", resourceCulture);

		internal static string FrmLoadCalibration_SelectFile => ResourceManager.GetString("FrmLoadCalibration_SelectFile", resourceCulture);

		internal static string FrmLoadCalibration_TargetNotExisting => ResourceManager.GetString("FrmLoadCalibration_TargetNotExisting", resourceCulture);

		internal static string FrmLoadCalibration_TargetUnspecified => ResourceManager.GetString("FrmLoadCalibration_TargetUnspecified", resourceCulture);

		internal static string FrmProveUp_PopulateDropdownList_Corrosion_Under_Hand_Scan => ResourceManager.GetString("FrmProveUp_PopulateDropdownList_Corrosion_Under_Hand_Scan", resourceCulture);

		internal static string FrmProveUp_PopulateDropdownList_Dents => ResourceManager.GetString("FrmProveUp_PopulateDropdownList_Dents", resourceCulture);

		internal static string FrmProveUp_PopulateDropdownList_Percentage_Adjustment => ResourceManager.GetString("FrmProveUp_PopulateDropdownList_Percentage_Adjustment", resourceCulture);

		internal static string FrmProveUp_PopulateDropdownList_ReScan => ResourceManager.GetString("FrmProveUp_PopulateDropdownList_ReScan", resourceCulture);

		internal static string FrmProveUp_PopulateDropdownList_Small_Patch_Plates => ResourceManager.GetString("FrmProveUp_PopulateDropdownList_Small_Patch_Plates", resourceCulture);

		internal static string FrmProveUp_PopulateDropdownList_Top_Surface_Pits => ResourceManager.GetString("FrmProveUp_PopulateDropdownList_Top_Surface_Pits", resourceCulture);

		internal static string FrmProveUp_PopulateDropdownList_Weldments => ResourceManager.GetString("FrmProveUp_PopulateDropdownList_Weldments", resourceCulture);

		internal static string FrmResume_Show_Cancel => ResourceManager.GetString("FrmResume_Show_Cancel", resourceCulture);

		internal static string FrmResume_Show_No => ResourceManager.GetString("FrmResume_Show_No", resourceCulture);

		internal static string FrmResume_Show_OK => ResourceManager.GetString("FrmResume_Show_OK", resourceCulture);

		internal static string FrmResume_Show_Resume_Later => ResourceManager.GetString("FrmResume_Show_Resume_Later", resourceCulture);

		internal static string FrmResume_Show_Yes => ResourceManager.GetString("FrmResume_Show_Yes", resourceCulture);

		internal static string FrmScanLive_FinishedProcessing => ResourceManager.GetString("FrmScanLive_FinishedProcessing", resourceCulture);

		internal static string FrmScanLive_MFLCalibration => ResourceManager.GetString("FrmScanLive_MFLCalibration", resourceCulture);

		internal static string FrmScanLive_MFLScan => ResourceManager.GetString("FrmScanLive_MFLScan", resourceCulture);

		internal static string FrmScanLive_PressToScan => ResourceManager.GetString("FrmScanLive_PressToScan", resourceCulture);

		internal static string FrmScanLive_Processing => ResourceManager.GetString("FrmScanLive_Processing", resourceCulture);

		internal static string FrmScanLive_ReadyToScan => ResourceManager.GetString("FrmScanLive_ReadyToScan", resourceCulture);

		internal static string FrmScanProgress_OnShown_Floormap3D_Scan_ => ResourceManager.GetString("FrmScanProgress_OnShown_Floormap3D_Scan_", resourceCulture);

		internal static string FrmTransverse_Lrb_CheckedChanged_No_Transverse_Tracks => ResourceManager.GetString("FrmTransverse_Lrb_CheckedChanged_No_Transverse_Tracks", resourceCulture);

		internal static string FrmTransverse_Lrb_CheckedChanged_Transverse_tracks_not_implemented_on_this_plate_type => ResourceManager.GetString("FrmTransverse_Lrb_CheckedChanged_Transverse_tracks_not_implemented_on_this_plate_type", resourceCulture);

		internal static string License_Not_Found => ResourceManager.GetString("License_Not_Found", resourceCulture);

		internal static string MainForm_BtnExit_Click_Do_you_want_to_exit_the_application_ => ResourceManager.GetString("MainForm_BtnExit_Click_Do_you_want_to_exit_the_application_", resourceCulture);

		internal static string MainForm_BtnExit_Click_Question => ResourceManager.GetString("MainForm_BtnExit_Click_Question", resourceCulture);

		internal static string MainForm_Fm3ScannerChanged_Status__Calibrating => ResourceManager.GetString("MainForm_Fm3ScannerChanged_Status__Calibrating", resourceCulture);

		internal static string MainForm_Fm3ScannerChanged_Status__Disconnected => ResourceManager.GetString("MainForm_Fm3ScannerChanged_Status__Disconnected", resourceCulture);

		internal static string MainForm_Fm3ScannerChanged_Status__Error => ResourceManager.GetString("MainForm_Fm3ScannerChanged_Status__Error", resourceCulture);

		internal static string MainForm_Fm3ScannerChanged_Status__Idle => ResourceManager.GetString("MainForm_Fm3ScannerChanged_Status__Idle", resourceCulture);

		internal static string MainForm_Fm3ScannerChanged_Status__Scanning => ResourceManager.GetString("MainForm_Fm3ScannerChanged_Status__Scanning", resourceCulture);

		internal static string MainForm_Fm3ScannerChanged_Status__Unknown => ResourceManager.GetString("MainForm_Fm3ScannerChanged_Status__Unknown", resourceCulture);

		internal static string MainForm_Fm3ScannerChanged_Status__Waiting => ResourceManager.GetString("MainForm_Fm3ScannerChanged_Status__Waiting", resourceCulture);

		internal static string MainForm_Fullscreen => ResourceManager.GetString("MainForm_Fullscreen", resourceCulture);

		internal static string MainForm_MainForm_Checking_File_System___ => ResourceManager.GetString("MainForm_MainForm_Checking_File_System___", resourceCulture);

		internal static string MainForm_MainForm_Initialising_Panels___ => ResourceManager.GetString("MainForm_MainForm_Initialising_Panels___", resourceCulture);

		internal static string MainForm_MainForm_Inspection_Details => ResourceManager.GetString("MainForm_MainForm_Inspection_Details", resourceCulture);

		internal static string MainForm_MainForm_New_Inspection => ResourceManager.GetString("MainForm_MainForm_New_Inspection", resourceCulture);

		internal static string MainForm_MainForm_Previous_Inspection_Status_is_corrupted__Default_Settings_taken_instead_ => ResourceManager.GetString("MainForm_MainForm_Previous_Inspection_Status_is_corrupted__Default_Settings_taken_instead_", resourceCulture);

		internal static string MainForm_MainForm_Searching_for_Open_Inspection___ => ResourceManager.GetString("MainForm_MainForm_Searching_for_Open_Inspection___", resourceCulture);

		internal static string MainForm_MainForm_Setting_up_Scanner___ => ResourceManager.GetString("MainForm_MainForm_Setting_up_Scanner___", resourceCulture);

		internal static string MainForm_MainForm_Status_Corrupted => ResourceManager.GetString("MainForm_MainForm_Status_Corrupted", resourceCulture);

		internal static string PnlArchive_Archive_Exists => ResourceManager.GetString("PnlArchive_Archive_Exists", resourceCulture);

		internal static string PnlArchive_Archive_To => ResourceManager.GetString("PnlArchive_Archive_To", resourceCulture);

		internal static string PnlArchive_Not_Enough_Space => ResourceManager.GetString("PnlArchive_Not_Enough_Space", resourceCulture);

		internal static string PnlArchive_Save_File_Of => ResourceManager.GetString("PnlArchive_Save_File_Of", resourceCulture);

		internal static string PnlArchive_cbSaveExternal_CheckedChanged_External_Drive_not_found => ResourceManager.GetString("PnlArchive_cbSaveExternal_CheckedChanged_External_Drive_not_found", resourceCulture);

		internal static string PnlArchive_compressor_CompressionFinished_Archive => ResourceManager.GetString("PnlArchive_compressor_CompressionFinished_Archive", resourceCulture);

		internal static string PnlArchive_compressor_CompressionFinished_Information => ResourceManager.GetString("PnlArchive_compressor_CompressionFinished_Information", resourceCulture);

		internal static string PnlArchive_compressor_CompressionFinished_Successfully_archived_to_ => ResourceManager.GetString("PnlArchive_compressor_CompressionFinished_Successfully_archived_to_", resourceCulture);

		internal static string PnlCalibrate_BottomSignal => ResourceManager.GetString("PnlCalibrate_BottomSignal", resourceCulture);

		internal static string PnlCalibrate_BottomTrace => ResourceManager.GetString("PnlCalibrate_BottomTrace", resourceCulture);

		internal static string PnlCalibrate_BtnCalibrate_Click_Scanner_not_available___Please_connect_power_scanner_and_try_again => ResourceManager.GetString("PnlCalibrate_BtnCalibrate_Click_Scanner_not_available___Please_connect_power_scanner_and_try_again", resourceCulture);

		internal static string PnlCalibrate_BtnLoadCalibration_Click_Load_Calibration => ResourceManager.GetString("PnlCalibrate_BtnLoadCalibration_Click_Load_Calibration", resourceCulture);

		internal static string PnlCalibrate_BtnLoadCalibration_Click_Loading_Calibration => ResourceManager.GetString("PnlCalibrate_BtnLoadCalibration_Click_Loading_Calibration", resourceCulture);

		internal static string PnlCalibrate_CalExisting => ResourceManager.GetString("PnlCalibrate_CalExisting", resourceCulture);

		internal static string PnlCalibrate_Cal_Bottom_20_80 => ResourceManager.GetString("PnlCalibrate_Cal_Bottom_20_80", resourceCulture);

		internal static string PnlCalibrate_Cal_Top => ResourceManager.GetString("PnlCalibrate_Cal_Top", resourceCulture);

		internal static string PnlCalibrate_Cal_Top_20_80 => ResourceManager.GetString("PnlCalibrate_Cal_Top_20_80", resourceCulture);

		internal static string PnlCalibrate_Cal_Top_80_20 => ResourceManager.GetString("PnlCalibrate_Cal_Top_80_20", resourceCulture);

		internal static string PnlCalibrate_CalibrationNotSaved => ResourceManager.GetString("PnlCalibrate_CalibrationNotSaved", resourceCulture);

		internal static string PnlCalibrate_DoCalibration_Bottom_Calibration_Scan => ResourceManager.GetString("PnlCalibrate_DoCalibration_Bottom_Calibration_Scan", resourceCulture);

		internal static string PnlCalibrate_DoCalibration_Calibration_Not_Valid => ResourceManager.GetString("PnlCalibrate_DoCalibration_Calibration_Not_Valid", resourceCulture);

		internal static string PnlCalibrate_DoCalibration_Calibration_Scan => ResourceManager.GetString("PnlCalibrate_DoCalibration_Calibration_Scan", resourceCulture);

		internal static string PnlCalibrate_DoCalibration_Calibration_done__Please_enter_name_ => ResourceManager.GetString("PnlCalibrate_DoCalibration_Calibration_done__Please_enter_name_", resourceCulture);

		internal static string PnlCalibrate_DoCalibration_Calibration_invalid__do_you_still_wish_to_use_for_inspection_ => ResourceManager.GetString("PnlCalibrate_DoCalibration_Calibration_invalid__do_you_still_wish_to_use_for_inspection_", resourceCulture);

		internal static string PnlCalibrate_DoCalibration_Enter_Calibration_Name => ResourceManager.GetString("PnlCalibrate_DoCalibration_Enter_Calibration_Name", resourceCulture);

		internal static string PnlCalibrate_DoCalibration_File_exists => ResourceManager.GetString("PnlCalibrate_DoCalibration_File_exists", resourceCulture);

		internal static string PnlCalibrate_DoCalibration_Name => ResourceManager.GetString("PnlCalibrate_DoCalibration_Name", resourceCulture);

		internal static string PnlCalibrate_DoCalibration_Processing_scan => ResourceManager.GetString("PnlCalibrate_DoCalibration_Processing_scan", resourceCulture);

		internal static string PnlCalibrate_DoCalibration_Question => ResourceManager.GetString("PnlCalibrate_DoCalibration_Question", resourceCulture);

		internal static string PnlCalibrate_DoCalibration_TurnOver => ResourceManager.GetString("PnlCalibrate_DoCalibration_TurnOver", resourceCulture);

		internal static string PnlCalibrate_DrawGraph_U_Top_Peaks => ResourceManager.GetString("PnlCalibrate_DrawGraph_U_Top_Peaks", resourceCulture);

		internal static string PnlCalibrate_DrawGraph_U_Top_Row => ResourceManager.GetString("PnlCalibrate_DrawGraph_U_Top_Row", resourceCulture);

		internal static string PnlCalibrate_DrawGraph_X_Bottom_Peaks => ResourceManager.GetString("PnlCalibrate_DrawGraph_X_Bottom_Peaks", resourceCulture);

		internal static string PnlCalibrate_DrawGraph_X_Bottom_Row => ResourceManager.GetString("PnlCalibrate_DrawGraph_X_Bottom_Row", resourceCulture);

		internal static string PnlCalibrate_DrawGraph_X_Top_Peaks => ResourceManager.GetString("PnlCalibrate_DrawGraph_X_Top_Peaks", resourceCulture);

		internal static string PnlCalibrate_DrawGraph_X_Top_Row => ResourceManager.GetString("PnlCalibrate_DrawGraph_X_Top_Row", resourceCulture);

		internal static string PnlCalibrate_DrawGraph_Y_Bottom_Peaks => ResourceManager.GetString("PnlCalibrate_DrawGraph_Y_Bottom_Peaks", resourceCulture);

		internal static string PnlCalibrate_DrawGraph_Y_Bottom_Row => ResourceManager.GetString("PnlCalibrate_DrawGraph_Y_Bottom_Row", resourceCulture);

		internal static string PnlCalibrate_DrawGraph_Y_Top_Peaks => ResourceManager.GetString("PnlCalibrate_DrawGraph_Y_Top_Peaks", resourceCulture);

		internal static string PnlCalibrate_DrawGraph_Y_Top_Row => ResourceManager.GetString("PnlCalibrate_DrawGraph_Y_Top_Row", resourceCulture);

		internal static string PnlCalibrate_Graph_Freescan_MFLiThreshold => ResourceManager.GetString("PnlCalibrate_Graph_Freescan_MFLiThreshold", resourceCulture);

		internal static string PnlCalibrate_Graph_Freescan_MFLiThresholdSetup => ResourceManager.GetString("PnlCalibrate_Graph_Freescan_MFLiThresholdSetup", resourceCulture);

		internal static string PnlCalibrate_Graph_Freescan_MFLi_Sensor => ResourceManager.GetString("PnlCalibrate_Graph_Freescan_MFLi_Sensor", resourceCulture);

		internal static string PnlCalibrate_Graph_Freescan_ReportingThreshold => ResourceManager.GetString("PnlCalibrate_Graph_Freescan_ReportingThreshold", resourceCulture);

		internal static string PnlCalibrate_Graph_Freescan_Setup => ResourceManager.GetString("PnlCalibrate_Graph_Freescan_Setup", resourceCulture);

		internal static string PnlCalibrate_Graph_Freescan_Y_Sensor => ResourceManager.GetString("PnlCalibrate_Graph_Freescan_Y_Sensor", resourceCulture);

		internal static string PnlCalibrate_Graph_SignalU => ResourceManager.GetString("PnlCalibrate_Graph_SignalU", resourceCulture);

		internal static string PnlCalibrate_NoCalLoaded => ResourceManager.GetString("PnlCalibrate_NoCalLoaded", resourceCulture);

		internal static string PnlCalibrate_PnlCalibrate_Sensor_Value => ResourceManager.GetString("PnlCalibrate_PnlCalibrate_Sensor_Value", resourceCulture);

		internal static string PnlCalibrate_PnlCalibrate_X_Sensor_Value => ResourceManager.GetString("PnlCalibrate_PnlCalibrate_X_Sensor_Value", resourceCulture);

		internal static string PnlCalibrate_Save => ResourceManager.GetString("PnlCalibrate_Save", resourceCulture);

		internal static string PnlCalibrate_SaveFreescanCalibration => ResourceManager.GetString("PnlCalibrate_SaveFreescanCalibration", resourceCulture);

		internal static string PnlCalibrate_TopSignal => ResourceManager.GetString("PnlCalibrate_TopSignal", resourceCulture);

		internal static string PnlCalibrate_TopTrace => ResourceManager.GetString("PnlCalibrate_TopTrace", resourceCulture);

		internal static string PnlDebug_BtnSerial_Click_acquiring => ResourceManager.GetString("PnlDebug_BtnSerial_Click_acquiring", resourceCulture);

		internal static string PnlDebug_DataSetReceived_Error => ResourceManager.GetString("PnlDebug_DataSetReceived_Error", resourceCulture);

		internal static string PnlDebug_DataSetReceived__null => ResourceManager.GetString("PnlDebug_DataSetReceived__null", resourceCulture);

		internal static string PnlDebug_scannerAdapter_ScanLineReceived_line_ => ResourceManager.GetString("PnlDebug_scannerAdapter_ScanLineReceived_line_", resourceCulture);

		internal static string PnlInspection_BtnContinue_Click_Annular_details_can_t_be_negative_ => ResourceManager.GetString("PnlInspection_BtnContinue_Click_Annular_details_can_t_be_negative_", resourceCulture);

		internal static string PnlInspection_BtnContinue_Click_Inspection_Already_Exists__Do_you_wish_to_overwrite_ => ResourceManager.GetString("PnlInspection_BtnContinue_Click_Inspection_Already_Exists__Do_you_wish_to_overwrite_", resourceCulture);

		internal static string PnlInspection_BtnContinue_Click_Inspection_Exists => ResourceManager.GetString("PnlInspection_BtnContinue_Click_Inspection_Exists", resourceCulture);

		internal static string PnlInspection_BtnContinue_Click_Please_Enter_all_required_fields_ => ResourceManager.GetString("PnlInspection_BtnContinue_Click_Please_Enter_all_required_fields_", resourceCulture);

		internal static string PnlInspection_BtnContinue_Click_Warning => ResourceManager.GetString("PnlInspection_BtnContinue_Click_Warning", resourceCulture);

		internal static string PnlInspection_BtnLoadInspection_Click_ => ResourceManager.GetString("PnlInspection_BtnLoadInspection_Click_", resourceCulture);

		internal static string PnlInspection_BtnLoadInspection_Click_Load_Inspection => ResourceManager.GetString("PnlInspection_BtnLoadInspection_Click_Load_Inspection", resourceCulture);

		internal static string PnlInspection_BtnLoadInspection_Click_Version_Incompatibility => ResourceManager.GetString("PnlInspection_BtnLoadInspection_Click_Version_Incompatibility", resourceCulture);

		internal static string PnlInspection_CheckTextBox_Required => ResourceManager.GetString("PnlInspection_CheckTextBox_Required", resourceCulture);

		internal static string PnlNewPlate_BtnClearPlate_Click_Are_you_sure_you_wish_to_delete_the_scans_on_this_plate___This_is_irreversible_ => ResourceManager.GetString("PnlNewPlate_BtnClearPlate_Click_Are_you_sure_you_wish_to_delete_the_scans_on_this_plate___This_is_irreversible_", resourceCulture);

		internal static string PnlNewPlate_BtnClearPlate_Click_Warning => ResourceManager.GetString("PnlNewPlate_BtnClearPlate_Click_Warning", resourceCulture);

		internal static string PnlNewPlate_BtnCreateAnnular_Click_A_cannot_be_bigger_than_C => ResourceManager.GetString("PnlNewPlate_BtnCreateAnnular_Click_A_cannot_be_bigger_than_C", resourceCulture);

		internal static string PnlNewPlate_BtnCreateAnnular_Click_Annular_dimensions_are_not_valid___3_must_be_bigger_than_1 => ResourceManager.GetString("PnlNewPlate_BtnCreateAnnular_Click_Annular_dimensions_are_not_valid___3_must_be_bigger_than_1", resourceCulture);

		internal static string PnlNewPlate_BtnCreateAnnular_Click_Annular_dimensions_are_not_valid___3_must_be_smaller_than__1____2___2__ => ResourceManager.GetString("PnlNewPlate_BtnCreateAnnular_Click_Annular_dimensions_are_not_valid___3_must_be_smaller_than__1____2___2__", resourceCulture);

		internal static string PnlNewPlate_BtnCreateAnnular_Click_Annular_dimensions_are_not_valid___No_dimension_can_be_less_than_1 => ResourceManager.GetString("PnlNewPlate_BtnCreateAnnular_Click_Annular_dimensions_are_not_valid___No_dimension_can_be_less_than_1", resourceCulture);

		internal static string PnlNewPlate_BtnCreateRectangular_Click_Dimensions_Error => ResourceManager.GetString("PnlNewPlate_BtnCreateRectangular_Click_Dimensions_Error", resourceCulture);

		internal static string PnlNewPlate_BtnCreateRectangular_Click_You_can_t_have_a_plate_width_smaller_than_the_width_of_the_scanner => ResourceManager.GetString("PnlNewPlate_BtnCreateRectangular_Click_You_can_t_have_a_plate_width_smaller_than_the_width_of_the_scanner", resourceCulture);

		internal static string PnlNewPlate_OnLoad_Please_Wait___ => ResourceManager.GetString("PnlNewPlate_OnLoad_Please_Wait___", resourceCulture);

		internal static string PnlNewPlate_UpdateAnnularPlate_Create => ResourceManager.GetString("PnlNewPlate_UpdateAnnularPlate_Create", resourceCulture);

		internal static string PnlNewPlate_UpdateAnnularPlate_Loading_Annular_Plate___ => ResourceManager.GetString("PnlNewPlate_UpdateAnnularPlate_Loading_Annular_Plate___", resourceCulture);

		internal static string PnlNewPlate_UpdateAnnularPlate_Scan => ResourceManager.GetString("PnlNewPlate_UpdateAnnularPlate_Scan", resourceCulture);

		internal static string PnlNewPlate_UpdateRectangularPlate_Dimension_Error => ResourceManager.GetString("PnlNewPlate_UpdateRectangularPlate_Dimension_Error", resourceCulture);

		internal static string PnlNewPlate_UpdateRectangularPlate_Length_must_be_longer_than_width => ResourceManager.GetString("PnlNewPlate_UpdateRectangularPlate_Length_must_be_longer_than_width", resourceCulture);

		internal static string PnlNewPlate_UpdateSketchedPlate_Loading_Sketched_Plate___ => ResourceManager.GetString("PnlNewPlate_UpdateSketchedPlate_Loading_Sketched_Plate___", resourceCulture);

		internal static string PnlOptions_Reprocess_Question => ResourceManager.GetString("PnlOptions_Reprocess_Question", resourceCulture);

		internal static string PnlOptions_Service => ResourceManager.GetString("PnlOptions_Service", resourceCulture);

		internal static string PnlScan_BtnRemoveItem_Click_ => ResourceManager.GetString("PnlScan_BtnRemoveItem_Click_", resourceCulture);

		internal static string PnlScan_BtnRemoveItem_Click_Delete_Item => ResourceManager.GetString("PnlScan_BtnRemoveItem_Click_Delete_Item", resourceCulture);

		internal static string PnlScan_BtnScan_Click_Scanner_Error => ResourceManager.GetString("PnlScan_BtnScan_Click_Scanner_Error", resourceCulture);

		internal static string PnlScan_BtnTransverse_Click_Error => ResourceManager.GetString("PnlScan_BtnTransverse_Click_Error", resourceCulture);

		internal static string PnlScan_BtnTransverse_Click_No_Transverse_Track_supported => ResourceManager.GetString("PnlScan_BtnTransverse_Click_No_Transverse_Track_supported", resourceCulture);

		internal static string PnlScan_CheckPlateModified_ => ResourceManager.GetString("PnlScan_CheckPlateModified_", resourceCulture);

		internal static string PnlScan_CheckPlateModified_Question => ResourceManager.GetString("PnlScan_CheckPlateModified_Question", resourceCulture);

		internal static string PnlScan_DiskFull => ResourceManager.GetString("PnlScan_DiskFull", resourceCulture);

		internal static string PnlScan_NoDataRecorded => ResourceManager.GetString("PnlScan_NoDataRecorded", resourceCulture);

		internal static string PnlScan_OffPlate => ResourceManager.GetString("PnlScan_OffPlate", resourceCulture);

		internal static string PnlScan_Overscan => ResourceManager.GetString("PnlScan_Overscan", resourceCulture);

		internal static string PnlScan_RunScanRoutine_Begin_Scanning => ResourceManager.GetString("PnlScan_RunScanRoutine_Begin_Scanning", resourceCulture);

		internal static string PnlScan_RunScanRoutine_Direction_Reversed_ => ResourceManager.GetString("PnlScan_RunScanRoutine_Direction_Reversed_", resourceCulture);

		internal static string PnlScan_RunScanRoutine_Enter_Offset => ResourceManager.GetString("PnlScan_RunScanRoutine_Enter_Offset", resourceCulture);

		internal static string PnlScan_RunScanRoutine_Enter_Resumed_Offset => ResourceManager.GetString("PnlScan_RunScanRoutine_Enter_Resumed_Offset", resourceCulture);

		internal static string PnlScan_RunScanRoutine_Please_enter_the_scan_resume_offset => ResourceManager.GetString("PnlScan_RunScanRoutine_Please_enter_the_scan_resume_offset", resourceCulture);

		internal static string PnlScan_RunScanRoutine_Please_enter_the_scan_start_offset => ResourceManager.GetString("PnlScan_RunScanRoutine_Please_enter_the_scan_start_offset", resourceCulture);

		internal static string PnlScan_RunScanRoutine_Scan_Resume_Offset => ResourceManager.GetString("PnlScan_RunScanRoutine_Scan_Resume_Offset", resourceCulture);

		internal static string PnlScan_RunScanRoutine_Scan_Start_Offset => ResourceManager.GetString("PnlScan_RunScanRoutine_Scan_Start_Offset", resourceCulture);

		internal static string PnlScan_RunScanRoutine_Scan_Track => ResourceManager.GetString("PnlScan_RunScanRoutine_Scan_Track", resourceCulture);

		internal static string PnlScan_RunScanRoutine_Track_doesn_t_exist => ResourceManager.GetString("PnlScan_RunScanRoutine_Track_doesn_t_exist", resourceCulture);

		internal static string PnlScan_ScanTooShort => ResourceManager.GetString("PnlScan_ScanTooShort", resourceCulture);

		internal static string PnlScan_ShortScan_ScanAgain => ResourceManager.GetString("PnlScan_ShortScan_ScanAgain", resourceCulture);

		internal static string PnlScan_UnexpectedEventRescan => ResourceManager.GetString("PnlScan_UnexpectedEventRescan", resourceCulture);

		internal static string PnlScan_UpdateFinalPosition_Scanning_Complete => ResourceManager.GetString("PnlScan_UpdateFinalPosition_Scanning_Complete", resourceCulture);

		internal static string PnlScan_UpdateProgress_Scanning_in_Progress => ResourceManager.GetString("PnlScan_UpdateProgress_Scanning_in_Progress", resourceCulture);

		internal static string PnlScan_btnDelScanPart_Click_Are_you_sure_you_wish_to_delete_the_selected_scan___This_action_cannot_be_undone_ => ResourceManager.GetString("PnlScan_btnDelScanPart_Click_Are_you_sure_you_wish_to_delete_the_selected_scan___This_action_cannot_be_undone_", resourceCulture);

		internal static string PnlScan_btnDelScanPart_Click_Delete_Scan => ResourceManager.GetString("PnlScan_btnDelScanPart_Click_Delete_Scan", resourceCulture);

		internal static string PnlScan_btnDelTrack_Click_Are_you_sure_you_wish_to_delete_the_selected_track___This_action_cannot_be_undone_ => ResourceManager.GetString("PnlScan_btnDelTrack_Click_Are_you_sure_you_wish_to_delete_the_selected_track___This_action_cannot_be_undone_", resourceCulture);

		internal static string PnlScan_btnDelTrack_Click_Delete_Track => ResourceManager.GetString("PnlScan_btnDelTrack_Click_Delete_Track", resourceCulture);

		internal static global::System.Drawing.Bitmap ParallelScan => (global::System.Drawing.Bitmap)ResourceManager.GetObject("ParallelScan", resourceCulture);

		internal static global::System.Drawing.Bitmap RasterScan => (global::System.Drawing.Bitmap)ResourceManager.GetObject("RasterScan", resourceCulture);

		internal static global::System.Drawing.Bitmap TransAwayFromOrig => (global::System.Drawing.Bitmap)ResourceManager.GetObject("TransAwayFromOrig", resourceCulture);

		internal static global::System.Drawing.Bitmap TransAwayToOrig => (global::System.Drawing.Bitmap)ResourceManager.GetObject("TransAwayToOrig", resourceCulture);

		internal static global::System.Drawing.Bitmap TransNearFromOrig => (global::System.Drawing.Bitmap)ResourceManager.GetObject("TransNearFromOrig", resourceCulture);

		internal static global::System.Drawing.Bitmap TransNearToOrig => (global::System.Drawing.Bitmap)ResourceManager.GetObject("TransNearToOrig", resourceCulture);

		internal static global::System.Drawing.Bitmap annular_dimensionsLetters => (global::System.Drawing.Bitmap)ResourceManager.GetObject("annular_dimensionsLetters", resourceCulture);

		internal static global::System.Drawing.Bitmap arrow_down => (global::System.Drawing.Bitmap)ResourceManager.GetObject("arrow_down", resourceCulture);

		internal static global::System.Drawing.Bitmap arrow_out => (global::System.Drawing.Bitmap)ResourceManager.GetObject("arrow_out", resourceCulture);

		internal static global::System.Drawing.Bitmap arrow_up => (global::System.Drawing.Bitmap)ResourceManager.GetObject("arrow_up", resourceCulture);

		internal static global::System.Drawing.Bitmap botrightcenterdown => (global::System.Drawing.Bitmap)ResourceManager.GetObject("botrightcenterdown", resourceCulture);

		internal static global::System.Drawing.Bitmap botrightcenterup => (global::System.Drawing.Bitmap)ResourceManager.GetObject("botrightcenterup", resourceCulture);

		internal static global::System.Drawing.Bitmap bottomright_left_down => (global::System.Drawing.Bitmap)ResourceManager.GetObject("bottomright_left_down", resourceCulture);

		internal static global::System.Drawing.Bitmap bottomright_left_up => (global::System.Drawing.Bitmap)ResourceManager.GetObject("bottomright_left_up", resourceCulture);

		internal static global::System.Drawing.Bitmap bottomright_right_down => (global::System.Drawing.Bitmap)ResourceManager.GetObject("bottomright_right_down", resourceCulture);

		internal static global::System.Drawing.Bitmap bottomright_right_up => (global::System.Drawing.Bitmap)ResourceManager.GetObject("bottomright_right_up", resourceCulture);

		internal static global::System.Drawing.Bitmap calibration_bottom_20_80 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("calibration_bottom_20_80", resourceCulture);

		internal static global::System.Drawing.Bitmap calibration_top => (global::System.Drawing.Bitmap)ResourceManager.GetObject("calibration_top", resourceCulture);

		internal static global::System.Drawing.Bitmap calibration_top_20_80 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("calibration_top_20_80", resourceCulture);

		internal static global::System.Drawing.Bitmap calibration_top_bottom => (global::System.Drawing.Bitmap)ResourceManager.GetObject("calibration_top_bottom", resourceCulture);

		internal static global::System.Drawing.Bitmap gradient_select => (global::System.Drawing.Bitmap)ResourceManager.GetObject("gradient_select", resourceCulture);

		internal static global::System.Drawing.Bitmap green_light => (global::System.Drawing.Bitmap)ResourceManager.GetObject("green_light", resourceCulture);

		internal static global::System.Drawing.Bitmap horizontal => (global::System.Drawing.Bitmap)ResourceManager.GetObject("horizontal", resourceCulture);

		internal static global::System.Drawing.Bitmap leftcenterdown => (global::System.Drawing.Bitmap)ResourceManager.GetObject("leftcenterdown", resourceCulture);

		internal static global::System.Drawing.Bitmap leftcenterup => (global::System.Drawing.Bitmap)ResourceManager.GetObject("leftcenterup", resourceCulture);

		internal static global::System.Drawing.Bitmap magnifier_zoom_in => (global::System.Drawing.Bitmap)ResourceManager.GetObject("magnifier_zoom_in", resourceCulture);

		internal static global::System.Drawing.Bitmap magnifier_zoom_out => (global::System.Drawing.Bitmap)ResourceManager.GetObject("magnifier_zoom_out", resourceCulture);

		internal static global::System.Drawing.Bitmap main_back => (global::System.Drawing.Bitmap)ResourceManager.GetObject("main_back", resourceCulture);

		internal static global::System.Drawing.Bitmap red_light => (global::System.Drawing.Bitmap)ResourceManager.GetObject("red_light", resourceCulture);

		internal static global::System.Drawing.Bitmap sides_both => (global::System.Drawing.Bitmap)ResourceManager.GetObject("sides_both", resourceCulture);

		internal static global::System.Drawing.Bitmap sides_bottom => (global::System.Drawing.Bitmap)ResourceManager.GetObject("sides_bottom", resourceCulture);

		internal static global::System.Drawing.Bitmap sides_top => (global::System.Drawing.Bitmap)ResourceManager.GetObject("sides_top", resourceCulture);

		internal static global::System.Drawing.Bitmap stop => (global::System.Drawing.Bitmap)ResourceManager.GetObject("stop", resourceCulture);

		internal static global::System.Drawing.Bitmap topleft_left_down => (global::System.Drawing.Bitmap)ResourceManager.GetObject("topleft_left_down", resourceCulture);

		internal static global::System.Drawing.Bitmap topleft_left_up => (global::System.Drawing.Bitmap)ResourceManager.GetObject("topleft_left_up", resourceCulture);

		internal static global::System.Drawing.Bitmap topleft_right_down => (global::System.Drawing.Bitmap)ResourceManager.GetObject("topleft_right_down", resourceCulture);

		internal static global::System.Drawing.Bitmap topleft_right_up => (global::System.Drawing.Bitmap)ResourceManager.GetObject("topleft_right_up", resourceCulture);

		internal static global::System.Drawing.Bitmap topleftcenterdown => (global::System.Drawing.Bitmap)ResourceManager.GetObject("topleftcenterdown", resourceCulture);

		internal static global::System.Drawing.Bitmap topleftcenterup => (global::System.Drawing.Bitmap)ResourceManager.GetObject("topleftcenterup", resourceCulture);

		internal static global::System.Drawing.Bitmap topright_left_down => (global::System.Drawing.Bitmap)ResourceManager.GetObject("topright_left_down", resourceCulture);

		internal static global::System.Drawing.Bitmap topright_left_up => (global::System.Drawing.Bitmap)ResourceManager.GetObject("topright_left_up", resourceCulture);

		internal static global::System.Drawing.Bitmap topright_right_down => (global::System.Drawing.Bitmap)ResourceManager.GetObject("topright_right_down", resourceCulture);

		internal static global::System.Drawing.Bitmap topright_right_up => (global::System.Drawing.Bitmap)ResourceManager.GetObject("topright_right_up", resourceCulture);

		internal static global::System.Drawing.Bitmap toprightcenterdown => (global::System.Drawing.Bitmap)ResourceManager.GetObject("toprightcenterdown", resourceCulture);

		internal static global::System.Drawing.Bitmap toprightcenterup => (global::System.Drawing.Bitmap)ResourceManager.GetObject("toprightcenterup", resourceCulture);

		internal static global::System.Drawing.Bitmap vertical => (global::System.Drawing.Bitmap)ResourceManager.GetObject("vertical", resourceCulture);
	}
}
