/*
 * Settings for one measurement gate on an A-scan, with defaults set in the constructor, a short
 * text summary, and XML load and save through XmlGeneric.
 */
using System.Drawing;
using Microsoft.Xna.Framework;
using Color = System.Drawing.Color;

namespace MilaBex
{
    public class Gate
    {
        //fields
        public Color Colour;
        /// <summary>
        /// Kept apart from Colour and not derived from it; ToString reports this number, not
        /// Colour.
        /// </summary>
        public int ColourARGB;

        public int CurrentIndexPositionOnAScanScreen;
        public double CurrentMeasurment;


        /// <summary>
        /// Stored in an array so it can readily be converted
        /// to x and y refernces in a for loop
        /// </summary>
        public Vector2[] GateCoordinates = new Vector2[2];

        public GateType GateType;
        public int IndexofGateToMeasureFrom;
        public string Name;
        public int PreviousGateIndex;
        public float PreviousGateValue;
        public bool Selected;
        public int SelectedGateThickness;
        public bool UseGate;
        public double Velocity;
        public int Width;
        public TrackingGate isTrackingGate;

        /// <summary>
        /// A new gate starts as an unused, red, amplitude gate called "Name of The Gate". It is 100
        /// wide, tracking Yes, measures from gate index 1 with zero velocity, and GateCoordinates
        /// holds two zero vectors.
        /// </summary>
        public Gate()
        {
            //Properties
            CurrentMeasurment = 0;
            GateType = GateType.Amplitude;
            isTrackingGate = TrackingGate.Yes;
            Name = "Name of The Gate";
            IndexofGateToMeasureFrom = 1;
            Velocity = 0;

            //Fields
            Colour = Color.Red;
            ColourARGB = 1;
            Selected = false;
            SelectedGateThickness = 1;
            UseGate = false; //when its just initialised
            PreviousGateValue = 1;
            PreviousGateIndex = 1;
            Width = 100;
        }

        public static Gate LoadFromFile(string filename)
        {
            return XmlGeneric.LoadFromFile<Gate>(filename);
        }

        public static void SaveToFile(string filename, Gate details)
        {
            XmlGeneric.SaveToXml(filename, details);
        }

        /// <summary>
        /// Newlines split the summary into three lines: Name, ColourARGB and GateType.
        /// </summary>
        public override string ToString()
        {
            return "Name : " + Name + "\nColour : " + ColourARGB + "\nGate Type : " + GateType;
        }
    }
}
