using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using FloormapVS;
using MilaBex.FileFormats.FMTank;
using MilaBex.SignalProcessing;

namespace ZENRITIX.Floormap.Services.Importers
{
    /// <summary>
    /// Binds only the types that the imported tank files hold: their own classes, structs and enums, the
    /// System.Drawing values they keep, primitives, and arrays and lists of these. Any other type in a
    /// file is refused, so an imported file cannot make the BinaryFormatter create other objects.
    /// </summary>
    public class TankFileBinder : SerializationBinder
    {
        private static readonly HashSet<Type> allowedTypes = new HashSet<Type>
        {
            // Floormap3D plate files
            typeof(AnnularPlate), typeof(RectangularPlate), typeof(ConfigDetails), typeof(Plate.ScanMode),
            typeof(Plate.PlateOrientation), typeof(Plate.PlateReference), typeof(DCFilter.FilterType),
            typeof(PointF), typeof(SizeF),
            // their track files
            typeof(Track), typeof(TrackDataSet), typeof(FilterSandbox),
            // SIMS tank, plate, annular and setup files
            typeof(DataStruct.TankSave), typeof(DataStruct.Annular), typeof(DataStruct.Defect), typeof(DataStruct.AnnularPoly),
            typeof(DataStruct.Polygon), typeof(SurfaceSetting.SurfaceDataSetting), typeof(DataStruct.MPI), typeof(DataStruct.DefectStats),
            typeof(DataStruct.Comment), typeof(DataStruct.ShapeList), typeof(Shape), typeof(DataStruct.stats), typeof(DataStruct.Info),
            typeof(DataStruct.Plate), typeof(DataStruct.Track), typeof(DataStruct.Nots), typeof(DataStruct.Trans),
            typeof(DataStruct.TransDefect), typeof(DataStruct.TransNots), typeof(DataStruct.VacBox), typeof(DataStruct.Patch),
            typeof(FloormapVS.Patch.PatchShape), typeof(DataStruct.RectangleInformation), typeof(DataStruct.Validation),
            typeof(DataStruct.Outer_Annulars_track_data), typeof(DataStruct.Annular_tracks), typeof(Common.ImportResoluton),
            typeof(Common.MachineType), typeof(Point), typeof(RectangleF), typeof(Color), typeof(Font), typeof(FontStyle),
            typeof(GraphicsUnit), typeof(Bitmap),
        };

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName, FindAssembly, null, false);
            if (type == null || !IsAllowed(type))
                throw new SerializationException(string.Format("Type '{0}' is not expected in a tank file", typeName));
            return type;
        }

        private static Assembly FindAssembly(AssemblyName name)
        {
            // As the formatter binds by default: by the assembly's simple name, whatever its version.
            return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name.Name) ?? Assembly.Load(name);
        }

        private static bool IsAllowed(Type type)
        {
            if (type.IsArray)
                return IsAllowed(type.GetElementType());
            if (type.IsGenericType)
                return type.GetGenericTypeDefinition() == typeof(List<>) && IsAllowed(type.GetGenericArguments()[0]);
            return type.IsPrimitive || type == typeof(string) || type == typeof(DateTime) || allowedTypes.Contains(type);
        }
    }
}
