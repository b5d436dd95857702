/*
 * Gate-editor node whose formula form reads V1 / V2, and which emits that step of a gate program
 * as bytecode, mnemonic text or a formula string. Each form is built by asking the elements at the
 * source end of both input links for their own form, then appending V1's result, V2's result and
 * finally the divide operator, so operands always precede the operator. Both inputs must be
 * connected. If either is missing, the node is flagged invalid and an exception is thrown to the
 * caller.
 */
using Milabex.Core;
using Milabex.WPF.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace ZENRITIX.CoreModules.Controls.GateEditor
{
    public class DivOperationElement : ElementViewModel, IHasProperties
    {
        public DivOperationElement()
        {
            Name = "Divide";         

            AddInputConnector("iV1", "V1", ConnectionDataType.Unknown, true, false);
            AddInputConnector("iV2", "V2", ConnectionDataType.Unknown, true, false);

            AddOutputConnector("oV2/V1", "V1 / V2", ConnectionDataType.Unknown);
        }

        /// <summary>
        /// The order of the two AddRange calls matters here, because division operands are not
        /// interchangeable.
        /// </summary>
        public override List<byte> GetGateCode(ConnectionViewModel linkConnection, float sampleRate, float materialVelocity)
        {
            ConnectionViewModel inputConnection1 = InputConnectors[0].Connection;
            ConnectionViewModel inputConnection2 = InputConnectors[1].Connection;

            if (inputConnection1 == null || inputConnection2 == null)
            {
                IsInvalid = true;

                // The message is stored only on this bytecode path; the text and name paths set
                // IsInvalid alone.
                ElementErrorMessage = "Missing input link(s) for divide operation";
                throw new Exception("Missing input link(s) for divide operation");
            }

            // Reset on success, so a node flagged by an earlier attempt clears once both links
            // exist.
            IsInvalid = false;

            ElementViewModel element1 = inputConnection1.From.Element;
            ElementViewModel element2 = inputConnection2.From.Element;

            List<byte> data = new List<byte>();

            //-----------------------------------------------
            // Gate code
            //-----------------------------------------------
            data.AddRange(element1.GetGateCode(inputConnection1, sampleRate, materialVelocity));
            data.AddRange(element2.GetGateCode(inputConnection2, sampleRate, materialVelocity));

            // The operator byte is appended last, after both operand sequences.
            data.Add((byte)ZENRITIXGateCode.DIVIDE);

            return data;
        }

        /// <summary>
        /// Example: with V1 linked to a Value node holding 10 and V2 to one holding 4, this returns
        /// PSHF 10 PSHF 4 DIV.
        /// </summary>
        public override List<string> GetGateCodeAsText(ConnectionViewModel linkConnection)
        {
            ConnectionViewModel inputConnection1 = InputConnectors[0].Connection;
            ConnectionViewModel inputConnection2 = InputConnectors[1].Connection;

            if (inputConnection1 == null || inputConnection2 == null)
            {
                IsInvalid = true;

                throw new Exception("Missing input link(s) for divide operation");
            }

            IsInvalid = false;

            ElementViewModel element1 = inputConnection1.From.Element;
            ElementViewModel element2 = inputConnection2.From.Element;

            List<string> data = new List<string>();

            //-----------------------------------------------
            // Gate code
            //-----------------------------------------------
            data.AddRange(element1.GetGateCodeAsText(inputConnection1));
            data.AddRange(element2.GetGateCodeAsText(inputConnection2));

            data.Add("DIV");

            return data;
        }

        public override string GetGateCodeAsName(ConnectionViewModel linkConnection)
        {
            ConnectionViewModel inputConnection1 = InputConnectors[0].Connection;
            ConnectionViewModel inputConnection2 = InputConnectors[1].Connection;

            if (inputConnection1 == null || inputConnection2 == null)
            {
                IsInvalid = true;

                throw new Exception("Missing input link(s) for divide operation");
            }

            IsInvalid = false;

            ElementViewModel element1 = inputConnection1.From.Element;
            ElementViewModel element2 = inputConnection2.From.Element;

            // Operands are wrapped in parentheses so that nested nodes keep their grouping; the
            // example inputs give (10) / (4).
            return string.Format("({0}) / ({1})", element1.GetGateCodeAsName(inputConnection1), element2.GetGateCodeAsName(inputConnection2));
        }

        public object GetProperties()
        {
            return this;
        }

        public override void Serialize(StringBuilder sw)
        {
            sw.Append(string.Format("<Divide x='{0}' y='{1}' color='{2}' />", X, Y, HeaderColor.ToHtmlColor()));
        }
    }
}
