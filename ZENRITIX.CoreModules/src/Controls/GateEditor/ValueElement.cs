/*
 * Gate-editor node that holds a constant float. The value is shown as the label of its only output
 * and is emitted as a pushed float in gate code.
 */
using Milabex.Core;
using Milabex.IO.AScan;
using Milabex.WPF.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace ZENRITIX.CoreModules.Controls.GateEditor
{
    public class ValueElement : ElementViewModel, IHasProperties
    {
        private float value;

        public float Value
        {
            get { return value; }
            set
            {
                // On a real change, the output label is renamed to the new number and
                // RaiseValueChanged is called.
                if(Set(() => Value, ref this.value, value))
                {
                    OutputConnectors[0].Name = Value.ToString();
                    RaiseValueChanged();
                }
            }
        }
         
        public ValueElement(float value)
        {
            Name = "Value";
            // Writes the field directly because the setter renames OutputConnectors[0], which does
            // not exist until the next line adds it.
            this.value = value;
            AddOutputConnector("oValue", Value.ToString(), ConnectionDataType.Unknown);            
        }

        public override List<byte> GetGateCode(ConnectionViewModel linkConnection, float sampleRate, float materialVelocity)
        {
            List<byte> data = new List<byte>();
            
            // Example: 1.5f yields 5 bytes, the push opcode followed by the 4 bytes of the float
            // in machine byte order.
            byte[] bytes = BitConverter.GetBytes(this.Value);
            
            data.Add((byte)ZENRITIXGateCode.PUSH_FLOAT_PROPERTY); //header            
            data.AddRange(bytes);

            return data;
        }

        public override List<string> GetGateCodeAsText(ConnectionViewModel linkConnection)
        {
            List<string> data = new List<string>();
            
            data.AddRange(new string[] { "PSHF", Value.ToString()});

            return data;
        }

        public override string GetGateCodeAsName(ConnectionViewModel linkConnection)
        {
            // The text and name forms both use the value's ToString output.
            return Value.ToString();
        }

        public object GetProperties()
        {
            return this;
        }

        public override void Serialize(StringBuilder sw)
        {
            sw.Append(string.Format("<Value x='{0}' y='{1}' color='{2}' value='{3}' />", X, Y, HeaderColor.ToHtmlColor(), Value));
        }
    }
}
