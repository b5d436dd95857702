/*
 * Keeps the gate-measurement graph as two bound collections, elements and connections, and keeps
 * them consistent as the graph changes. Every add or remove reruns SetDataTypes so that non-gate
 * elements infer their connector data types again. A connection drag goes through three calls in
 * order. Start adds a connection with no target. Dragging moves its free end, snapping to any
 * input connector within 10 units. Completed either discards the connection or attaches it, checks
 * for cycles and restores the replaced connection if anything throws. Selection changes raise
 * ElementSelected, and a successful connection raises GraphChanged.
 */
using ZENRITIX.CoreModules.Events;
using Milabex.WPF.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Milabex.WPF.DragDrop;
using Milabex.WPF.Core;
using Milabex.WPF.Controls.GraphEditor;
using Milabex.WPF.Services;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.Events;

namespace ZENRITIX.CoreModules.Controls.GateEditor
{
    /// <summary>
    /// ViewModel used to manage gate measurements graph UI.
    /// </summary>
    public class GateEditorViewModel : ViewModelBase
    {
        /// <summary>
        /// Output connector positions on a gate element, one per gate-type family, chosen by
        /// GetGateOutputIndex.
        /// </summary>
        private const int FLANK_OUTPUT_INDEX = 0;
        private const int PEAK_OUTPUT_INDEX = 1;
        private const int AMPLITUDE_OUTPUT_INDEX = 2;
        private const int FIXED_OUTPUT_INDEX = 3;

        private const int SUB_INPUT_V1 = 0;
        private const int SUB_INPUT_V2 = 1;

        private readonly BindableCollection<ElementViewModel> _elements;
        private readonly BindableCollection<ConnectionViewModel> _connections;

        public event EventHandler<ElementSelectedEventArgs> ElementSelected;
        public event EventHandler<GraphChangedEventArgs> GraphChanged;

        public IObservableCollection<ElementViewModel> Elements => _elements;

        public IObservableCollection<ConnectionViewModel> Connections => _connections;

        /// <summary>
        /// Filters Elements by IsSelected on each enumeration, so it reflects the current flags.
        /// </summary>
        public IEnumerable<ElementViewModel> SelectedElements => _elements.Where(x => x.IsSelected);

        public ICommand GraphMouseWheelCommand { get; set; }

        /// <summary>
        /// Marks the wheel event handled so it goes no further; the parameter must be a
        /// MouseWheelEventArgs or the cast throws.
        /// </summary>
        private void DoGraphMouseWheel(object param)
        {
            ((MouseWheelEventArgs)param).Handled = true;
        }

        private double graphScaleX = 1;

        public double GraphScaleX
        {
            get => graphScaleX;
            set { Set(() => GraphScaleX, ref graphScaleX, value); }
        }

        private double graphScaleY = 1;

        public double GraphScaleY
        {
            get => graphScaleY;
            set { Set(() => GraphScaleY, ref graphScaleY, value); }
        }

        public void ClearSelectedElements()
        {
            foreach (var element in Elements)
            {
                element.IsSelected = false;
            }
        }

        public void ClearDiagram()
        {
            Elements.Clear();
            Connections.Clear();
        }

        public void SetSelectedElement(ElementViewModel elementViewModel)
        {
            elementViewModel.IsSelected = true;
        }

        public GateEditorViewModel()
        {
            _elements = new BindableCollection<ElementViewModel>();
            _connections = new BindableCollection<ConnectionViewModel>();
        }

        /// <summary>
        /// Elements are added before connections so that every connection endpoint is already in
        /// Elements. Connectors are turned into their positions in the element's connector lists
        /// because AddConnection takes indexes.
        /// </summary>
        public void LoadDiagram(GateMeasurementDiagram diagram)
        {
            Connections.Clear();
            Elements.Clear();

            foreach (var element in diagram.Elements)
            {
                AddElement(element);
            }

            foreach (var connection in diagram.Connections)
            {
                int sourceIndex = connection.From.Element.OutputConnectors.IndexOf(connection.From);
                int destIndex = connection.To.Element.InputConnectors.IndexOf(connection.To);
                AddConnection(connection.From.Element, sourceIndex, connection.To.Element, destIndex);
            }
        }

        private bool IsAmplitudeGate(Milabex.IO.AScan.AScanGateInfo gate)
        {
            return gate.Type == Milabex.IO.AScan.AScanGateType.IPSAmplitude ||
               gate.Type == Milabex.IO.AScan.AScanGateType.IPSAmplitudeInverted;

        }

        /// <summary>
        /// Maps a gate type to its output position, for example IPSPeakNegative to 1. A type
        /// outside the listed families throws.
        /// </summary>
        private int GetGateOutputIndex(Milabex.IO.AScan.AScanGateInfo gate)
        {
            switch (gate.Type)
            {
                case Milabex.IO.AScan.AScanGateType.IPSAmplitude:
                case Milabex.IO.AScan.AScanGateType.IPSAmplitudeInverted:
                    return AMPLITUDE_OUTPUT_INDEX;
                case Milabex.IO.AScan.AScanGateType.IPSFixed:
                    return FIXED_OUTPUT_INDEX;
                case Milabex.IO.AScan.AScanGateType.IPSFlankNegative:
                case Milabex.IO.AScan.AScanGateType.IPSFlankPositive:
                case Milabex.IO.AScan.AScanGateType.IPSFlankBoth:
                    return FLANK_OUTPUT_INDEX;
                case Milabex.IO.AScan.AScanGateType.IPSPeakMinimum:
                case Milabex.IO.AScan.AScanGateType.IPSPeakNegative:
                case Milabex.IO.AScan.AScanGateType.IPSPeakPositive:
                    return PEAK_OUTPUT_INDEX;
                default:
                    throw new Exception("Invalid gate type");

            }
        }

        /// <summary>
        /// An input connector holds one connection, while an output connector keeps a list and can
        /// feed several inputs. The Contains checks stop duplicate entries under
        /// ConnectionViewModel's equality.
        /// </summary>
        public void AddConnection(ElementViewModel sourceElement, int sourceOutputIndex, ElementViewModel destElement, int destInputIndex)
        {
            var sourceConnector = sourceElement.OutputConnectors[sourceOutputIndex];
            var destConnector = destElement.InputConnectors[destInputIndex];

            var connection = new ConnectionViewModel(sourceConnector, destConnector);
            // Replaces whatever this input referenced. Callers that rewire an input remove the old
            // connection first, as OnConnectionDragCompleted does.
            destConnector.Connection = connection;

            if (!sourceConnector.Connections.Contains(connection))
            {
                sourceConnector.Connections.Add(connection);
            }

            if (!Connections.Contains(connection))
            {
                Connections.Add(connection);
            }

            SetDataTypes();
        }

        /// <summary>
        /// Subscribes to ValueChanged before adding; RemoveElement unsubscribes the same handler.
        /// </summary>
        public void AddElement(ElementViewModel element)
        {
            element.ValueChanged += Element_ValueChanged;
            Elements.Add(element);
            SetDataTypes();
        }

        public void RemoveElement(ElementViewModel element)
        {
            element.ValueChanged -= Element_ValueChanged;
            Elements.Remove(element);
            RemoveElementConnections(element);
            SetDataTypes();
        }

        /// <summary>
        /// Works in two passes. First the element's attached connections go through
        /// RemoveConnection, which also resets data types and gate tracking. Then Connections is
        /// swept for any connection whose endpoints still name the element.
        /// </summary>
        public void RemoveElementConnections(ElementViewModel element)
        {
            foreach (var attachedConnection in element.AttachedConnections)
            {
                RemoveConnection(attachedConnection);
            }

            var connectionsToRemove = new List<ConnectionViewModel>();
            foreach (var connectionToCheck in Connections)
            {
                if (connectionToCheck.From.Element == element || connectionToCheck.To.Element == element)
                {
                    connectionsToRemove.Add(connectionToCheck);
                }
            }

            // The matches are collected first and removed afterwards, so Connections is not
            // changed while it is being enumerated.
            Connections.RemoveRange(connectionsToRemove);
        }

        private void Element_ValueChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Only output connectors can begin a connection; for any other connector this returns
        /// null. The new connection has no target yet and is added to Connections at once, so it is
        /// drawn while it follows the mouse.
        /// </summary>
        public ConnectionViewModel OnConnectionDragStarted(ConnectorViewModel sourceConnector, Point currentDragPoint)
        {
            dragStartPosition = currentDragPoint;

            if (!(sourceConnector is OutputConnectorViewModel))
            {
                return null;
            }

            var connection = new ConnectionViewModel((OutputConnectorViewModel)sourceConnector)
            {
                ToPosition = currentDragPoint
            };

            Connections.Add(connection);

            return connection;
        }

        public void OnConnectionDragging(Point currentDragPoint, ConnectionViewModel connection)
        {
            var nearbyDestinationConnector = FindNearbyInputConnector(currentDragPoint);
            // Snaps the free end onto a connector within 10 units; otherwise it follows the mouse.
            connection.ToPosition = nearbyDestinationConnector != null ? nearbyDestinationConnector.Position : currentDragPoint;
        }

        /// <summary>
        /// Copes with half-built connections, for example one still being dragged whose To is null.
        /// </summary>
        public void RemoveConnection(ConnectionViewModel connection)
        {
            if (connection.To != null)
            {
                // An unlocked input goes back to Unknown so SetDataTypes can infer its type again.
                if (!connection.To.LockType)
                {
                    connection.To.DataType = ConnectionDataType.Unknown;
                }

                // Unplugging the Track input of a gate clears that gate's tracking. This undoes
                // what SetGateTracking set when the link was made.
                if (connection.To.Name == "Track")
                {
                    var trackingGate = (connection.To.Element as GateElement).GateInfo;
                    trackingGate.TrackGate = null;
                    trackingGate.TrackOffset = 0;
                    trackingGate.TrackValue = 0;                    
                }

                connection.To.Connection = null;
            }

            if (connection.From != null)
            {
                connection.From.Connections.Remove(connection);
            }

            Connections.Remove(connection);
            SetDataTypes();
        }

        /// <summary>
        /// Set when an input connector is clicked, and cleared by the view on every mouse press.
        /// </summary>
        private InputConnectorViewModel selectedConnector;

        public InputConnectorViewModel SelectedConnector
        {
            get => selectedConnector;
            set { Set(() => SelectedConnector, ref selectedConnector, value); }
        }

        public void OnConnectorClicked(ConnectorClickedEventArgs args)
        {
            if (args.Connector != null)
            {
                if (((FrameworkElement)args.Connector).DataContext is InputConnectorViewModel connector)
                {
                    SelectedConnector = connector;
                }
            }
        }

        /// <summary>
        /// Checks run in order: the connection is discarded if there is no input connector nearby,
        /// if it points back into its own element, or if a locked input has a different data type.
        /// Only after these checks is the input's current connection unplugged.
        /// </summary>
        public void OnConnectionDragCompleted(Point currentDragPoint, ConnectionViewModel newConnection, ConnectorViewModel sourceConnector)
        {
            var nearbyDestinationConnector = FindNearbyInputConnector(currentDragPoint);

            if (nearbyDestinationConnector == null || sourceConnector.Element == nearbyDestinationConnector.Element)
            {
                // Not dragged over a valid target
                RemoveConnection(newConnection);
                return;
            }

            // For example, a locked input whose type differs from the source's type rejects the
            // drop, while an unlocked input accepts any type.
            if(nearbyDestinationConnector.LockType && sourceConnector.DataType != nearbyDestinationConnector.DataType)
            {
                RemoveConnection(newConnection);
                return;
            }

            // this also works as a check to see if we drop a track connection onto something that already has a value assigned
            // in the track, such as a fixed value. If the track is dropped onto a non-gate, such as a subtract element, it
            // will be removed, but It isn't an issue as it will never have any value to track anyway.
            if (nearbyDestinationConnector.Element != null && nearbyDestinationConnector.Element is GateElement && nearbyDestinationConnector.Name == "Track" && !(newConnection.From.Element is GateElement))
            {
                RemoveConnection(newConnection);
                return;
            }

            // Unplug connected element before connecting new connection
            var existingConnection = nearbyDestinationConnector.Connection;
            if (existingConnection != null)
            {
                if (!nearbyDestinationConnector.LockType)
                {
                    // reset the data type of the destination connector if we haven't locked it to a specific type
                    nearbyDestinationConnector.DataType = ConnectionDataType.Unknown;
                }

                RemoveConnection(existingConnection);
            }

            // Any exception in this block undoes the change: the cycle check, but also failures in
            // SetDataTypes or SetGateTracking.
            try
            {
                // Connect new connection with new destination connector
                newConnection.To = nearbyDestinationConnector;

                // The cycle check runs after To is set, so the walk includes the new link.
                if (CheckForCyclicConnections(newConnection.From.Element))
                {
                    throw new Exception("Cannot create connection since it would create a calculation loop.");
                }

                SetDataTypes();

                if (newConnection.To.Name == "Track")
                {
                    var trackedGate = (newConnection.From.Element as GateElement).GateInfo;
                    var trackingGate = (newConnection.To.Element as GateElement).GateInfo;
                    SetGateTracking(trackedGate, trackingGate);
                }

                NotifyGraphChanged();
            }
            catch (Exception ex)
            {
                // Rolls back by removing the new connection and rebuilding the unplugged one with
                // AddConnection, then restoring tracking if it was a Track link.
                RemoveConnection(newConnection);

                if (existingConnection != null)
                {
                    // Put back the connection that was unplugged before the new one was tried
                    var previousSource = existingConnection.From;
                    AddConnection(previousSource.Element, previousSource.Element.OutputConnectors.IndexOf(previousSource),
                        nearbyDestinationConnector.Element, nearbyDestinationConnector.Element.InputConnectors.IndexOf(nearbyDestinationConnector));

                    if (nearbyDestinationConnector.Name == "Track")
                    {
                        SetGateTracking((previousSource.Element as GateElement).GateInfo, (nearbyDestinationConnector.Element as GateElement).GateInfo);
                    }
                }

                // The user sees the exception message as a warning, for example the
                // calculation-loop text above.
                ServiceManager.GetService<IWindowManagerService>().ShowWarning(ex.Message);
            }
        }

        private void ClearElementVisitedFlags()
        {
            foreach (var element in Elements)
            {
                element.WasVisited = false;
            }
        }

        /// <summary>
        /// Graph.Single needs exactly one OutputElement; with none or several it throws, and inside
        /// OnConnectionDragCompleted that rolls the change back. Visited flags are cleared before
        /// each walk because the utility marks them. The result is true if either the walk from the
        /// output element or the walk from the new source finds a loop.
        /// </summary>
        private bool CheckForCyclicConnections(ElementViewModel sourceElement)
        {
            var outputElement = Elements.Single(e => e is OutputElement);
            ClearElementVisitedFlags();

            bool cyclicFound = GateMeasurementUtils.CheckElementForCyclicConnections(outputElement);

            ClearElementVisitedFlags();

            cyclicFound |= GateMeasurementUtils.CheckElementForCyclicConnections(sourceElement);

            return cyclicFound;
        }

        /// <summary>
        /// For example, a tracking gate starting at 300 with a tracked flank at 250 gets
        /// TrackOffset 50. The tracked gate must already have a GateResult.
        /// </summary>
        private void SetGateTracking(GateInfo trackedGate, GateInfo trackingGate)
        {
            trackingGate.TrackGate = trackedGate;

            // calculate the initial offset of the tracking gate from the flank of the original gate. We will calculate this each time
            // we recalculate the measurements.
            trackingGate.TrackOffset = trackingGate.Start - trackedGate.GateResult.FlankPosition;

            // currently don't give the option of setting the track value, fixed at 1
            trackingGate.TrackValue = 1;
        }

        /// <summary>
        /// Gate elements are skipped; only the other elements have their data types recomputed.
        /// </summary>
        private void SetDataTypes()
        {
            foreach (var element in Elements)
            {
                if (!(element is GateElement))
                {
                    GateMeasurementUtils.SetElementDataType(element);
                }
            }
        }

        /// <summary>
        /// Returns the first input connector, in element order, that lies within 10 units. It can
        /// belong to the source element, which the caller then rejects.
        /// </summary>
        private InputConnectorViewModel FindNearbyInputConnector(Point mousePosition)
        {
            return Elements.SelectMany(x => x.InputConnectors).FirstOrDefault(x => AreClose(x.Position, mousePosition, 10));
        }

        /// <summary>
        /// Uses straight-line distance with a strict limit: (0,0) and (6,8) are exactly 10 apart,
        /// so they are not close.
        /// </summary>
        private static bool AreClose(Point point1, Point point2, double distance)
        {
            return (point1 - point2).Length < distance;
        }

        private bool loadingFlag;
        private Point dragStartPosition;

        /// <summary>
        /// Exactly one selected element is sent with the event; none or several send null.
        /// </summary>
        public void OnSelectionChanged()
        {
            var selectedElements = SelectedElements.ToList();

            if (selectedElements.Count == 1)
            {
                // Display the settings of the selected element
                var selectedElement = selectedElements[0];
                
                if (ElementSelected != null)
                {
                    ElementSelected(this, new ElementSelectedEventArgs(selectedElement));
                }
            }
            else
            {
                // User clicked on graph, clear settings
                ElementSelected?.Invoke(this, new ElementSelectedEventArgs(null));
            }
        }

        private void ClearPropertyTarget()
        {
            // Publishes a null target through the event aggregator.
            ServiceManager.GetService<IEventAggregator>().GetEvent<PropertyTargetActivatedEvent>().Publish(new PropertyTargetActivatedEventArgs(null));
        }

        /// <summary>
        /// Not raised while loadingFlag is true.
        /// </summary>
        private void NotifyGraphChanged()
        {
            if (GraphChanged != null && loadingFlag == false)
            {
                GraphChanged(this, new GraphChangedEventArgs());
            }
        }
    }
}
