/*
 * View model for a link drawn from an output connector to an input connector in the gate editor.
 * Setting either end unhooks the previous connector and registers with the new one. The output end
 * adds the link to its Connections list, while the input end stores the link as its single
 * Connection, and the operation elements read that Connection when generating gate code. Each
 * end's PositionChanged event is forwarded into FromPosition or ToPosition, so the drawn line
 * follows connectors as they move.
 */
using Milabex.WPF.Core;
using System;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace ZENRITIX.CoreModules.Controls.GateEditor
{
    public class ConnectionViewModel : ViewModelBase
    {
        private OutputConnectorViewModel _from;
        private InputConnectorViewModel _to;
        private Point _fromPosition;
        private Point _toPosition;

        //----------------------------------------------------------------------
        public OutputConnectorViewModel From
        {
            get { return _from; }
            // The setter is private, so only the constructors set the source end.
            private set
            {
                // Unsubscribing and removing this link from the old connector first stops that
                // connector from moving this line or listing it as one of its connections.
                if (_from != null)
                {
                    _from.PositionChanged -= OnFromPositionChanged;
                    _from.Connections.Remove(this);
                }

                _from = value;

                if (_from != null)
                {
                    _from.PositionChanged += OnFromPositionChanged;
                    _from.Connections.Add(this);
                    // The position is copied at once, so the line starts at the connector without
                    // waiting for a move event.
                    FromPosition = value.Position;
                }

                NotifyPropertyChanged(() => From);
            }
        }

        //----------------------------------------------------------------------
        public InputConnectorViewModel To
        {
            get { return _to; }
            set
            {
                if (_to != null)
                {
                    _to.PositionChanged -= OnToPositionChanged;
                    // Clearing the old input's Connection detaches it, so that input no longer
                    // reports a link.
                    _to.Connection = null;
                }

                _to = value;

                if (_to != null)
                {
                    _to.PositionChanged += OnToPositionChanged;
                    // An input holds one Connection, so assigning this link replaces whatever that
                    // input pointed to before.
                    _to.Connection = this;
                    ToPosition = _to.Position;
                }

                NotifyPropertyChanged(() => To);
            }
        }

        //----------------------------------------------------------------------
        public Point FromPosition
        {
            get { return _fromPosition; }
            set
            {
                _fromPosition = value;
                NotifyPropertyChanged(() => FromPosition);
            }
        }

        //----------------------------------------------------------------------
        public Point ToPosition
        {
            get { return _toPosition; }
            set
            {
                _toPosition = value;
                NotifyPropertyChanged(() => ToPosition);
            }
        }

        //----------------------------------------------------------------------
        public ConnectionViewModel(OutputConnectorViewModel @from, InputConnectorViewModel to)
        {
            From = from;
            To = to;

            // A non-null source is required, since the color is copied from it once; later changes
            // to the source color are not followed.
            Color = From.Color;
        }

        //----------------------------------------------------------------------
        public ConnectionViewModel(OutputConnectorViewModel @from)
        {
            From = from;
            Color = From.Color;
        }

        //----------------------------------------------------------------------
        void OnFromPositionChanged(object sender, EventArgs e)
        {
            FromPosition = From.Position;
        }

        //----------------------------------------------------------------------
        void OnToPositionChanged(object sender, EventArgs e)
        {
            ToPosition = To.Position;
        }

        private Color color = Colors.LightSkyBlue;

        public Color Color
        {
            get { return color; }
            set { Set(() => Color, ref color, value); }
        }

        public void Serialize(StringBuilder sb)
        {
            // Each end is written as its element's SerializationIndex plus the connector Id, not
            // as an object reference.
            sb.AppendFormat("<connection fromindex='{0}' toindex='{1}' outputindex='{2}' inputindex='{3}' />",
                From.Element.SerializationIndex, To.Element.SerializationIndex, From.Id, To.Id);
        }
    }
}
