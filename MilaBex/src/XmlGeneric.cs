using System;
using System.IO;
using System.Xml.Serialization;

namespace MilaBex
{
    /// <summary>
    /// Saves and loads objects as XML with the XmlSerializer.
    /// </summary>
    public static class XmlGeneric
    {
        /// <summary>
        /// Returns the object read from the file, or the type's default (null) when the file is
        /// missing or does not hold such an object.
        /// </summary>
        public static T LoadFromFile<T>(string file)
        {
            try
            {
                using (var stream = File.OpenRead(file))
                    return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is InvalidOperationException)
            {
                return default(T);
            }
        }

        public static void SaveToXml<T>(string file, T data)
        {
            using (var stream = File.Create(file))
                new XmlSerializer(typeof(T)).Serialize(stream, data);
        }

        public static T DeepClone<T>(T data)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.Serialize(stream, data);
                stream.Position = 0;
                return (T)serializer.Deserialize(stream);
            }
        }
    }
}
