/*
 * Shared base for the input and output connectors on a gate-editor element; it holds the owning
 * element, a name, a data type and an on-screen position. The data type sets the connector color,
 * and every position assignment raises PositionChanged so that attached connections can move their
 * line ends.
 */
using System;
using Milabex.WPF.Core;
using System.Windows;
using System.Windows.Media;

namespace ZENRITIX.CoreModules.Controls.GateEditor
{
    public abstract class ConnectorViewModel : ViewModelBase
    {
        private readonly ElementViewModel _element;
        private ConnectionDataType dataType;
        private string name;
        private Point _position;

        //----------------------------------------------------------------------
        public abstract ConnectorDirection ConnectorDirection { get; }

        public event EventHandler PositionChanged;

        public ElementViewModel Element { get { return _element; } }

        //----------------------------------------------------------------------
        public ConnectionDataType DataType
        {
            get { return dataType; }
            set
            {
                // Color is recomputed only when Set reports a change, so assigning the same type
                // keeps the current color.
                if (Set(() => DataType, ref dataType, value))
                    Color = GateColorHelper.GetColorForDataType(DataType);
            }
        }

        //----------------------------------------------------------------------
        public string Name
        {
            get { return name; }
            set { Set(() => Name, ref name, value); }
        }

        private Color color = Colors.Gray;
        public Color Color
        {
            get { return color; }
            set
            {
                Set(() => Color, ref color, value);
            }
        }

        //----------------------------------------------------------------------
        public Point Position
        {
            get { return _position; }
            // There is no equality check here, so each assignment notifies and raises
            // PositionChanged even if the point is unchanged.
            set
            {
                _position = value;
                NotifyPropertyChanged(() => Position);
                RaisePositionChanged();
            }
        }

        //----------------------------------------------------------------------
        protected ConnectorViewModel(ElementViewModel element, string name, ConnectionDataType dataType)
        {
            _element = element;
            Name = name;
            // Set through the property so that the constructor also derives Color from the type.
            DataType = dataType;
        }

        //----------------------------------------------------------------------
        private void RaisePositionChanged()
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot lead to a null invocation.
            EventHandler handler = PositionChanged;

            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
