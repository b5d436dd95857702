namespace ZENRITIX.CoreModules.Controls.GateEditor
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using Milabex.Collections;
    using System.Collections.Generic;

    using Milabex.Core;
    using Milabex.WPF.Core;

    public static class GateColorHelper
    {
        public static Color GetColorForDataType(ConnectionDataType dataType)
        {
            switch (dataType)
            {
                case ConnectionDataType.Unknown:
                    return Colors.Gray;

                case ConnectionDataType.Distance:
                    return Color.FromArgb(255, 96, 96, 166);

                case ConnectionDataType.Percentage:
                    return Colors.Orange;

                case ConnectionDataType.Error:
                    return Colors.Red;

                default:
                    throw new Exception("Invalid data type");
            }
        }
    }

    /// <summary>
    /// Represents an abstract gate compution element
    /// </summary>
    public abstract class ElementViewModel : ViewModelBase
    {
        #region Constants

        public const byte NOP = 0x00;	// No operation
        public const byte PSH = 0x01;	// Push gate result to value stack
        public const byte LKP = 0x02;	// Lookup value 
        public const byte SUB = 0x03;	// Subtract - POP value1, POP value2, STORE value2 - value1
        public const byte ADD = 0x04;	// Add - POP value1, POP value2, STORE value2 + value1
        public const byte MUL = 0x05;	// Multiply - POP value1, POP value2, STORE value2 * value1
        public const byte DIV = 0x06;	// Divide - POP value1, POP value2, STORE value2 / value1
        public const byte SWP = 0x07;	// Swap - POP value1, POP value2, PSH value1, PSH value2
        public const byte MIN = 0x08;	// Minimum
        public const byte MAX = 0x09;	// Maximum
        public const byte PSHF = 0x10;      // Push float to value stack
        public const byte RET = 0xff;	// Return, pop result to userdefined field in AscanInfo struct
        public const byte FIXED_IDX = 0;
        public const byte FLANK_IDX = 1;
        public const byte PEAK_IDX = 2;
        public const byte PEAK_AMPLITUDE = 3;
        public const byte MAX_AMPLITUDE = 4;
        public const byte TRIGGERED = 5;
        public const double PreviewSize = 100;

        #endregion

        private double _x;
        private double _y;
        private bool _isExpanded = true;
        private string _name;
        private bool _isSelected = false;
        private Int32 _serPosition = 0;
        private string elementErrorMessage;
        private Color headerColor = Colors.LightSkyBlue;
        private Color backgroundColor = Colors.WhiteSmoke;
        private bool isCollapsible;

        abstract public List<byte> GetGateCode(ConnectionViewModel linkConnection, float sampleRate, float materialVelocity);
        abstract public List<string> GetGateCodeAsText(ConnectionViewModel linkConnection);
        abstract public string GetGateCodeAsName(ConnectionViewModel linkConnection);

        abstract public void Serialize(System.Text.StringBuilder sw);

        [Browsable(false)]
        public Int32 SerializationIndex
        {
            get { return _serPosition; }
            set { _serPosition = value; }
        }

        #region Creation

        [Browsable(false)]
        public string ElementErrorMessage
        {
            get { return elementErrorMessage; }
            set
            {
                Set(() => ElementErrorMessage, ref elementErrorMessage, value);
            }
        }

        /// <summary>
        /// Class constructor
        /// </summary>
        protected ElementViewModel()
        {
            _inputConnectors = new BindableCollection<InputConnectorViewModel>();
            _outputConnectors = new BindableCollection<OutputConnectorViewModel>();

            _name = this.GetType().Name;
        }
        #endregion

        #region Properties

        public event EventHandler OutputChanged;
        public event EventHandler ValueChanged;

        [Browsable(false)]
        public bool IsCollapsible
        {
            get { return isCollapsible; }
            set { Set(() => IsCollapsible, ref isCollapsible, value); }
        }

        [Browsable(false)]
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { Set(() => IsExpanded, ref _isExpanded, value); }
        }

        [Browsable(false)]
        public double X
        {
            get { return _x; }
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                
                Set(() => X, ref _x, value);
            }
        }

        [Browsable(false)]
        public double Y
        {
            get { return _y; }
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                Set(() => Y, ref _y, value);
            }
        }

        [Browsable(false)]
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                this._name = value;
                this.NotifyPropertyChanged(() => Name);
            }
        }

        [Browsable(false)]
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }

            set
            {
                _isSelected = value;
                this.NotifyPropertyChanged(() => IsSelected);
            }
        }

        /// <summary>
        /// IsInvalid property is true when something is wrong with calculation
        /// </summary>
        private bool isInvalid;
        [Browsable(false)]
        public bool IsInvalid
        {
            get { return isInvalid; }
            set { Set(() => IsInvalid, ref isInvalid, value); }
        }

        [Browsable(false)]
        public Color HeaderColor
        {
            get { return headerColor; }
            set { Set(() => HeaderColor, ref headerColor, value); }
        }

        [Browsable(false)]
        public Color BackgroundColor
        {
            get { return backgroundColor; }
            set { Set(() => BackgroundColor, ref backgroundColor, value); }
        }

        /// <summary>
        /// The input connectors associated with the view model.
        /// </summary>
        private readonly BindableCollection<InputConnectorViewModel> _inputConnectors;
        [Browsable(false)]
        public IList<InputConnectorViewModel> InputConnectors
        {
            get { return _inputConnectors; }
        }

        /// <summary>
        /// The output connectors associated with the view model.
        /// </summary>
        private readonly BindableCollection<OutputConnectorViewModel> _outputConnectors;
        [Browsable(false)]
        public IList<OutputConnectorViewModel> OutputConnectors
        {
            get { return _outputConnectors; }
        }

        /// <summary>
        /// An enumerable list of connections associated with this node (from all input / output connectors).
        /// </summary>
        [Browsable(false)]
        public IEnumerable<ConnectionViewModel> AttachedConnections
        {
            get
            {
                var result = new List<ConnectionViewModel>();
                foreach (var inputConnector in InputConnectors)
                {
                    if (inputConnector.Connection != null)
                        result.Add(inputConnector.Connection);
                }
                foreach (var outputConnector in OutputConnectors)
                {
                    if (outputConnector.Connections != null)
                    {
                        foreach (var connection in outputConnector.Connections)
                            result.Add(connection);
                    }
                }
                return result;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Add an input connector to this node.  It will be added to the ObservableCollection of input
        /// connectors.
        /// </summary>
        protected void AddInputConnector(string id, string name, ConnectionDataType dataType = ConnectionDataType.Unknown, bool affectsOutput = true, bool lockType = false)
        {
            InputConnectorViewModel icvm = new InputConnectorViewModel(this, id, name, dataType, affectsOutput, lockType);
            icvm.SourceChanged += (sender, e) => OnInputConnectorConnectionChanged();
            InputConnectors.Add(icvm);
        }

        /// <summary>
        /// Add an output connector to this node.  It will be added to the ObservableCollection of output
        /// connectors.
        /// </summary>
        protected void AddOutputConnector(string id, string name, ConnectionDataType dataType = ConnectionDataType.Unknown)
        {
            OutputConnectorViewModel ocvm = new OutputConnectorViewModel(this, id, name, dataType);
            OutputConnectors.Add(ocvm);
        }

        /// <summary>
        /// Callback highjacked by child classes to adjust value types
        /// </summary>
        protected virtual void OnInputConnectorConnectionChanged()
        {
        }

        /// <summary>
        /// WasVisited property
        /// </summary>
        private bool wasVisited;
        /// <summary>
        /// Used by GateCompiler to mark visited nodes
        /// </summary>
        [Browsable(false)]
        public bool WasVisited
        {
            get { return wasVisited; }
            set { Set(() => WasVisited, ref wasVisited, value); }
        }

        /// <summary>
        /// Raises the output changed event
        /// </summary>
        protected virtual void RaiseOutputChanged()
        {
            if (OutputChanged != null)
                OutputChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises the value changed event
        /// </summary>
        protected void RaiseValueChanged()
        {
            if (ValueChanged != null)
                ValueChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns a specific output connector by its ID.
        /// </summary>
        public OutputConnectorViewModel GetOutputConnector(string id)
        {
            return OutputConnectors.Single(c => c.Id == id);
        }

        /// <summary>
        /// Returns a specific input connector by its ID.
        /// </summary>
        public InputConnectorViewModel GetInputConnector(string id)
        {
            return InputConnectors.Single(c => c.Id == id);
        }
        #endregion
    }
}
