/*
 * Entity Framework 6 context that exposes one DbSet per persisted entity and registers a
 * configuration class for each in OnModelCreating. EF builds that model once per context type, on
 * first use. The parameterless constructor reads the connection string named ZENRITIXDataContext
 * from the application config and turns off proxy creation. The second constructor takes a
 * caller-owned DbConnection and leaves proxy creation at its default.
 */
using ZENRITIX.Data.EF.Mapping;
using System;
using System.Data.Common;
using System.Data.Entity;
using System.Xml.Serialization;
using ZENRITIX.Data.Model;
using System.Windows;
using System.Windows.Controls;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.IO.Compression;

namespace ZENRITIX.Data.EF
{
    public class ZENRITIXDataContext : DbContext
    {
        static ZENRITIXDataContext()
        {
        }

        /// <summary>
        /// The "Name=" form requires a matching entry in the config file's connection strings; if
        /// the entry is absent, EF throws instead of choosing a database by convention.
        /// </summary>
        public ZENRITIXDataContext()
            : base("Name=ZENRITIXDataContext")
        {
            // Without proxies, navigation properties are not loaded lazily, so related data must
            // be loaded explicitly or with Include, and loaded objects have exactly the declared
            // entity types.
            this.Configuration.ProxyCreationEnabled = false;
        }

        /// <summary>
        /// Because contextOwnsConnection is false, disposing the context does not dispose the
        /// connection, and the caller stays responsible for it. Proxy creation stays enabled on
        /// this path, unlike the parameterless constructor.
        /// </summary>
        public ZENRITIXDataContext(DbConnection connection)
            : base(connection, contextOwnsConnection: false)
        {
        }

        /// <summary>
        /// Each of these 37 sets has a map of matching name registered in OnModelCreating; a set
        /// with no registered map would be shaped by EF conventions alone.
        /// </summary>
        public DbSet<Appointment> Appointments { get; set; }
        public DbSet<Area> Areas { get; set; }
        public DbSet<Group> Groups { get; set; }
        public DbSet<Attachment> Attachments { get; set; }
        public DbSet<AttributeTag> AttributeTags { get; set; }
        public DbSet<Device> Devices { get; set; }
        public DbSet<DicondeAttribute> DicondeAttributes { get; set; }
        public DbSet<Gradient> Gradients { get; set; }
        public DbSet<Inspection> Inspections { get; set; }
        public DbSet<Layout> Layouts { get; set; }
        public DbSet<Location> Locations { get; set; }
        public DbSet<Marker> Markers { get; set; }
        public DbSet<Shape> Shapes { get; set; }
        public DbSet<Measurement> Measurements { get; set; }
        public DbSet<BScan> BScans { get; set; }
        public DbSet<Note> Notes { get; set; }
        public DbSet<ParameterData> ParameterDatas { get; set; }
        public DbSet<Parameter> Parameters { get; set; }
        public DbSet<ScanLayer> ScanLayers { get; set; }
        public DbSet<ScanLayoutInfo> ScanLayoutInfoes { get; set; }
        public DbSet<Scan> Scans { get; set; }
        public DbSet<User> Users { get; set; }
        public DbSet<UserSetting> UserSettings { get; set; }
        public DbSet<Version> Versions { get; set; }
        public DbSet<DocumentFolder> DocumentFolders { get; set; }
        public DbSet<ManagedDocument> ManagedDocuments { get; set; }
        public DbSet<PlateInfo> Plates { get; set; }
        public DbSet<TrackInfo> Tracks { get; set; }
        public DbSet<SegmentInfo> Segments { get; set; }
        public DbSet<PatchPlate> PatchPlates { get; set; }
        public DbSet<View> Views { get; set; }
        public DbSet<ScanGroup> ScanGroups { get; set; }
        public DbSet<ViewLayer> ViewLayers { get; set; }
        public DbSet<ScanGroupLayer> ScanGroupLayers { get; set; }
        public DbSet<GateConfiguration> GateConfigurations { get; set; }
        public DbSet<Modification> Modifications { get; set; }
        public DbSet<Prefab> Prefabs { get; set; }

        /// <summary>
        /// Runs once per context type, when the first instance is used, and the resulting model is
        /// cached. A map added or changed here therefore takes effect only in a new process.
        /// Registering two configurations for the same entity type makes EF throw while building
        /// the model.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Configurations.Add(new AppointmentMap());
            modelBuilder.Configurations.Add(new AreaMap());
            modelBuilder.Configurations.Add(new GroupMap());
            modelBuilder.Configurations.Add(new AttachmentMap());
            modelBuilder.Configurations.Add(new AttributeTagMap());
            modelBuilder.Configurations.Add(new DeviceMap());
            modelBuilder.Configurations.Add(new DicondeAttributeMap());
            modelBuilder.Configurations.Add(new GradientMap());
            modelBuilder.Configurations.Add(new InspectionMap());
            modelBuilder.Configurations.Add(new LayoutMap());
            modelBuilder.Configurations.Add(new LocationMap());
            modelBuilder.Configurations.Add(new MarkerMap());
            modelBuilder.Configurations.Add(new MeasurementMap());
            modelBuilder.Configurations.Add(new NoteMap());
            modelBuilder.Configurations.Add(new ParameterDataMap());
            modelBuilder.Configurations.Add(new ParameterMap());
            modelBuilder.Configurations.Add(new ScanLayerMap());
            modelBuilder.Configurations.Add(new ScanLayoutInfoMap());
            modelBuilder.Configurations.Add(new ScanMap());
            modelBuilder.Configurations.Add(new UserMap());
            modelBuilder.Configurations.Add(new UserSettingMap());
            modelBuilder.Configurations.Add(new VersionMap());
            modelBuilder.Configurations.Add(new DocumentFolderMap());
            modelBuilder.Configurations.Add(new ManagedDocumentMap());
            modelBuilder.Configurations.Add(new BScanMap());
            modelBuilder.Configurations.Add(new ShapeMap());
            modelBuilder.Configurations.Add(new PlateInfoMap());
            modelBuilder.Configurations.Add(new TrackInfoMap());
            modelBuilder.Configurations.Add(new SegmentInfoMap());

            modelBuilder.Configurations.Add(new PatchPlateMap());
            modelBuilder.Configurations.Add(new ViewMap());
            modelBuilder.Configurations.Add(new ScanGroupMap());
            modelBuilder.Configurations.Add(new ViewLayerMap());
            modelBuilder.Configurations.Add(new GateConfigurationMap());
            modelBuilder.Configurations.Add(new ScanGroupLayerMap());
            modelBuilder.Configurations.Add(new ModificationMap());
            modelBuilder.Configurations.Add(new PrefabMap());
        }
    }
}
