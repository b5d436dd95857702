/*
 * Holds one measurement's editable settings (name, colour, value, material velocity, sample rate)
 * and returns itself as the object whose properties are shown. CreateFromXML rebuilds a saved
 * diagram in three passes that must stay in this order. First, gates are read by LoadGatesFromXML;
 * then the remaining elements; then connections, which refer to elements by position in a combined
 * list of gates followed by other elements. The settings parsed for an Output node go into a
 * separate GateMeasurementInfo inside that OutputElement, not into the returned instance. Numbers
 * are parsed with the current culture, while colours are parsed as invariant hex.
 */
using Milabex.IO.AScan;
using Milabex.WPF.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;
using ZENRITIX.CoreModules.Graphics;
using System.Globalization;

namespace ZENRITIX.CoreModules.Controls.GateEditor
{
    public class GateMeasurementInfo : ViewModelBase, IHasProperties
    {
        private string name;
        private Color color;
        private double value;
        /// <summary>
        /// Defaults, in the units given by the Description attributes below, used until set or
        /// loaded.
        /// </summary>
        private float materialVelocity = 5960;
        private float sampleRate = 50;

        public GateMeasurementInfo()
        {
        }

        #region ---===| properties |===---

        /// <summary>
        /// The gate measurement diagram
        /// </summary>
        [Browsable(false)]
        public GateMeasurementDiagram GateMeasurementDiagram { get; set; }

        /// <summary>
        /// The name of the Measurement
        /// </summary>
        public string Name
        {
            get { return name; }
            set { Set(() => Name, ref name, value); }
        }

        /// <summary>
        /// The color of the measurement, used within the drawn block ui
        /// </summary>
        public Color Color
        {
            get { return color; }
            set { Set(() => Color, ref color, value); }
        }

        /// <summary>
        /// The mesured value
        /// </summary>
        [Browsable(false)]
        public double Value
        {
            get { return value; }
            set { Set(() => Value, ref this.value, value); }
        }

        /// <summary>
        /// DisplayName and Description feed the property display that works on the object returned
        /// by GetProperties; Browsable(false) members are hidden there.
        /// </summary>
        [DisplayName("Material Velocity")]
        [Description("Material Velocity in meters per secong")]
        public float MaterialVelocity
        {
            get { return materialVelocity; }
            set { Set(() => MaterialVelocity, ref materialVelocity, value); }
        }

        [DisplayName("Sample Rate")]
        [Description("Sample Rate in MHz)")]
        public float SampleRate
        {
            get { return sampleRate; }
            set { Set(() => SampleRate, ref sampleRate, value); }
        }

        #endregion

        #region ---===| IHasProperties |===---

        /// <summary>
        /// Returns the live instance, so edits in a property view change this measurement directly.
        /// </summary>
        public object GetProperties()
        {
            return this;
        }

        #endregion

        #region ---===| factory methods |===---

        /// <summary>
        /// The document must contain exactly one Elements and exactly one Connections node, or
        /// Single throws. Gate i gets list index i, and the j-th element gets gates.Count + j.
        /// Example: with 3 gates and 2 elements, fromindex 1 and toindex 4 join gate 1 to the
        /// second element.
        /// </summary>
        public static GateMeasurementInfo CreateFromXML(string xml)
        {
            XDocument document = XDocument.Parse(xml);

            GateMeasurementDiagram diagram = new GateMeasurementDiagram();
            List<GateInfo> gates = LoadGatesFromXML(document);

            List<ElementViewModel> loadedElements = new List<ElementViewModel>();

            //load gates
            foreach (var g in gates)
            {
                GateElement gate = new GateElement(g);
                // Gate positions come from the x and y attributes of the enclosing Gate node.
                gate.X = g.X;
                gate.Y = g.Y;
                gate.HeaderColor = g.Color;

                loadedElements.Add(gate);
                diagram.Elements.Add(gate);
            }

            //load elements
            foreach (var element in document.Root.Descendants("Elements").Single().Elements())
            {
                ElementViewModel ele = CreateElementFromXML(element);
                loadedElements.Add(ele);
                diagram.Elements.Add(ele);
            }

            //load connections
            foreach (var element in document.Root.Descendants("Connections").Single().Elements())
            {
                int fromIndex = int.Parse(element.Attribute("fromindex").Value);
                int toIndex = int.Parse(element.Attribute("toindex").Value);

                // Both indices resolve against loadedElements, which is why gates must be loaded
                // before the other elements.
                ElementViewModel fromElement = loadedElements[fromIndex];
                ElementViewModel toElement = loadedElements[toIndex];

                // These attributes hold connector ids, looked up by id rather than by position.
                string outputId = element.Attribute("outputindex").Value;
                string inputId = element.Attribute("inputindex").Value;

                OutputConnectorViewModel fromConnector = fromElement.GetOutputConnector(outputId);
                InputConnectorViewModel toConnector = toElement.GetInputConnector(inputId);

                ConnectionViewModel conn = new ConnectionViewModel(fromConnector, toConnector);

                // Both ends are linked so that the data-type pass and the cycle check, which
                // follow input.Connection upstream, can walk the loaded graph.
                diagram.Connections.Add(conn);
                fromConnector.Connections.Add(conn);
                toConnector.Connection = conn;
            }

            // Only the diagram is set; the name, colour and other settings keep their defaults.
            return new GateMeasurementInfo()
            {
                GateMeasurementDiagram = diagram
            };
        }

        /// <summary>
        /// Maps a node's tag name to an element type, then reads the shared x, y and color
        /// attributes.
        /// </summary>
        static private ElementViewModel CreateElementFromXML(XElement xElement)
        {
            ElementViewModel element = null;

            switch (xElement.Name.LocalName)
            {
                case "Add":
                    element = new AddOperationElement();
                    break;

                case "Divide":
                    element = new DivOperationElement();
                    break;

                case "Maximum":
                    element = new MaxOperationElement();
                    break;

                case "Minimum":
                    element = new MinOperationElement();
                    break;

                case "Multiply":
                    element = new MulOperationElement();
                    break;

                case "Output":
                    // An Output node keeps its settings in a nested Measurement child. Its colour
                    // also becomes the header colour, which is why the generic color attribute is
                    // skipped for outputs below.
                    XElement outputElement = xElement.Element("Measurement");
                    GateMeasurementInfo info = new GateMeasurementInfo()
                    {
                        Name = outputElement.Attribute("name").Value,
                        Color = ParseHTMLColor(outputElement.Attribute("color").Value),
                        Value = double.Parse(outputElement.Attribute("value").Value),
                        MaterialVelocity = float.Parse(outputElement.Attribute("materialvelocity").Value),
                        SampleRate = float.Parse(outputElement.Attribute("samplerate").Value),
                    };

                    element = new OutputElement(info);
                    element.HeaderColor = info.Color;
                    break;

                case "Subtract":
                    element = new SubOperationElement();
                    break;

                case "Value":
                    // A constant node stores its number in its own value attribute.
                    element = new ValueElement(float.Parse(xElement.Attribute("value").Value));
                    break;

                default:
                    break;
            }

            //Position
            element.X = double.Parse(xElement.Attribute("x").Value);
            element.Y = double.Parse(xElement.Attribute("y").Value);

            //Color
            if(!(element is OutputElement))
                element.HeaderColor = ParseHTMLColor(xElement.Attribute("color").Value);

            return element;
        }

        /// <summary>
        /// Reads every Gate node in document order, and each must hold exactly one GateInfo.
        /// trackindex can only refer to a gate already added, that is, one earlier in the document.
        /// For example, the third gate with trackindex 0 tracks the first. trackoffset and
        /// trackvalue are read only when trackindex is not -1.
        /// </summary>
        static public List<GateInfo> LoadGatesFromXML(XDocument xDocument)
        {
            List<GateInfo> gates = new List<GateInfo>();

            //create gates
            foreach (var element in xDocument.Root.Descendants("Gate"))
            {
                XElement inner = element.Descendants("GateInfo").Single();

                GateInfo gate = new GateInfo()
                {
                    Name = inner.Attribute("name").Value,
                    Color = ParseHTMLColor(inner.Attribute("color").Value),
                    Start = int.Parse(inner.Attribute("start").Value),
                    End = int.Parse(inner.Attribute("end").Value),
                    Level = int.Parse(inner.Attribute("level").Value),
                    IsFloating = bool.Parse(inner.Attribute("floating").Value),
                    IsReferenceGate = bool.Parse(inner.Attribute("reference").Value),

                    X = double.Parse(element.Attribute("x").Value),
                    Y = double.Parse(element.Attribute("y").Value),

                    MinFloatPercentage = int.Parse(inner.Attribute("floatpercent").Value),
                    DPSPercentage = int.Parse(inner.Attribute("dpspercent").Value),
                    FlankAdjustment = int.Parse(inner.Attribute("flankadjust").Value),
                    FlankIndex = int.Parse(inner.Attribute("flankindex").Value),
                };

                int trackGateIndex = int.Parse(inner.Attribute("trackindex").Value);
                if (trackGateIndex != -1)
                {
                    gate.TrackGate = gates[trackGateIndex];
                    gate.TrackOffset = int.Parse(inner.Attribute("trackoffset").Value);
                    gate.TrackValue = int.Parse(inner.Attribute("trackvalue").Value);
                }

                gates.Add(gate);
            }

            return gates;
        }

        /// <summary>
        /// Expects "#RRGGBB": the first character is dropped and the rest is parsed as hex. For
        /// example, "#FF8000" gives R 255, G 128, B 0. Alpha is always 255, since any higher byte
        /// is masked away.
        /// </summary>
        private static Color ParseHTMLColor(string htmlColor)
        {
            int colorInt = int.Parse(htmlColor.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);

            return Color.FromArgb(255, (byte)((colorInt & 0xFF0000) >> 0x10), (byte)((colorInt & 0xFF00) >> 8), (byte)(colorInt & 0xFF));
        }
        #endregion
    }
}
