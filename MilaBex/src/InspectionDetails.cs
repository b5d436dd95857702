/*
 * Record of who ran a scan, for whom, its reference point, start and stop times, logo and scan
 * direction. It has a multi-line text form and is loaded from and saved to XML through XmlGeneric.
 */
using System;

namespace MilaBex
{
    public class InspectionDetails
    {
        public string Client;
        public int DirectionOfScan;
        public string InspectionCompany;
        public string Logo;
        public int NRef_X;
        public int NRef_Y;
        public int Ref_X;
        public int Ref_Y;
        public string ScanName;
        public string StartTime;
        public string StopTime;
        public string User;


        /// <summary>
        /// The strings other than StartTime, StopTime and Logo start empty, while those three stay
        /// null; NRef_X and NRef_Y start at 2200001.
        /// </summary>
        public InspectionDetails()
        {
            User = String.Empty;
            InspectionCompany = String.Empty;
            Client = String.Empty;
            ScanName = String.Empty;
            Ref_X = 0;
            Ref_Y = 0;
            NRef_X = 2200001;
            NRef_Y = 2200001;
            DirectionOfScan = 0;
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one leaves NRef_X and NRef_Y at 0 and stores
        /// string arguments as given, nulls included.
        /// </summary>
        public InspectionDetails(string user, string inspectioncompany, string client, string scanname, int ref_x,
            int ref_y, string starttime, string stoptime, string logo, int scanDirection)
        {
            User = user;
            InspectionCompany = inspectioncompany;
            Client = client;
            ScanName = scanname;
            Ref_X = ref_x;
            Ref_Y = ref_y;
            StartTime = starttime;
            StopTime = stoptime;
            Logo = logo;
            DirectionOfScan = scanDirection;
        }

        /// <summary>
        /// NRef_X, NRef_Y and DirectionOfScan are not written, and null strings print as empty
        /// text.
        /// </summary>
        public override string ToString()
        {
            return "User Name : " + User + "\n" +
                   "Inpection Company : " + InspectionCompany + "\n" +
                   "Client : " + Client + "\n" +
                   "Scan Name : " + ScanName + "\n" +
                   "Ref X : " + Ref_X + "\n" +
                   "Ref Y : " + Ref_Y + "\n" +
                   "StartTime : " + StartTime + "\n" +
                   "StopTime :" + StopTime + "\n" +
                   "Logo : " + Logo + "\n";
        }

        public static InspectionDetails LoadFromFile(String filename)
        {
            return XmlGeneric.LoadFromFile<InspectionDetails>(filename);
        }

        public static void SaveToFile(String filename, InspectionDetails details)
        {
            XmlGeneric.SaveToXml(filename, details);
        }
    }
}
