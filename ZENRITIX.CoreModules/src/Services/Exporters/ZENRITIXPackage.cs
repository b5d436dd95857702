/*
 * Wraps a System.IO.Packaging package file. Exported objects are stored in it as XML parts and raw
 * files as binary parts, and typed relationships link them. The constants give part URI templates,
 * filled with an object ID, and the names paired with them. A writer creates parts with
 * SerializeToPartXML or an Add method and joins them with CreateLink. A reader follows those links
 * with DeserializeListFromPartXML or ExtractAScanData, or reads parts directly by URI. Flush
 * counts its calls and flushes the package only on every SCANS_PER_FLUSH-th call, and Dispose
 * flushes writable packages before closing them.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Markup;

namespace ZENRITIX.CoreModules.Services.Exporters
{
  // Constants in part URIs
  //    {0}: object ID
  public class ZENRITIXPackage : IDisposable
  {

    /// <summary>
    /// These two parts have fixed names, so a package holds at most one of each, while every other
    /// part gets its name from a template.
    /// </summary>
    public const string EXPORTINFO_URI = "/export.xml";
    public const string INSPECTION_URI = "/inspection.xml";

    public const string LAYOUT_URI_TEMPLATE = "/layout_{0}.xml";
    public const string LAYOUT_PART_NAME = "layout";
    public const string PLATE_URI_TEMPLATE = "/plate_{0}.xml";
    public const string PLATE_PART_NAME = "plate";
    public const string TRACK_URI_TEMPLATE = "/track_{0}.xml";
    public const string TRACK_PART_NAME = "track";
    public const string GROUP_URI_TEMPLATE = "/group_{0}.xml";
    public const string GROUP_PART_NAME = "group";

    public const string SCANLAYOUTINFO_URI_TEMPLATE = "/scanlayoutinfo_{0}.xml";
    public const string SCANLAYOUTINFO_PART_NAME = "scanlayoutinfo";
    public const string SCAN_URI_TEMPLATE = "/scan_{0}.xml";
    public const string SCAN_PART_NAME = "scan";
    public const string SCANLAYER_URI_TEMPLATE = "/scanlayer_{0}.xml";
    public const string SCANLAYER_PART_NAME = "scanlayer";
    /// <summary>
    /// The .dat extension marks parts filled with raw bytes by AddAScanData rather than by XML
    /// serialization.
    /// </summary>
    public const string ASCAN_URI_TEMPLATE = "/ascan_{0}.dat"; // Data part
    /// <summary>
    /// ExtractAScanData passes this name and ASCAN_DATA_PART_NAME as relationship types, so they
    /// must match the types given to CreateLink when the A-scan parts were linked.
    /// </summary>
    public const string ASCAN_PART_NAME = "ascan";
    public const string ASCAN_DATA_URI_TEMPLATE = "/ascandata_{0}.dat";
    public const string ASCAN_DATA_PART_NAME = "ascandata";
    /// <summary>
    /// This template takes two values where the others take one, e.g. formatting with 7 and 2 gives
    /// "/zenritix_7_2.dat".
    /// </summary>
    public const string CSCAN_URI_TEMPLATE = "/zenritix_{0}_{1}.dat";
    public const string CSCAN_PART_NAME = "zenritix";
    public const string CONFIG_URI_TEMPLATE = "/config_{0}.xml";
    public const string CONFIG_PART_NAME = "config";
    public const string NOTES_URI_TEMPLATE = "/note_{0}.xml";
    public const string NOTES_PART_NAME = "note";
    public const string ATTACHMENT_URI_TEMPLATE = "/attachment_{0}.xml";
    public const string ATTACHMENT_PART_NAME = "attachment";
    public const string ATTACHMENT_DATA_URI_TEMPLATE = "/attachment_{0}.dat";
    public const string ATTACHMENT_DATA_PART_NAME = "attachmentdata";

    public const string ATTRIBUTE_URI_TEMPLATE = "/attribute_{0}.xml";
    public const string ATTRIBUTE_PART_NAME = "attribute";
    public const string DOCUMENT_URI_TEMPLATE = "/document_{0}.xml";
    public const string DOCUMENT_PART_NAME = "document";
    public const string DOCUMENT_FOLDER_URI_TEMPLATE = "/documentfolder_{0}.xml";
    public const string DOCUMENT_FOLDER_PART_NAME = "documentfolder";
    public const string DOCUMENT_DATA_URI_TEMPLATE = "/documentdata_{0}.xml";
    public const string DOCUMENT_DATA_PART_NAME = "documentdata";

    public const string AREA_URI_TEMPLATE = "/area_{0}.xml";
    public const string AREA_PART_NAME = "area";
    public const string MARKER_URI_TEMPLATE = "/marker_{0}.xml";
    public const string MARKER_PART_NAME = "marker";
    public const string MEASUREMENT_URI_TEMPLATE = "/measurement_{0}.xml";
    public const string MEASUREMENT_PART_NAME = "measurement";
    /// <summary>
    /// There is no underscore before the ID here, so ID 5 gives "/bscan5.xml".
    /// </summary>
    public const string BSCAN_URI_TEMPLATE = "/bscan{0}.xml";
    public const string BSCAN_PART_NAME = "bscan";
    public const string SHAPE_URI_TEMPLATE = "/shape_{0}.xml";
    public const string SHAPE_PART_NAME = "shape";

    public const string VIEW_URI_TEMPLATE = "/view_{0}.xml";
    public const string VIEW_PART_NAME = "view";
    public const string VIEWLAYER_URI_TEMPLATE = "/viewlayer_{0}.xml";
    public const string VIEWLAYER_PART_NAME = "viewlayer";

    public const string SCANGROUP_URI_TEMPLATE = "/scangroup_{0}.xml";
    public const string SCANGROUP_PART_NAME = "scangroup";
    public const string SCANGROUPLAYER_URI_TEMPLATE = "/scangrouplayer_{0}.xml";
    public const string SCANGROUPLAYER_PART_NAME = "scangrouplayer";
    public const string GATECONFIGURATION_URI_TEMPLATE = "/gateconfiguration_{0}.xml";
    public const string GATECONFIGURATION_PART_NAME = "gateconfiguration";

    /// <summary>
    /// Kept so Dispose knows whether the package was opened with write access and needs flushing
    /// before it closes.
    /// </summary>
    FileAccess fileAccess;
    /// <summary>
    /// The open package that every method reads or writes parts through; it stays open until
    /// Dispose.
    /// </summary>
    Package package;
    /// <summary>
    /// Number of Flush calls between real flushes of the package.
    /// </summary>
    const int SCANS_PER_FLUSH = 50;

    public ZENRITIXPackage(string path, FileMode fileMode, FileAccess fileAccess)
    {
      this.fileAccess = fileAccess;

      // Package.Open with FileMode.CreateNew throws if the file already exists, so an existing
      // file is deleted first and a fresh package takes its place.
      if (fileMode == FileMode.CreateNew)
      {
        if (File.Exists(path)) // Make certain back stream doesn't contain extra (obsolete) data from prior file
          File.Delete(path);
      }

      package = Package.Open(path, fileMode, fileAccess);
      
      // Core properties are set only for new packages, so opening an existing package leaves its
      // properties as they were.
      if (fileMode == FileMode.CreateNew)
      {
        package.PackageProperties.Creator = "Brightfield ZENRITIX";
        package.PackageProperties.Description = "ZENRITIX Inspection";
      }
    }

    /// <summary>
    /// Counts Flush calls since the last real flush and is reset to zero each time the package is
    /// flushed.
    /// </summary>
    int flushCounter;
    public void Flush()
    {
      // Because of the pre-increment, calls 1 to 49 only count. The 50th call flushes the package,
      // resets the counter and forces a garbage collection, and then the cycle starts again.
      if (++flushCounter == SCANS_PER_FLUSH)
      {
        package.Flush();
        flushCounter = 0;
        GC.Collect();
      }
    }

    /// <summary>
    /// Reads the single part at a relative URI and deserializes its whole XML content as T. GetPart
    /// throws if the package has no such part.
    /// </summary>
    public T DeserializeFromPartXML<T>(string uriString)
    {
      Uri uri = new Uri(uriString, UriKind.Relative);
      PackagePart part = package.GetPart(uri);
      XmlSerializer serializer = new XmlSerializer(typeof(T));
      using (Stream s = part.GetStream())
        return (T)serializer.Deserialize(s);
    }

    /// <summary>
    /// Takes the relationships of the given type on the source part and deserializes each target
    /// part as T, in the order the collection yields them. The result is an empty list when no
    /// relationship matches.
    /// </summary>
    public List<T> DeserializeListFromPartXML<T>(string sourceUriString, string relationshipType)
    {
      Uri uri = new Uri(sourceUriString, UriKind.Relative);
      PackagePart layoutPart = package.GetPart(uri);
      PackageRelationshipCollection prc = layoutPart.GetRelationshipsByType(relationshipType);
      List<T> objects = new List<T>();

      foreach (PackageRelationship pr in prc)
        if (pr.SourceUri.ToString() == sourceUriString) // to avoid getting inverse relationships (when object is target of relationship instead of source)
        {
          PackagePart part = package.GetPart(pr.TargetUri);
          XmlSerializer serializer = new XmlSerializer(typeof(T));
          using (Stream s = part.GetStream())
            objects.Add((T)serializer.Deserialize(s));
        }
      return objects;
    }

    /// <summary>
    /// Serializes obj with a serializer for T, so obj must be an instance that serializer accepts.
    /// The bytes go into a new text/xml part at the URI, compressed with Normal. CreatePart throws
    /// if the URI is already taken, so each object needs its own ID. The part is returned so it can
    /// be passed to CreateLink.
    /// </summary>
    public PackagePart SerializeToPartXML<T>(object obj, string uriString)
    {
      Uri uri = new Uri(uriString, UriKind.Relative);
      XmlSerializer serializer = new XmlSerializer(typeof(T));

      MemoryStream ms = new MemoryStream();
      serializer.Serialize(ms, obj);
      PackagePart part = package.CreatePart(uri, "text/xml", CompressionOption.Normal);

      // Want to avoid issues with Package Stream seek uninitialized exceptions
      // So we create a stream from the byte array buffer of an existing Stream
      var src = ms.ToArray();
      using (Stream dst = new MemoryStream())
      {
        dst.Write(src, 0, src.Length);
        // After Write the position is at the end, so without this seek CopyTo would copy nothing
        // into the part.
        dst.Seek(0, SeekOrigin.Begin);
        using (Stream ps = part.GetStream())
          dst.CopyTo(ps);
      }

      return part;
    }

    /// <summary>
    /// Streams the file straight from disk into an uncompressed binary/zenritix part, with no
    /// in-memory buffer, unlike the other Add methods.
    /// </summary>
    public PackagePart AddZENRITIXData(string path, string uriString)
    {
      Uri uri = new Uri(uriString, UriKind.Relative);
      PackagePart part = package.CreatePart(uri, "binary/zenritix", CompressionOption.NotCompressed);
      using (FileStream fs = File.OpenRead(path))
      using (Stream ps = part.GetStream())
        fs.CopyTo(ps);
      return part;
    }

    /// <summary>
    /// Writes two parts from one source. The file at path goes to uriString, and the companion file
    /// at path + "_DATA" goes to dataUriString, both with Fast compression. Each file's length is
    /// added to exportInfo.DataSize, so the total grows across calls. For example, files of 1000
    /// and 4000 bytes add 5000. The main part is returned first and the data part second.
    /// </summary>
    public PackagePart[] AddAScanData(string path, string uriString, string dataUriString, ExportInfo exportInfo)
    {
      Uri uri = new Uri(uriString, UriKind.Relative);
      PackagePart part = package.CreatePart(uri, "binary/ascan", CompressionOption.Fast);
      FileInfo fi = new FileInfo(path);
      exportInfo.DataSize += fi.Length;
      // Once the package flushes there are support issues with non-seekable streams, so we read it into a seekable one.
      // Not ideal for large amounts of data.
      using (FileStream fs = File.OpenRead(path))
      using (MemoryStream ms = new MemoryStream((int)fs.Length))
      {
        // The whole file is buffered in memory first, and the buffer capacity is its length cast
        // to int, so each file must fit in an int-sized buffer.
        fs.CopyTo(ms);
        // Rewinds so CopyTo starts from the first byte of the buffer.
        ms.Seek(0, SeekOrigin.Begin);
        using (Stream ps = part.GetStream())
          ms.CopyTo(ps);
      }

      Uri dataUri = new Uri(dataUriString, UriKind.Relative);
      PackagePart dataPart = package.CreatePart(dataUri, "binary/ascan_data", CompressionOption.Fast);
      // The companion file is found by appending "_DATA" to path. If it is missing, reading its
      // length throws after the main part has already been written and counted.
      FileInfo fid = new FileInfo(path + "_DATA");
      exportInfo.DataSize += fid.Length;
      // Once the package flushes there are support issues with non-seekable streams, so we read it into a seekable one.
      // Not ideal for large amounts of data.
      using (FileStream fs = File.OpenRead(path + "_DATA"))
      using (MemoryStream ms = new MemoryStream((int)fs.Length))
      {
        fs.CopyTo(ms);
        ms.Seek(0, SeekOrigin.Begin);
        using (Stream ps = dataPart.GetStream())
          ms.CopyTo(ps);
      }

      return new PackagePart[] { part, dataPart };
    }

    /// <summary>
    /// Copies the bytes of the part at the URI into a new file at path, overwriting any existing
    /// file there.
    /// </summary>
    public void ExtractDocumentData(string uriString, string path)
    {
      Uri uri = new Uri(uriString, UriKind.Relative);
      using (Stream s = package.GetPart(uri).GetStream())
      using (FileStream fs = File.Create(path))
        s.CopyTo(fs);
    }

    /// <summary>
    /// Does the same copy as ExtractDocumentData, for an attachment part.
    /// </summary>
    public void ExtractAttachmentData(string uriString, string path)
    {
      Uri uri = new Uri(uriString, UriKind.Relative);
      using (Stream s = package.GetPart(uri).GetStream())
      using (FileStream fs = File.Create(path))
        s.CopyTo(fs);
    }

    /// <summary>
    /// Does the same copy as ExtractDocumentData, for a scan data part.
    /// </summary>
    public void ExtractScanData(string uriString, string path)
    {
      Uri uri = new Uri(uriString, UriKind.Relative);
      using (Stream s = package.GetPart(uri).GetStream())
      using (FileStream fs = File.Create(path))
        s.CopyTo(fs);
    }

    /// <summary>
    /// Follows the first ascan-typed and the first ascandata-typed relationship from the part at
    /// ascanUriString. It writes their targets to path and to path + "_DATA", the same file names
    /// AddAScanData reads. It returns false when either relationship is missing. If only the second
    /// one is missing, the first file has already been written.
    /// </summary>
    public bool ExtractAScanData(string ascanUriString, string dataUriString, string path)
    {
      Uri uri = new Uri(ascanUriString, UriKind.Relative);
      PackagePart ascanPart = package.GetPart(uri);
      PackageRelationship prcASCAN = ascanPart.GetRelationshipsByType(ASCAN_PART_NAME).FirstOrDefault();
      if (prcASCAN != null)
      {
        using (Stream s = package.GetPart(prcASCAN.TargetUri).GetStream())
        using (FileStream fs = File.Create(path))
          s.CopyTo(fs);
      }
      else
        return false;

      Uri dataUri = new Uri(dataUriString, UriKind.Relative);
      PackagePart dataPart = package.GetPart(uri);
      // The data target is found through a relationship on the A-scan part, not through the data
      // URI.
      PackageRelationship prcASCANDATA = ascanPart.GetRelationshipsByType(ASCAN_DATA_PART_NAME).FirstOrDefault();
      if (prcASCANDATA != null)
      {
        using (Stream s = package.GetPart(prcASCANDATA.TargetUri).GetStream())
        using (FileStream fs = File.Create(path + "_DATA"))
          s.CopyTo(fs);
      }
      else
        return false;

      return true;
    }


    /// <summary>
    /// Buffers the file in memory and copies it into a Normal-compressed binary/attachment part,
    /// with the same int-sized buffer limit as AddAScanData.
    /// </summary>
    public PackagePart AddAttachmentData(string path, string uriString)
    {
      Uri uri = new Uri(uriString, UriKind.Relative);
      PackagePart part = package.CreatePart(uri, "binary/attachment", CompressionOption.Normal);
      // Once the package flushes there are support issues with non-seekable streams, so we read it into a seekable one.
      // Not ideal for large amounts of data.
      using (FileStream fs = File.OpenRead(path))
      using (MemoryStream ms = new MemoryStream((int)fs.Length))
      {
        fs.CopyTo(ms);
        ms.Seek(0, SeekOrigin.Begin);
        using (Stream ps = part.GetStream())
          ms.CopyTo(ps);
      }
      return part;
    }

    /// <summary>
    /// Uses the same buffered copy as AddAttachmentData, with its own content type for document
    /// parts.
    /// </summary>
    public PackagePart AddDocumentData(string path, string uriString)
    {
      Uri uri = new Uri(uriString, UriKind.Relative);
      PackagePart part = package.CreatePart(uri, "binary/documentt", CompressionOption.Normal);
      // Once the package flushes there are support issues with non-seekable streams, so we read it into a seekable one.
      // Not ideal for large amounts of data.
      using (FileStream fs = File.OpenRead(path))
      using (MemoryStream ms = new MemoryStream((int)fs.Length))
      {
        fs.CopyTo(ms);
        ms.Seek(0, SeekOrigin.Begin);
        using (Stream ps = part.GetStream())
          ms.CopyTo(ps);
      }
      return part;
    }

    /// <summary>
    /// Adds an internal relationship from source to dest. Its type is the value that
    /// DeserializeListFromPartXML and ExtractAScanData later filter on.
    /// </summary>
    public void CreateLink(PackagePart source, PackagePart dest, string relationshipType)
    {
      source.CreateRelationship(dest.Uri, TargetMode.Internal, relationshipType);
    }

    /// <summary>
    /// Flushes only when the package was opened with Write or ReadWrite access, then closes it,
    /// after which the package can no longer be used.
    /// </summary>
    public void Dispose()
    {
      if (fileAccess == FileAccess.ReadWrite || fileAccess == FileAccess.Write)
        package.Flush();
      package.Close();
    }

  }
}
