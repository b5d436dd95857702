/*
 * Holds inspection settings and stores them as indented JSON in InspStatus.fm3det inside a given
 * folder. Load, Save and Clone use Json.NET with null values included. Exists checks for the file;
 * Load throws if it is absent. Clone makes a deep copy by writing the object to memory as JSON and
 * reading it back.
 */
using System;

using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MilaBex.FileFormats.FMTank
{
	[Serializable]
	public class InspectionStatus : ICloneable
	{
		public bool AllowSimulatedScanner;
		public string Language = "en";
		public bool AutoSaveEnabled = true;
		public string InspectionLocation;
		public string MFLiInspectionLocation;
		public string UniversalLanguage = "false";
		public bool ResetThreshold = true;

		public InspectionStatus()
		{
			
		}
		public static InspectionStatus Load(string dataLocation)
		{
			var serializer = new JsonSerializer();

			serializer.NullValueHandling = NullValueHandling.Include;
			using (StreamReader sr = new StreamReader(dataLocation + "\\" + "InspStatus" + ".fm3det"))
			using (JsonReader reader = new JsonTextReader(sr))
			{

				return serializer.Deserialize<InspectionStatus>(reader);
			}
		}
		public void Save(string dataLocation)
		{
			var serializer = new JsonSerializer();
			serializer.Formatting = Formatting.Indented;

			serializer.NullValueHandling = NullValueHandling.Include;
			// StreamWriter replaces any existing file at this path.
			using (StreamWriter sw = new StreamWriter(dataLocation + "\\" + "InspStatus" + ".fm3det"))
			using (JsonWriter writer = new JsonTextWriter(sw))
			{

				serializer.Serialize(writer, this);
			}
		}
		public bool Exists(string dataLocation)
		{
			return  File.Exists(dataLocation + "\\" + "InspStatus" + ".fm3det");
		}

		public object Clone()
		{
			var serializer = new JsonSerializer();
			serializer.NullValueHandling = NullValueHandling.Include;


			byte[] tmpBuffer;
			using (var ms = new MemoryStream())
			{

				using (var sw = new StreamWriter(ms))
				using (JsonWriter writer = new JsonTextWriter(sw))
				{
					serializer.Serialize(writer, this);
				}
				// The buffer is taken only after the writers are disposed, which flushes the JSON
				// into the stream.
				tmpBuffer = ms.GetBuffer();
			}
			using (var ms2 = new MemoryStream(tmpBuffer))
			{

				ms2.Seek(0, SeekOrigin.Begin);
				using (StreamReader sr = new StreamReader(ms2))
				using (JsonReader reader = new JsonTextReader(sr))
				{
					return  serializer.Deserialize<InspectionStatus>(reader);
				}
			}
		}

	}


}
