/*
 * Derives a data type (Unknown, Distance, Percentage or Error) for each diagram element and checks
 * the diagram for loops. SetElementDataType walks upstream through each input's connection. Gate
 * outputs supply types directly; operation elements are resolved recursively, and each one's own
 * outputs and outgoing connection colours are updated on the way. The per-input types are merged
 * so that disagreeing types become Error. CheckElementForCyclicConnections also walks upstream,
 * marking WasVisited. It clears that flag only after an element's inputs show no repeat, so flags must be reset before each new check.
 */
using ZENRITIX.CoreModules.Graphics;

namespace ZENRITIX.CoreModules.Controls.GateEditor
{
    public static class GateMeasurementUtils
    {
        /// <summary>
        /// Recurses once per upstream operation level. Example: input 0 comes from a Distance gate
        /// and input 1 from an operation whose inputs are unconnected (Unknown); the result is
        /// Distance, and this element's outputs and connections take the Distance colour.
        /// </summary>
        public static ConnectionDataType SetElementDataType(ElementViewModel element)
        {
            ConnectionDataType combiDataType = ConnectionDataType.Unknown;

            //first pass: update inputs
            foreach (var input in element.InputConnectors)
            {
                if (input.Connection != null)
                {
                    ElementViewModel fromElement = input.Connection.From.Element;

                    //if the element is a gate then we update the datatype from the gate
                    if (fromElement is GateElement)
                    {
                        // Gates are not recomputed; their output connector's type is copied as is.
                        input.DataType = input.Connection.From.DataType;
                        combiDataType = CalculateCombinedDataType(combiDataType, input.DataType);
                    }
                    //since its not a gate then we just update its datatype
                    else
                    {
                        input.DataType = SetElementDataType(fromElement);
                        combiDataType = CalculateCombinedDataType(combiDataType, input.DataType);
                    }
                }
            }

            //second pass: update outputs
            //here we don't go with gates because gates don't really ouput operations
            //so we just calculate the data type with the output port of the current element
            //and recalculate it for all connected elements
            if (!(element is GateElement))
            {
                // Every output of a non-gate element gets the same merged type, and each
                // connection leaving it is recoloured to match.
                foreach (var output in element.OutputConnectors)
                {
                    output.DataType = combiDataType;

                    foreach (var conn in output.Connections)
                        conn.Color = GateColorHelper.GetColorForDataType(combiDataType);
                }
            }

            // For a gate, the result comes only from its connected inputs, such as a tracking
            // input, and is Unknown if none are connected.
            return combiDataType;
        }

        /// <summary>
        /// returns the correct datatype for the given datatypes
        /// </summary>
        /// <param name="dataType1"></param>
        /// <param name="dataType2"></param>
        /// <returns></returns>
        private static ConnectionDataType CalculateCombinedDataType(ConnectionDataType dataType1, ConnectionDataType dataType2)
        {
            // Error always wins, equal types stay, and Unknown gives way to the other type. Two
            // different known types, such as Distance and Percentage, give Error.
            if (dataType1 == ConnectionDataType.Error || dataType2 == ConnectionDataType.Error)
                return ConnectionDataType.Error;
            if (dataType1 == dataType2)
                return dataType1;
            else if (dataType1 == ConnectionDataType.Unknown)
                return dataType2;
            else if (dataType2 == ConnectionDataType.Unknown)
                return dataType1;
            else
                return ConnectionDataType.Error;
        }

        /// <summary>
        /// returns true if any input of this element has an error
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private static bool HasError(ElementViewModel element)
        {
            foreach (var input in element.InputConnectors)
            {
                if (input.DataType == ConnectionDataType.Error)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// returns the datatype for the given element
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static ConnectionDataType GetElementDataType(ElementViewModel element)
        {
            // Returns the first input type that is not Unknown rather than a merged type. For
            // example, inputs [Unknown, Percentage, Distance] give Percentage.
            foreach (var input in element.InputConnectors)
            {
                if (input.DataType != ConnectionDataType.Unknown)
                    return input.DataType;
            }

            return ConnectionDataType.Unknown;
        }

        /// <summary>
        /// Returns true as soon as the upstream walk reaches an operation element that is already
        /// marked; the walk never passes a gate or the output element.
        /// </summary>
        public static bool CheckElementForCyclicConnections(ElementViewModel element)
        {
            //because gates are not calculated we don't have to check them and the output element is the end of the tree
            if (element is GateElement || element is OutputElement)
                return false;

            //if we already visited this element there is exactly one cyclic connectin with this element in it
            if (element.WasVisited)
                return true;

            //mark element as visited
            element.WasVisited = true;

            //visit each connected element
            foreach (var input in element.InputConnectors)
            {
                // Stops at the first input whose upstream walk reports a repeat.
                if (input.Connection != null && CheckElementForCyclicConnections(input.Connection.From.Element))
                    return true;
            }

            //element is no longer on the current path, so a second route to it is not a loop
            element.WasVisited = false;

            return false;
        }
    }
}
