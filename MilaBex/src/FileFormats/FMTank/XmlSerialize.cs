using System.IO;
using System.Xml.Serialization;

namespace MilaBex.FileFormats.FMTank
{
    /// <summary>
    /// XML save and load with the object first; errors are left to the caller.
    /// </summary>
    public static class XmlSerialize
    {
        public static void SaveToXml<T>(T data, string file)
        {
            using (var stream = File.Create(file))
                new XmlSerializer(typeof(T)).Serialize(stream, data);
        }

        public static T LoadFromXml<T>(string file)
        {
            using (var stream = File.OpenRead(file))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }
    }
}
