/*
 * Terminal graph node bound to one GateMeasurementInfo. It mirrors the measurement's name and
 * color, and its single Value input is the root from which the expression graph is generated.
 * GetGateCode never throws for a missing or failing input; instead it falls back to a program that
 * pushes 0.0 and returns. The text and name generators throw in that case. Serialize writes the
 * node together with the measurement's settings.
 */
namespace ZENRITIX.CoreModules.Controls.GateEditor
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Text;
    using ViewModels;

    using Milabex.Core;
    using Milabex.IO;
    using Milabex.IO.AScan;
    using Milabex.WPF.Attributes;
    using Milabex.WPF.Core;

    /// <summary>
    /// Represents a measurement output element
    /// </summary>
    public class OutputElement : ElementViewModel, IHasProperties
    {
        #region Properties

        /// <summary>
        /// Holds the current measurement info
        /// </summary>
        public GateMeasurementInfo Measurement { get; private set; }

        #endregion

        #region Creation

        /// <summary>
        /// Class constructor
        /// </summary>
        public OutputElement(GateMeasurementInfo measurement)
        {
            Measurement = measurement;
            // Lets later Name and Color edits on the measurement reach this node; the initial
            // values are copied just below.
            Measurement.PropertyChanged += Measurement_PropertyChanged;

            Name = Measurement.Name;
            HeaderColor = Measurement.Color;

            // The only input connector; all three generators read it as InputConnectors[0].
            AddInputConnector("iValue", "Value", ConnectionDataType.Unknown, true, false);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Only Name and Color are mirrored; other property changes on the measurement are ignored.
        /// </summary>
        private void Measurement_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Name":
                    Name = Measurement.Name;
                    break;

                case "Color":
                    HeaderColor = Measurement.Color;
                    break;
            }
        }

        #endregion

        #region ElementViewModel Members

        /// <summary>
        /// MeasurementName property
        /// </summary>
        private string measurementName;
        public string MeasurementName
        {
            get { return measurementName; }
            set
            {
                // Name follows MeasurementName only when Set reports a change, so assigning the
                // same value again leaves the current Name untouched.
                if (Set(() => MeasurementName, ref measurementName, value))
                {
                    Name = MeasurementName;
                }
            }
        }

        /// <summary>
        /// Evaluate element code
        /// </summary>
        public override List<byte> GetGateCode(ConnectionViewModel linkConnection, float sampleRate, float materialVelocity)
        {
            // Make sure input value is connected        
            if (InputConnectors[0].Connection == null)
            {
                // Unlike the operation elements, a missing link here only marks the node invalid;
                // code is still produced below.
                IsInvalid = true;
            }
            else
            {
                IsInvalid = false;
            }

            var code = new List<byte>();
            if (InputConnectors[0].Connection != null)
            {
                // Any exception from the upstream graph, such as a missing link on an operation
                // node, discards the partial code and falls back to the constant program.
                try
                {
                    var connectedElement = InputConnectors[0].Connection.From.Element;
                    code.AddRange(connectedElement.GetGateCode(InputConnectors[0].Connection, sampleRate, materialVelocity));
                }
                catch (Exception)
                {
                    code.Clear();
                    code.Add(PSHF);
                    // The four bytes of 0.0f are all zero, so the fallback program is PSHF, 0, 0,
                    // 0, 0, RET: six bytes.
                    byte[] val = BitConverter.GetBytes((float)0);
                    code.AddRange(val);
                }

            }
            else
            {
                code.Add(PSHF);
                byte[] val = BitConverter.GetBytes((float)0);
                code.AddRange(val);
            }
            // RET ends every program this element returns, whether or not the input is connected.
            code.Add(RET);
            return code;
        }

        public override List<string> GetGateCodeAsText(ConnectionViewModel linkConnection)
        {

            // Make sure input value is connected        
            if (InputConnectors[0].Connection == null)
            {
                IsInvalid = true;
                ElementErrorMessage = "Missing input link for measurment";
                // The text listing has no fallback; a missing link throws.
                throw new Exception("Missing input link for measurment");
            }
            else
            {
                IsInvalid = false;
            }

            var connectedElement = InputConnectors[0].Connection.From.Element;

            var code = new List<string>();
            code.AddRange(connectedElement.GetGateCodeAsText(InputConnectors[0].Connection));
            code.Add("RET");

            return code;
        }

        public override string GetGateCodeAsName(ConnectionViewModel linkConnection)
        {
            // Make sure input value is connected        
            if (InputConnectors[0].Connection == null)
            {
                IsInvalid = true;
                ElementErrorMessage = "Missing input link for measurment";
                throw new Exception("Missing input link for measurment");
            }

            IsInvalid = false;

            // Adds nothing of its own to the name; the upstream expression's name is used
            // directly.
            return InputConnectors[0].Connection.From.Element.GetGateCodeAsName(InputConnectors[0].Connection);
        }


        public object GetProperties()
        {
            // Callers receive the measurement rather than this element, so edits made through it
            // reach the node via the PropertyChanged handler.
            return this.Measurement;
        }

        public override void Serialize(StringBuilder sw)
        {
            // The Output tag records BackgroundColor, while the measurement's own color goes on
            // the nested Measurement tag.
            sw.Append(String.Format("<Output x='{0}' y='{1}' color='{2}'>", X, Y, BackgroundColor.ToHtmlColor()));

            // Only the name passes through SecurityElement.Escape before being placed inside a
            // quoted attribute.
            sw.Append(String.Format("<Measurement name='{0}' color='{1}' value='{2}' materialvelocity='{3}' samplerate='{4}' />",
                System.Security.SecurityElement.Escape(Measurement.Name),
                Measurement.Color.ToHtmlColor(),
                Measurement.Value,
                Measurement.MaterialVelocity,
                Measurement.SampleRate));
            
            sw.Append("</Output>");
        }
        #endregion
    }
}
