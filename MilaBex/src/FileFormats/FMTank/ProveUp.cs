/*
 * Records one prove-up entry together with its outline as a GraphicsPath. Binary serialization
 * goes through GetObjectData and the streaming constructor, which pack the fields in a fixed order
 * into one "data" byte array, with the shape nested as a GraphicsPathData. Location is excluded
 * from XML, so the static XML helpers copy the shape into GPDLocation before saving and rebuild
 * Location from it after loading.
 */
using System;
using System.Xml.Serialization;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using FastSerializer.Serialization;

namespace MilaBex.FileFormats.FMTank
{
    [Serializable()]
    public class ProveUp : ISerializable
    {
        public String Comment;
        public DateTime Date;
        public ProveUpType Item;
        /// <summary>
        /// Kept out of default and XML serialization; the binary form goes through GetObjectData
        /// and the XML form through GPDLocation.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        public GraphicsPath Location;

        /// <summary>
        /// Set by XmlSerializer before saving and cleared by XmlDeserializer after the path is
        /// rebuilt.
        /// </summary>
        public GraphicsPathData GPDLocation;

        public int Number;
        public String Operator;
        public float Percentage = 0;
        
        public FileFormatVersion FileFormatVersion = FileFormat.Version;

        public ProveUp()
        {

        }

        /// <summary>
        /// Reads fields in exactly the order GetObjectData writes them; any version other than V1
        /// leaves every field except the version at its default.
        /// </summary>
        public ProveUp(SerializationInfo info, StreamingContext context)
        {
                var reader = new SerializationReader((byte[])info.GetValue("data", typeof(byte[])));

                FileFormatVersion = (FileFormatVersion) reader.ReadInt32();

                switch (FileFormatVersion)
                {
                    case FileFormatVersion.V1:
                    {
                        Comment = reader.ReadString();
                        Date = reader.ReadDateTime();
                        Item = (ProveUpType)reader.ReadInt32();
                        // GraphicsPathData carries its own version prefix inside this nested
                        // object.
                        Location = GraphicsPathData.GetGraphicsPath((GraphicsPathData)reader.ReadObject());
                        Number = reader.ReadInt32();
                        Operator = reader.ReadString();
                        Percentage = (float)reader.ReadDouble();
                        break;
                    }
                }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            var writer = new SerializationWriter();
           

                writer.Write((int)this.FileFormatVersion);
                writer.Write(this.Comment);
                writer.Write(Date);
                writer.Write((int)Item);
                // Location must be set, since GraphicsPathData reads its types, points and fill
                // mode.
                writer.WriteObject(new GraphicsPathData(this.Location));
                writer.Write(Number);
                writer.Write(Operator);
                // Percentage is widened to double here and narrowed back to float on reading.
                writer.Write((double)Percentage);
                info.AddValue("data", writer.ToArray());
        }

        /// <summary>
        /// Location is nulled during the save so that only GPDLocation reaches the XML. On success
        /// Location becomes a newly built GraphicsPath, not the original instance. Returns false if
        /// any step throws.
        /// </summary>
        public static bool XmlSerializer(string location, ProveUp current)
        {
            // Kept so the catch can restore it, including when building GraphicsPathData itself
            // throws.
            GraphicsPath path = current.Location;
            try
            {
                current.GPDLocation = new GraphicsPathData(current.Location);
                current.Location = null;
                MilaBex.FileFormats.FMTank.XmlSerialize.SaveToXml(current, location);
                // Only reached on success; after a failure the catch puts the shape back.
                current.Location = GraphicsPathData.GetGraphicsPath(current.GPDLocation);
                return true;
            }catch
            {
                current.Location = path;
                return false;
            }
        }
        /// <summary>
        /// The XML must contain GPDLocation, because GetGraphicsPath reads its arrays directly.
        /// </summary>
        public static ProveUp XmlDeserializer(string location)
        {
            var pu = MilaBex.FileFormats.FMTank.XmlSerialize.LoadFromXml<ProveUp>(location);

            pu.Location = GraphicsPathData.GetGraphicsPath(pu.GPDLocation);
            pu.GPDLocation = null;
            
            return pu;
         }
    }
}
