-- ZENRITIX data store: the whole schema at version 3.14 (DatabaseUpdater.RELEASENUMBER.SCRIPTNUMBER), with the
-- rows a new database needs. The tables and columns are those the EF maps and the update steps use; every update
-- step is recorded as applied, so DatabaseUpdater.CheckUpdateDatabase has nothing to do.
-- A scan's layers go with it (InspectionController.RemoveInspection deletes the scans only).
-- The database is SQLite (the SQL Server Compact replacement in stubs/ opens it). Make it with:
--   sqlite3 ZENRITIXData.sdf < ZENRITIXData.sql

CREATE TABLE [Appointments] (
    [Id] INTEGER PRIMARY KEY,
    [Subject] nvarchar(4000) NULL,
    [Details] nvarchar(4000) NULL,
    [StartDate] datetime NOT NULL,
    [EndDate] datetime NULL,
    [ParentId] int NOT NULL,
    [AppointmentType] int NOT NULL,
    [ObjectType] int NOT NULL
);
CREATE TABLE [Areas] (
    [Id] INTEGER PRIMARY KEY,
    [StartX] float NOT NULL,
    [StartY] float NOT NULL,
    [EndX] float NOT NULL,
    [EndY] float NOT NULL,
    [LayoutId] int NOT NULL,
    [CreatedBy] int NULL,
    [CreatedDate] datetime NULL,
    [ZIndex] int NOT NULL,
    [LabelColour] nvarchar(20) NULL,
    [CalculatedMinimum] float NULL,
    [CalculatedMaximum] float NULL,
    [CalculatedAverage] float NULL,
    [Notes] nvarchar(4000) NULL,
    [Name] nvarchar(4000) NULL,
    [ViewId] int NOT NULL,
    [MinimumThreshold] float NULL,
    [MaximumThreshold] float NULL,
    [ScanID] int NULL,
    [GroupId] int NULL
);
CREATE TABLE [Attachments] (
    [Id] INTEGER PRIMARY KEY,
    [Name] nvarchar(4000) NULL,
    [Path] nvarchar(4000) NULL,
    [Type] int NOT NULL,
    [Version] int NOT NULL,
    [Date] datetime NOT NULL,
    [ParentId] int NOT NULL,
    [Caption] nvarchar(4000) NULL,
    [ObjectType] int NULL
);
CREATE TABLE [AttributeTags] (
    [Id] INTEGER PRIMARY KEY,
    [Tag] nvarchar(4000) NULL,
    [Value] nvarchar(4000) NULL,
    [ParentId] int NOT NULL,
    [ParentType] int NOT NULL,
    [DataType] int NOT NULL,
    [DicondeId] int NULL,
    [TagGroup] int NOT NULL,
    [ReadOnly] bit NOT NULL
);
CREATE TABLE [BScans] (
    [Id] INTEGER PRIMARY KEY,
    [LayoutId] int NOT NULL,
    [GroupId] int NULL,
    [StartX] float NOT NULL,
    [StartY] float NOT NULL,
    [EndX] float NOT NULL,
    [EndY] float NOT NULL,
    [ZIndex] int NOT NULL,
    [Type] int NOT NULL,
    [Notes] nvarchar(4000) NULL,
    [ViewId] int NOT NULL,
    [Name] nvarchar(4000) NULL
);
CREATE TABLE [Devices] (
    [Id] INTEGER PRIMARY KEY,
    [Name] nvarchar(4000) NULL,
    [Type] int NOT NULL,
    [SerialNumber] nvarchar(4000) NULL
);
CREATE TABLE [DicondeAttributes] (
    [Id] INTEGER PRIMARY KEY,
    [Name] nvarchar(4000) NULL,
    [Tag] nvarchar(4000) NULL,
    [VR] nvarchar(4000) NULL,
    [VM] nvarchar(4000) NULL,
    [Type] nvarchar(4000) NULL,
    [Module] int NULL,
    [Description] nvarchar(4000) NULL,
    [Active] bit NULL
);
CREATE TABLE [DocumentFolders] (
    [Id] INTEGER PRIMARY KEY,
    [ParentId] int NOT NULL,
    [ParentType] int NOT NULL,
    [Name] nvarchar(4000) NULL
);
CREATE TABLE [Documents] (
    [Id] INTEGER PRIMARY KEY,
    [ParentId] int NOT NULL,
    [ParentType] int NOT NULL,
    [Name] nvarchar(4000) NULL,
    [FileId] nvarchar(4000) NULL,
    [Notes] nvarchar(4000) NULL
);
CREATE TABLE [GateConfigurations] (
    [Id] INTEGER PRIMARY KEY,
    [ScanId] int NOT NULL,
    [ViewId] int NOT NULL,
    [ViewLayerId] int NOT NULL,
    [GateDiagram] nvarchar(4000) NULL
);
CREATE TABLE [Gradients] (
    [Id] INTEGER PRIMARY KEY,
    [Name] nvarchar(4000) NULL,
    [Description] nvarchar(4000) NULL
);
CREATE TABLE [Group] (
    [Id] INTEGER PRIMARY KEY,
    [LayoutId] int NOT NULL,
    [Name] nvarchar(4000) NULL,
    [Description] nvarchar(4000) NULL,
    [Type] int NOT NULL,
    [ZIndex] int NOT NULL,
    [AllowUngroup] bit NOT NULL,
    [PrimaryEntityId] int NOT NULL,
    [PrimaryEntityType] int NOT NULL,
    [GroupId] int NULL
);
CREATE TABLE [Inspections] (
    [Id] INTEGER PRIMARY KEY,
    [Name] nvarchar(4000) NULL,
    [Description] nvarchar(4000) NULL,
    [StartDate] datetime NULL,
    [LocationId] int NOT NULL
);
CREATE TABLE [Layouts] (
    [Id] INTEGER PRIMARY KEY,
    [Name] nvarchar(4000) NULL,
    [Description] nvarchar(4000) NULL,
    [InspectionId] int NOT NULL
);
CREATE TABLE [Locations] (
    [Id] INTEGER PRIMARY KEY,
    [ParentId] int NULL,
    [Name] nvarchar(4000) NULL,
    [Type] int NOT NULL,
    [Latitude] float NULL,
    [Longitude] float NULL,
    [DefaultZoom] float NULL,
    [Region] nvarchar(4000) NULL
);
CREATE TABLE [Markers] (
    [Id] INTEGER PRIMARY KEY,
    [Type] int NOT NULL,
    [CreatedBy] int NULL,
    [CreatedDate] datetime NULL,
    [X] float NOT NULL,
    [Y] float NOT NULL,
    [LayoutId] int NOT NULL,
    [Text] nvarchar(4000) NULL,
    [ZIndex] int NOT NULL,
    [Index] int NULL,
    [URI] nvarchar(4000) NULL,
    [ViewId] int NOT NULL,
    [ScanId] int NULL,
    [GroupId] int NULL
);
CREATE TABLE [Measurements] (
    [Id] INTEGER PRIMARY KEY,
    [LayoutId] int NOT NULL,
    [StartX] float NOT NULL,
    [StartY] float NOT NULL,
    [EndX] float NOT NULL,
    [EndY] float NOT NULL,
    [CreatedBy] int NULL,
    [CreatedDate] datetime NULL,
    [ZIndex] int NOT NULL,
    [ClientFlag] bit NULL,
    [Notes] nvarchar(4000) NULL,
    [ViewId] int NOT NULL,
    [ScanId] int NULL,
    [GroupId] int NULL
);
CREATE TABLE [Modifications] (
    [Id] INTEGER PRIMARY KEY,
    [StartX] float NOT NULL,
    [StartY] float NOT NULL,
    [EndX] float NOT NULL,
    [EndY] float NOT NULL,
    [LayoutID] int NOT NULL,
    [CreatedBy] int NULL,
    [CreatedDate] datetime NULL,
    [ZIndex] int NOT NULL,
    [LabelColour] nvarchar(20) NULL,
    [Notes] nvarchar(4000) NULL,
    [Name] nvarchar(200) NULL,
    [ViewId] int NOT NULL,
    [Offset] float NOT NULL,
    [GroupID] int NULL,
    [Intensity] float NOT NULL,
    [MaskType] int NOT NULL,
    [CustomMaskPath] nvarchar(4000) NULL,
    [ModificationType] int NOT NULL
);
CREATE TABLE [Notes] (
    [Id] INTEGER PRIMARY KEY,
    [Date] datetime NULL,
    [UserId] int NULL,
    [Subject] nvarchar(4000) NULL,
    [Body] nvarchar(4000) NULL,
    [ParentId] int NULL,
    [Left] float NULL,
    [Top] float NULL,
    [Display] int NULL,
    [ObjectType] int NOT NULL
);
CREATE TABLE [ParameterData] (
    [Id] INTEGER PRIMARY KEY,
    [ParameterId] int NULL,
    [UserId] int NULL,
    [ParameterValue] nvarchar(4000) NULL
);
CREATE TABLE [Parameters] (
    [Id] INTEGER PRIMARY KEY,
    [Name] nvarchar(4000) NULL,
    [ModuleName] nvarchar(4000) NULL,
    [GroupName] nvarchar(4000) NULL,
    [DefaultValue] nvarchar(4000) NULL,
    [ParameterType] nvarchar(4000) NULL
);
CREATE TABLE [PatchPlates] (
    [Id] INTEGER PRIMARY KEY,
    [LayoutId] int NOT NULL,
    [PatchPlateType] int NOT NULL,
    [ZIndex] int NOT NULL,
    [GroupId] int NULL,
    [PositionX] float NOT NULL,
    [PositionY] float NOT NULL,
    [Rotation] float NOT NULL,
    [Width] float NOT NULL,
    [Height] float NOT NULL,
    [CornerRadius] float NOT NULL,
    [ArcRadius] float NOT NULL,
    [Thickness] float NOT NULL
);
CREATE TABLE [Plates] (
    [Id] INTEGER PRIMARY KEY,
    [LayoutId] int NOT NULL,
    [Name] nvarchar(4000) NULL,
    [PlateType] int NOT NULL,
    [MaterialType] int NOT NULL,
    [PlateReference] int NOT NULL,
    [PlateOrientation] int NOT NULL,
    [NominalThickness] float NOT NULL,
    [GroupId] int NULL,
    [InnerCoatingType] int NOT NULL,
    [OuterCoatingType] int NOT NULL,
    [InnerCoatingThickness] float NOT NULL,
    [OuterCoatingThickness] float NOT NULL,
    [RectangularPlateColumn] int NOT NULL,
    [RectangularPlateRow] int NOT NULL,
    [RectangularPlateSizeX] float NOT NULL,
    [RectangularPlateSizeY] float NOT NULL,
    [AnnularPlateNumber] int NOT NULL,
    [AnnularPlateAnnularLength] float NOT NULL,
    [AnnularPlateBaseLength] float NOT NULL,
    [AnnularPlateLength] float NOT NULL,
    [AnnularPlateWidth] float NOT NULL,
    [PositionX] float NOT NULL,
    [PositionY] float NOT NULL,
    [Rotation] float NOT NULL,
    [ZIndex] int NOT NULL,
    [FillColor] nvarchar(4000) NULL,
    [StrokeColor] nvarchar(4000) NULL,
    [StrokeWidth] float NOT NULL,
    [StrokeScaling] bit NOT NULL,
    [IsClosedPath] bit NOT NULL
);
CREATE TABLE [Prefabs] (
    [Id] INTEGER PRIMARY KEY,
    [ParentId] int NULL,
    [Name] nvarchar(260) NULL,
    [ListType] int NOT NULL,
    [PrefabType] int NULL
);
CREATE TABLE [ScanGroupLayers] (
    [Id] INTEGER PRIMARY KEY,
    [ScanGroupId] int NOT NULL,
    [LayerName] nvarchar(4000) NULL,
    [MeasurementType] int NOT NULL,
    [ImportedLayer] bit NOT NULL
);
CREATE TABLE [ScanGroups] (
    [Id] INTEGER PRIMARY KEY,
    [LayoutId] int NOT NULL,
    [DeviceId] int NOT NULL,
    [Name] nvarchar(200) NULL,
    [SessionIndex] int NOT NULL,
    [LayerNames] nvarchar(500) NULL
);
CREATE TABLE [ScanLayers] (
    [Id] INTEGER PRIMARY KEY,
    [LayerNumber] int NOT NULL,
    [ScanId] int NOT NULL REFERENCES [Scans] ([Id]) ON DELETE CASCADE,
    [ScanFileId] uniqueidentifier NOT NULL,
    [GateName] nvarchar(4000) NULL,
    [MaxDefect] float NOT NULL,
    [MinDefect] float NOT NULL,
    [GateType] int NOT NULL
);
CREATE TABLE [ScanLayoutInfo] (
    [Id] INTEGER PRIMARY KEY,
    [ScanId] int NOT NULL,
    [PositionX] float NOT NULL,
    [PositionY] float NOT NULL,
    [ScaleX] float NOT NULL,
    [ScaleY] float NOT NULL,
    [ZIndex] int NOT NULL,
    [LayoutId] int NOT NULL,
    [SizeX] float NOT NULL,
    [SizeY] float NOT NULL,
    [FileId] uniqueidentifier NOT NULL,
    [SourceType] nvarchar(4000) NULL,
    [RotationZ] float NOT NULL,
    [ScanLastWriteTime] datetime NOT NULL,
    [HasMarkers] bit NOT NULL,
    [Direction] int NOT NULL,
    [ForceOverlay] bit NOT NULL,
    [FlipX] bit NOT NULL,
    [FlipY] bit NOT NULL,
    [FlipRGBChannels] bit NOT NULL,
    [SegmentCount] int NOT NULL,
    [SegmentIndex] int NOT NULL,
    [RenderLayer] int NOT NULL,
    [ScanGroupId] int NOT NULL,
    [RenderStartX] int NOT NULL,
    [RenderEndX] int NOT NULL,
    [RenderStartY] int NOT NULL,
    [RenderEndY] int NOT NULL,
    [GroupId] int NULL
);
CREATE TABLE [Scans] (
    [Id] INTEGER PRIMARY KEY,
    [FileId] uniqueidentifier NOT NULL,
    [Name] nvarchar(4000) NULL,
    [InspectionId] int NOT NULL,
    [Width] float NOT NULL,
    [Height] float NOT NULL,
    [DataWidth] float NOT NULL,
    [DataHeight] float NOT NULL,
    [DeviceId] int NULL,
    [CalibrationId] nvarchar(4000) NULL,
    [SourceType] nvarchar(4000) NULL,
    [LastWriteTime] datetime NOT NULL,
    [User] nvarchar(4000) NULL,
    [InspectionCompany] nvarchar(4000) NULL,
    [Client] nvarchar(4000) NULL,
    [RefX] float NULL,
    [RefY] float NULL,
    [StartTime] datetime NULL,
    [StopTime] datetime NULL,
    [AssetType] nvarchar(4000) NULL,
    [PipeStartAngle] float NULL,
    [PipeSweepAngle] float NULL,
    [Comment] nvarchar(4000) NULL,
    [TankCourse] int NULL,
    [ScanDirection] int NOT NULL,
    [PipeDiameter] float NULL,
    [AScanId] nvarchar(4000) NULL,
    [SampleRate] int NOT NULL,
    [BufferSize] int NOT NULL,
    [LowPassFilterCutoff] float NOT NULL,
    [HighPassFilterCutoff] float NOT NULL,
    [FlipRGBChannels] bit NOT NULL,
    [SegmentCount] int NOT NULL,
    [SegmentIndex] int NOT NULL,
    [ScanGroupId] int NOT NULL
);
CREATE TABLE [Segments] (
    [Id] INTEGER PRIMARY KEY,
    [LayoutId] int NOT NULL,
    [ScanLayoutInfoId] int NOT NULL,
    [GroupId] int NOT NULL,
    [PlateId] int NOT NULL,
    [TrackId] int NOT NULL,
    [ZIndex] int NOT NULL,
    [Name] nvarchar(4000) NULL
);
CREATE TABLE [Shapes] (
    [Id] INTEGER PRIMARY KEY,
    [LayoutId] int NOT NULL,
    [ViewId] int NOT NULL,
    [PositionX] float NOT NULL,
    [PositionY] float NOT NULL,
    [Rotation] float NOT NULL,
    [ScaleX] float NOT NULL,
    [ScaleY] float NOT NULL,
    [ZIndex] int NOT NULL,
    [XAML] nvarchar(4000) NULL,
    [FillColour] nvarchar(20) NULL,
    [StrokeColour] nvarchar(20) NULL,
    [StrokeWidth] float NOT NULL,
    [StrokeScaling] bit NOT NULL,
    [IsClosedPath] bit NOT NULL,
    [PrefabId] int NULL,
    [GroupId] int NULL
);
CREATE TABLE [Tracks] (
    [Id] INTEGER PRIMARY KEY,
    [LayoutId] int NOT NULL,
    [PlateId] int NOT NULL,
    [ZIndex] int NOT NULL,
    [Name] nvarchar(4000) NULL,
    [PositionX] float NOT NULL,
    [PositionY] float NOT NULL,
    [EndX] float NOT NULL,
    [EndY] float NOT NULL,
    [Width] float NOT NULL,
    [GroupId] int NULL
);
CREATE TABLE [Users] (
    [Id] INTEGER PRIMARY KEY,
    [Username] nvarchar(30) NOT NULL,
    [PasswordHash] nvarchar(100) NOT NULL,
    [Salt] nvarchar(100) NULL
);
CREATE TABLE [UserSettings] (
    [Id] INTEGER PRIMARY KEY,
    [OwnerId] int NOT NULL,
    [OwnerType] int NOT NULL,
    [Name] nvarchar(100) NOT NULL,
    [Value] nvarchar(4000) NOT NULL,
    [UserId] int NOT NULL
);
CREATE TABLE [Version] (
    [Id] INTEGER PRIMARY KEY,
    [VersionMajor] int NOT NULL,
    [VersionMinor] int NOT NULL,
    [Applied] datetime NOT NULL
);
CREATE TABLE [ViewLayers] (
    [Id] INTEGER PRIMARY KEY,
    [ViewId] int NOT NULL,
    [ScanGroupId] int NOT NULL,
    [GateName] nvarchar(4000) NULL,
    [MeasurementType] int NOT NULL
);
CREATE TABLE [Views] (
    [Id] INTEGER PRIMARY KEY,
    [LayoutId] int NOT NULL,
    [Name] nvarchar(4000) NULL,
    [CompositionMode] int NOT NULL,
    [OverrideCalculatedUnits] bit NOT NULL,
    [MeasurementTypeUnits] int NOT NULL,
    [MinimumDataPoint] float NOT NULL,
    [MaximumDataPoint] float NOT NULL
);

-- Every update step up to 3.14, in order (GetLatestVersion takes the newest by Applied).
INSERT INTO [Version] ([VersionMajor], [VersionMinor], [Applied]) VALUES
    (1, 0, '2020-01-01 00:00:00'),
    (1, 1, '2020-01-01 00:01:00'),
    (1, 2, '2020-01-01 00:02:00'),
    (1, 3, '2020-01-01 00:03:00'),
    (1, 4, '2020-01-01 00:04:00'),
    (1, 5, '2020-01-01 00:05:00'),
    (1, 6, '2020-01-01 00:06:00'),
    (1, 7, '2020-01-01 00:07:00'),
    (1, 8, '2020-01-01 00:08:00'),
    (1, 9, '2020-01-01 00:09:00'),
    (1, 10, '2020-01-01 00:10:00'),
    (1, 11, '2020-01-01 00:11:00'),
    (1, 12, '2020-01-01 00:12:00'),
    (1, 13, '2020-01-01 00:13:00'),
    (1, 14, '2020-01-01 00:14:00'),
    (2, 0, '2020-01-01 00:15:00'),
    (2, 1, '2020-01-01 00:16:00'),
    (2, 2, '2020-01-01 00:17:00'),
    (2, 3, '2020-01-01 00:18:00'),
    (2, 4, '2020-01-01 00:19:00'),
    (2, 5, '2020-01-01 00:20:00'),
    (2, 6, '2020-01-01 00:21:00'),
    (2, 7, '2020-01-01 00:22:00'),
    (2, 8, '2020-01-01 00:23:00'),
    (2, 9, '2020-01-01 00:24:00'),
    (2, 10, '2020-01-01 00:25:00'),
    (2, 11, '2020-01-01 00:26:00'),
    (2, 12, '2020-01-01 00:27:00'),
    (2, 13, '2020-01-01 00:28:00'),
    (2, 14, '2020-01-01 00:29:00'),
    (2, 15, '2020-01-01 00:30:00'),
    (2, 16, '2020-01-01 00:31:00'),
    (2, 17, '2020-01-01 00:32:00'),
    (2, 18, '2020-01-01 00:33:00'),
    (2, 19, '2020-01-01 00:34:00'),
    (2, 20, '2020-01-01 00:35:00'),
    (2, 21, '2020-01-01 00:36:00'),
    (2, 22, '2020-01-01 00:37:00'),
    (2, 23, '2020-01-01 00:38:00'),
    (2, 24, '2020-01-01 00:39:00'),
    (2, 25, '2020-01-01 00:40:00'),
    (2, 26, '2020-01-01 00:41:00'),
    (2, 27, '2020-01-01 00:42:00'),
    (2, 28, '2020-01-01 00:43:00'),
    (3, 0, '2020-01-01 00:44:00'),
    (3, 1, '2020-01-01 00:45:00'),
    (3, 2, '2020-01-01 00:46:00'),
    (3, 3, '2020-01-01 00:47:00'),
    (3, 4, '2020-01-01 00:48:00'),
    (3, 5, '2020-01-01 00:49:00'),
    (3, 6, '2020-01-01 00:50:00'),
    (3, 7, '2020-01-01 00:51:00'),
    (3, 8, '2020-01-01 00:52:00'),
    (3, 9, '2020-01-01 00:53:00'),
    (3, 10, '2020-01-01 00:54:00'),
    (3, 11, '2020-01-01 00:55:00'),
    (3, 14, '2020-01-01 00:56:00');

-- The user ZENRITIX Reporting logs in as (AppBootstrapper.AuthenticateUser); the hash is SecurityController's
-- salted SHA-512 of its password.
INSERT INTO [Users] ([Username], [PasswordHash], [Salt]) VALUES ('betauser', 'cgyO0l8KAY/5o5iOPMxsKIn6ujiF3PRB3kaV9LTvwOVN0ADf02UjJAmg9exSL2pVKttsIm2omc8JKqxSe3W1ug==', 'AQIDBAUGBwgJCgsMDQ4PEBESExQ=');

-- The root of the asset tree (LocationController.GetRootLocation: the one location without a parent).
INSERT INTO [Locations] ([ParentId], [Name], [Type]) VALUES (NULL, 'Locations', 1);

-- The parameters the update steps 2_8 to 3_5 insert (2_28 removes param_LockBScanPalette again).
INSERT INTO [Parameters] ([Name], [ModuleName], [GroupName], [DefaultValue], [ParameterType]) VALUES
    ('param_ShowAScanScale', 'AScan Viewer', 'Tools', 'true', 'boolean'),
    ('param_ShowAScanGates', 'AScan Viewer', 'Tools', 'true', 'boolean'),
    ('param_InvertScrollWheelZoom', 'Layout', 'Layout', 'false', 'boolean'),
    ('param_RootImportFolder', 'General', 'Import', '', 'string'),
    ('param_EnableExtendedZoom', 'Layout', 'Layout', 'false', 'boolean'),
    ('param_DisableMissingAlpha', 'General', 'Layout', 'false', 'boolean'),
    ('param_OpenFirstView', 'General', 'Layout', 'false', 'boolean'),
    ('param_EnableAlternativeNudge', 'Layout', 'Layout', 'false', 'boolean'),
    ('param_EnableBScanProfileSnap', 'Layout', 'Layout', 'false', 'boolean'),
    ('param_AutoOpenSections', 'Layout', 'Layout', 'true', 'boolean'),
    ('param_AutoOpenAScans', 'Layout', 'Layout', 'true', 'boolean'),
    ('param_ShowOtherScansWhenReprocessing', 'Layout', 'Layout', 'false', 'boolean');
