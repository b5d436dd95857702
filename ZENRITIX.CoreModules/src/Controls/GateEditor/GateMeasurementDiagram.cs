/*
 * Builds a node diagram that shows how a gate measurement is derived. The diagram is made of gate
 * elements, arithmetic operation elements, constant value elements and one output element, joined
 * by connections from output connectors to input connectors. BuildMinoza only places gates and an
 * output, with no wiring. BuildMilabex builds a chain in which each step takes the running
 * result on input 0 and a gate or constant on input 1, then passes its first output on to the next
 * step, ending at the output element. Elements and Connections are shared by every helper. gateY
 * is passed by ref so each new gate takes the next free row, and FindOrCreateGateElement lets one
 * GateInfo appear only once. The build methods only append, so calling one twice on the same
 * instance duplicates the diagram.
 */
using Milabex.IO.AScan;
using System.Collections.Generic;

namespace ZENRITIX.CoreModules.Controls.GateEditor
{
    public class GateMeasurementDiagram
    {
        /// <summary>
        /// Vertical distance between rows in the gate column; gates land at Y 20, 140, 260 and so
        /// on.
        /// </summary>
        private const int GATE_Y_OFFSET = 120;
        /// <summary>
        /// Each operation is placed at a cursor that then moves right by this step and down by
        /// OP_Y_OFFSET, so operations form a staircase: (200,100), (335,150), (470,200).
        /// </summary>
        private const int OP_X_OFFSET = 135;
        private const int OP_Y_OFFSET = 50;

        /// <summary>
        /// Both lists start empty; nothing in this class ever removes from them.
        /// </summary>
        public GateMeasurementDiagram()
        {
            this.Elements = new List<ElementViewModel>();
            this.Connections = new List<ConnectionViewModel>();
        }

        /// <summary>
        /// Every element created by the build methods, in creation order; FindOrCreateGateElement
        /// searches it to reuse gate elements.
        /// </summary>
        public List<ElementViewModel> Elements { get; private set; }

        public List<ConnectionViewModel> Connections { get; private set; }

        /// <summary>
        /// Stacks each gate at X 20 and Y 20 + 120 × position, then places the output at (300,20).
        /// No connections are made, so the output is not wired to any gate. An empty gates list
        /// yields only the output.
        /// </summary>
        public void BuildMinoza(GateMeasurementInfo measurement, List<GateInfo> gates)
        {
            double gateY = 20;
            foreach (var g in gates)
            {
                GateElement gate = new GateElement(g);
                gate.X = 20;
                gate.Y = gateY;
                gateY += GATE_Y_OFFSET;

                Elements.Add(gate);
            }

            OutputElement output = new OutputElement(measurement);
            output.X = 300;
            output.Y = 20;

            Elements.Add(output);
        }

        /// <summary>
        /// Indices select entries in gates. indexOfGateToMeasureFrom of -1 means there is no second
        /// gate, and ascanGateToMeasureFrom is only read when a second gate remains. For the
        /// subtract, add, min and max fields, a value of 0 skips the step, so those steps can never
        /// refer to the gate at list index 0.
        /// </summary>
        public void BuildMilabex(GateMeasurementInfo measurement, int indexOfGateToCalculate, int indexOfGateToMeasureFrom,
            AScanGateInfo ascanGateToCalculate, AScanGateInfo ascanGateToMeasureFrom, List<GateInfo> gates)
        {
            GateInfo gateToCalculate = gates[indexOfGateToCalculate];
            GateInfo gateToMeasureFrom = null;
            // Any value other than -1 must be a valid index, or the list indexer throws.
            if (indexOfGateToMeasureFrom != -1)
                gateToMeasureFrom = gates[indexOfGateToMeasureFrom];

            double gateY = 20;
            GateElement gateElement1 = new GateElement(gateToCalculate);
            gateElement1.X = 20;
            gateElement1.Y = gateY;
            gateY += GATE_Y_OFFSET;

            Elements.Add(gateElement1);

            // A LogicOr gate drops the measure-from gate entirely, so the chain starts directly
            // from the calculate gate's LogicOr connector.
            if (ascanGateToCalculate.Type == AScanGateType.LogicOr)
                gateToMeasureFrom = null;

            GateElement gateElement2 = null;
            if (gateToMeasureFrom != null)
            {
                gateElement2 = new GateElement(gateToMeasureFrom);
                gateElement2.X = 20;
                gateElement2.Y = gateY;
                gateY += GATE_Y_OFFSET;

                // When both indices resolve to the same GateInfo, the second element is not added,
                // so each gate is shown once.
                if (gateToMeasureFrom != gateToCalculate)
                    Elements.Add(gateElement2);
            }

            // The connector is picked by the AScan gate type, so each gate exposes the output that
            // matches how it is evaluated.
            OutputConnectorViewModel v1Out = gateElement1.GetOutputConnector(ascanGateToCalculate.Type);
            OutputConnectorViewModel v2Out = null;
            if (gateToMeasureFrom != null)
                v2Out = gateElement2.GetOutputConnector(ascanGateToMeasureFrom.Type);

            // Operation cursor; the output element ends up wherever the cursor stands after the
            // last step, which is (200,100) when no step was added.
            double opX = 200;
            double opY = 100;

            OutputConnectorViewModel outputConnector = null;
            // The first subtraction (calculate gate on input 0, measure-from gate on input 1) is
            // built only when a second gate exists and the AScan gate's own
            // IndexOfGateToMeasureFrom is not its own index. Example: calculate 2, measure-from 1
            // places Sub(gate 2, gate 1) at (200,100) and moves the cursor to (335,150).
            if (gateToMeasureFrom != null && indexOfGateToMeasureFrom != -1 && ascanGateToCalculate.IndexOfGateToMeasureFrom != indexOfGateToCalculate)
            {
                SubOperationElement op = CreateSubOperation(v1Out, v2Out);
                op.X = opX;
                op.Y = opY;
                opX += OP_X_OFFSET;
                opY += OP_Y_OFFSET;

                // From here on, outputConnector is the running result that each later step
                // consumes.
                outputConnector = op.OutputConnectors[0];
            }
            else
            {
                outputConnector = v1Out;
            }

            // Each optional step follows the same pattern: find or add the gate, combine the
            // running result with that gate's first output, advance the cursor, then link the
            // gate's tracking chain. The index is cast to int for the list indexer.
            if (ascanGateToCalculate.IndexOfGateToSubtract != 0)
            {
                GateInfo gateToSubtract = gates[(int)ascanGateToCalculate.IndexOfGateToSubtract];
                // Uses the first output connector of the referenced gate, not the type-specific
                // one chosen for the calculate gate.
                OutputConnectorViewModel gateOutput = FindOrCreateGateElement(gateToSubtract, ref gateY).OutputConnectors[0];

                SubOperationElement op = CreateSubOperation(outputConnector, gateOutput);
                op.X = opX;
                op.Y = opY;
                opX += OP_X_OFFSET;
                opY += OP_Y_OFFSET;

                outputConnector = op.OutputConnectors[0];
                // Adds the subtracted gate's tracked gates in the rows after those already used.
                EnsureTracking(gateToSubtract, gates, ref gateY);
            }

            if (ascanGateToCalculate.IndexOfGateToAdd != 0)
            {
                GateInfo gateToAdd = gates[(int)ascanGateToCalculate.IndexOfGateToAdd];
                OutputConnectorViewModel gateOutput = FindOrCreateGateElement(gateToAdd, ref gateY).OutputConnectors[0];

                AddOperationElement op = CreateAddOperation(outputConnector, gateOutput);
                op.X = opX;
                op.Y = opY;
                opX += OP_X_OFFSET;
                opY += OP_Y_OFFSET;

                outputConnector = op.OutputConnectors[0];
                EnsureTracking(gateToAdd, gates, ref gateY);
            }

            // Only a positive offset adds a step; zero or negative offsets leave the chain
            // unchanged.
            if (ascanGateToCalculate.MathOperationOffset > 0)
            {
                ValueElement element = new ValueElement((float)ascanGateToCalculate.MathOperationOffset);
                // Places the constant one operation step back and one gate row down from the
                // cursor, which is beside the operation that consumes it. For example, with the
                // cursor at (335,150) the value goes to (200, 150 − 50 + 120 = 220).
                element.X = opX - 135;
                element.Y = opY - 50 + GATE_Y_OFFSET;

                Elements.Add(element);

                OutputConnectorViewModel valueOutput = element.OutputConnectors[0];
                AddOperationElement op = CreateAddOperation(outputConnector, valueOutput);
                op.X = opX;
                op.Y = opY;
                opX += OP_X_OFFSET;
                opY += OP_Y_OFFSET;

                outputConnector = op.OutputConnectors[0];
            }

            // The minimum step takes the running result on input 0 and the comparison gate on
            // input 1.
            if (ascanGateToCalculate.IndexOfGateToCompareMin != 0)
            {
                GateInfo gateToCompareMin = gates[(int)ascanGateToCalculate.IndexOfGateToCompareMin];
                OutputConnectorViewModel gateOutput = FindOrCreateGateElement(gateToCompareMin, ref gateY).OutputConnectors[0];

                MinOperationElement op = CreateMinOperation(outputConnector, gateOutput);
                op.X = opX;
                op.Y = opY;
                opX += OP_X_OFFSET;
                opY += OP_Y_OFFSET;

                outputConnector = op.OutputConnectors[0];
                EnsureTracking(gateToCompareMin, gates, ref gateY);
            }

            // The maximum step uses the same wiring as the minimum step.
            if (ascanGateToCalculate.IndexOfGateToCompareMax != 0)
            {
                GateInfo gateToCompareMax = gates[(int)ascanGateToCalculate.IndexOfGateToCompareMax];
                OutputConnectorViewModel gateOutput = FindOrCreateGateElement(gateToCompareMax, ref gateY).OutputConnectors[0];

                MaxOperationElement op = CreateMaxOperation(outputConnector, gateOutput);
                op.X = opX;
                op.Y = opY;
                opX += OP_X_OFFSET;
                opY += OP_Y_OFFSET;

                outputConnector = op.OutputConnectors[0];
                EnsureTracking(gateToCompareMax, gates, ref gateY);
            }

            // CreateOutput adds the element and its single incoming connection; only its position
            // is set here.
            OutputElement outElement = CreateOutput(measurement, outputConnector);
            outElement.X = opX;
            outElement.Y = opY;

            // The calculate gate's tracking chain is resolved last, so its tracked gates fill the
            // rows after every other gate.
            EnsureTracking(gateToCalculate, gates, ref gateY);
        }

        /// <summary>
        /// A gate that tracks another gate (TrackGateIndex not -1 and not its own position) gets
        /// its tracking input wired from the tracked gate's RefBlock output. The method then
        /// recurses to the tracked gate, so a chain A→B→C adds both links. TrackGateIndex must be a
        /// valid index into allGates.
        /// </summary>
        private void EnsureTracking(GateInfo gate, List<GateInfo> allGates, ref double gateY)
        {
            if (gate.TrackGateIndex != -1 && gate.TrackGateIndex != allGates.IndexOf(gate))
            {
                GateElement gateElement1 = FindOrCreateGateElement(gate, ref gateY);

                GateInfo trackGate = allGates[gate.TrackGateIndex];
                GateElement trackGateElement = FindOrCreateGateElement(trackGate, ref gateY);

                InputConnectorViewModel inputConn = gateElement1.GetTrackingConnector();
                OutputConnectorViewModel outputConn = trackGateElement.GetOutputConnector(AScanGateType.RefBlock);

                AddConnection(outputConn, inputConn);

                EnsureTracking(trackGate, allGates, ref gateY);
            }
        }

        /// <summary>
        /// Used by EnsureTracking; the operation builders create their connections inline in the
        /// same way.
        /// </summary>
        private void AddConnection(OutputConnectorViewModel outputConnector, InputConnectorViewModel inputConnector)
        {
            ConnectionViewModel connection = new ConnectionViewModel(outputConnector, inputConnector);
            Connections.Add(connection);
        }

        /// <summary>
        /// Returns the first gate element in Elements whose GateInfo matches. Otherwise it creates
        /// one at X 20 in the next free row. Example: with rows up to 260 already filled and gateY
        /// at 380, the new gate goes to 380 and gateY becomes 500.
        /// </summary>
        private GateElement FindOrCreateGateElement(GateInfo gateInfo, ref double gateY)
        {
            foreach (var element in Elements)
            {
                GateElement gateElement = element as GateElement;
                if (gateElement != null && gateElement.GateInfo == gateInfo)
                    return gateElement;
            }

            GateElement gate = new GateElement(gateInfo);
            gate.X = 20;
            gate.Y = gateY;
            gateY += GATE_Y_OFFSET;

            Elements.Add(gate);
            return gate;
        }

        /// <summary>
        /// Wires v1Out to input 0 and v2Out to input 1, so the argument order decides which value
        /// is subtracted from which. The element must expose at least two inputs.
        /// </summary>
        private SubOperationElement CreateSubOperation(OutputConnectorViewModel v1Out, OutputConnectorViewModel v2Out)
        {
            SubOperationElement element = new SubOperationElement();

            InputConnectorViewModel v1InConn = element.InputConnectors[0];
            InputConnectorViewModel v2InConn = element.InputConnectors[1];

            ConnectionViewModel v1Conn = new ConnectionViewModel(v1Out, v1InConn);
            ConnectionViewModel v2Conn = new ConnectionViewModel(v2Out, v2InConn);

            Elements.Add(element);
            Connections.Add(v1Conn);
            Connections.Add(v2Conn);

            return element;
        }

        /// <summary>
        /// Creates an add element with the same two-input wiring as CreateSubOperation.
        /// </summary>
        private AddOperationElement CreateAddOperation(OutputConnectorViewModel v1Out, OutputConnectorViewModel v2Out)
        {
            AddOperationElement element = new AddOperationElement();

            InputConnectorViewModel v1InConn = element.InputConnectors[0];
            InputConnectorViewModel v2InConn = element.InputConnectors[1];

            ConnectionViewModel v1Conn = new ConnectionViewModel(v1Out, v1InConn);
            ConnectionViewModel v2Conn = new ConnectionViewModel(v2Out, v2InConn);

            Elements.Add(element);
            Connections.Add(v1Conn);
            Connections.Add(v2Conn);

            return element;
        }

        /// <summary>
        /// Creates a minimum element with the same two-input wiring.
        /// </summary>
        private MinOperationElement CreateMinOperation(OutputConnectorViewModel v1Out, OutputConnectorViewModel v2Out)
        {
            MinOperationElement element = new MinOperationElement();

            InputConnectorViewModel v1InConn = element.InputConnectors[0];
            InputConnectorViewModel v2InConn = element.InputConnectors[1];

            ConnectionViewModel v1Conn = new ConnectionViewModel(v1Out, v1InConn);
            ConnectionViewModel v2Conn = new ConnectionViewModel(v2Out, v2InConn);

            Elements.Add(element);
            Connections.Add(v1Conn);
            Connections.Add(v2Conn);

            return element;
        }

        /// <summary>
        /// Creates a maximum element with the same two-input wiring.
        /// </summary>
        private MaxOperationElement CreateMaxOperation(OutputConnectorViewModel v1Out, OutputConnectorViewModel v2Out)
        {
            MaxOperationElement element = new MaxOperationElement();

            InputConnectorViewModel v1InConn = element.InputConnectors[0];
            InputConnectorViewModel v2InConn = element.InputConnectors[1];

            ConnectionViewModel v1Conn = new ConnectionViewModel(v1Out, v1InConn);
            ConnectionViewModel v2Conn = new ConnectionViewModel(v2Out, v2InConn);

            Elements.Add(element);
            Connections.Add(v1Conn);
            Connections.Add(v2Conn);

            return element;
        }

        /// <summary>
        /// The output takes a single input, fed from the final running result.
        /// </summary>
        private OutputElement CreateOutput(GateMeasurementInfo measurement, OutputConnectorViewModel v1Out)
        {
            OutputElement element = new OutputElement(measurement);

            InputConnectorViewModel v1InConn = element.InputConnectors[0];

            ConnectionViewModel v1Conn = new ConnectionViewModel(v1Out, v1InConn);

            Elements.Add(element);
            Connections.Add(v1Conn);

            return element;
        }
    }
}
