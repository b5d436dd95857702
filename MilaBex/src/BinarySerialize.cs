using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;

namespace MilaBex
{
    /// <summary>
    /// Saves and loads [Serializable] objects with the BinaryFormatter, to a file or a stream
    /// (the stream form writes a bare BinaryFormatter stream), optionally gzip-compressed.
    /// </summary>
    public static class BinarySerialize
    {
        public static void Save<T>(string file, T data)
        {
            using (var stream = File.Create(file))
                Save(stream, data);
        }

        public static void Save<T>(Stream stream, T data)
        {
            new BinaryFormatter().Serialize(stream, data);
        }

        public static T Load<T>(string file)
        {
            using (var stream = File.OpenRead(file))
                return Load<T>(stream);
        }

        public static T Load<T>(Stream stream)
        {
            return (T)new BinaryFormatter().Deserialize(stream);
        }

        public static void SaveGZ<T>(string file, T data)
        {
            using (var stream = File.Create(file))
            using (var zip = new GZipStream(stream, CompressionMode.Compress))
                Save(zip, data);
        }

        public static T LoadGZ<T>(string file)
        {
            using (var stream = File.OpenRead(file))
            using (var zip = new GZipStream(stream, CompressionMode.Decompress))
                return Load<T>(zip);
        }

        public static T DeepClone<T>(T data)
        {
            using (var stream = new MemoryStream())
            {
                Save(stream, data);
                stream.Position = 0;
                return Load<T>(stream);
            }
        }
    }
}
