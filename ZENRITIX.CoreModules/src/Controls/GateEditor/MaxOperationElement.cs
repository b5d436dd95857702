/*
 * Graph node that yields the larger of its two inputs, V1 and V2. Each generator follows the links
 * on both input connectors back to the upstream elements and asks them for their code, text or
 * name. The whole expression is therefore built by recursion from this node toward the sources. A
 * missing link marks the node invalid and throws.
 */
namespace ZENRITIX.CoreModules.Controls.GateEditor
{
    using System;
    using System.Collections.Generic;
    using ViewModels;

    using Milabex.Core;
    using Milabex.WPF.Attributes;
    using Milabex.WPF.Core;

    public class MaxOperationElement : ElementViewModel, IHasProperties
    {
        #region Constructor
        public MaxOperationElement()
        {
            Name = "Maximum";

            AddInputConnector("iV1", "V1", ConnectionDataType.Unknown, true, false);
            AddInputConnector("iV2", "V2", ConnectionDataType.Unknown, true, false);
            AddOutputConnector("oMaxV1V2", "Max(V1, V2)");
        }
        #endregion

        public override List<byte> GetGateCode(ConnectionViewModel linkConnection, float sampleRate, float materialVelocity)
        {
            ConnectionViewModel linkV1 = InputConnectors[0].Connection;
            ConnectionViewModel linkV2 = InputConnectors[1].Connection;

            // Both inputs are required. Only this byte generator also sets ElementErrorMessage;
            // the text and name generators just set IsInvalid before throwing.
            if (linkV1 == null || linkV2 == null)
            {
                IsInvalid = true;
                ElementErrorMessage = "Missing input link(s) for maximum operation";
                throw new Exception("Missing input link(s) for maximum operation");
            }

            // Cleared on every successful call, so a reconnected node loses its invalid mark the
            // next time code is generated.
            IsInvalid = false;

            var elementV1 = linkV1.From.Element;
            var elementV2 = linkV2.From.Element;

            // Calculate
            var code = new List<byte>();
            // Postfix order: V1's code, then V2's, then MAX, so both operands are on the stack
            // when MAX runs. For example, upstream code [A] and [B] gives A, B, MAX.
            code.AddRange(elementV1.GetGateCode(linkV1, sampleRate, materialVelocity));
            code.AddRange(elementV2.GetGateCode(linkV2, sampleRate, materialVelocity));
            code.Add(MAX);

            return code;
        }

        public override List<string> GetGateCodeAsText(ConnectionViewModel linkConnection)
        {
            ConnectionViewModel linkV1 = InputConnectors[0].Connection;
            ConnectionViewModel linkV2 = InputConnectors[1].Connection;

            if (linkV1 == null || linkV2 == null)
            {
                IsInvalid = true;
                throw new Exception("Missing input link(s) for maximum operation");
            }

            IsInvalid = false;

            var elementV1 = linkV1.From.Element;
            var elementV2 = linkV2.From.Element;

            // Calculate
            var code = new List<string>();
            code.AddRange(elementV1.GetGateCodeAsText(linkV1));
            code.AddRange(elementV2.GetGateCodeAsText(linkV2));
            // The text listing keeps the same operand order as the bytes, one mnemonic per entry.
            code.Add("MAX");

            return code;

        }

        public override string GetGateCodeAsName(ConnectionViewModel linkConnection)
        {
            ConnectionViewModel linkV1 = InputConnectors[0].Connection;
            ConnectionViewModel linkV2 = InputConnectors[1].Connection;

            if (linkV1 == null || linkV2 == null)
            {
                IsInvalid = true;
                throw new Exception("Missing input link(s) for add operation");
            }

            IsInvalid = false;

            var elementV1 = linkV1.From.Element;
            var elementV2 = linkV2.From.Element;

            // Nests the upstream names, for example Max(Gate1, Gate2).
            return String.Format("Max({0}, {1})", elementV1.GetGateCodeAsName(linkV1), elementV2.GetGateCodeAsName(linkV2));
        }

        public object GetProperties()
        {
            // The element itself serves as its property object.
            return this;
        }

        public override void Serialize(System.Text.StringBuilder sw)
        {
            // Writes only position and header color under a Maximum tag; links to other elements
            // are not written by this method.
            sw.Append(String.Format("<Maximum x='{0}' y='{1}' color='{2}' />", X, Y, HeaderColor.ToHtmlColor()));
        }
    }
}
