namespace ZENRITIX.Data.Model
{
    public enum ObjectType
    {
        Unknown = 0,
        Company = 1,
        Plant = 2,
        Folder = 3,
        Equipment = 4,
        Component = 5,

        Inspection = 100,
        Layout = 101,
        Scan = 102,
        Attachment = 103,
        ScanLayer = 104,
        View = 105,
        ViewLayer = 106,
        ScanGroup = 107,
        ScanLayoutInfo = 108,
        Note = 109,

        Tank = 120,
        RectangularPlate = 121,
        AnnularPlate = 122,
        Track = 123,
        SketchPlate = 124,
        TrackSegment = 125,
        PatchPlate = 126,
        GenericPlate = 130,

        InspectionLayoutFolder = 200,
        InspectionScanFolder = 201,
        DocumentFolder = 202,
        DocumentsRoot = 203,

        Marker = 300,
        Area = 301,
        Measurement = 302,
        AScanMarker = 303,
        BScanPath = 304,
        CustomOrigin = 305,
        AScanLocation = 308,
        Modification = 309,
        XAMLShape = 310,
        GenericShape = 399,

        Document = 400,

        Group = 500,

        Package = 600,
        PackageFolder = 601,
        PackageScriptFile = 602,

        Category = 700,

        Machine = 999,
        Importer = 10000
    }
}
