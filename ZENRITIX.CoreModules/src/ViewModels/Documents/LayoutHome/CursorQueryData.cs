/*
 * Holds the values shown for one cursor query on the layout. These are the scan, device and
 * template names, layout and area positions, and the area minimum, maximum and average. It also
 * holds custom origin offsets, a measurement with position and measurement unit strings, and
 * display flags. Every property stores into its backing field through the base class Set helper,
 * passed a property expression so the change is tied to that property's name. The class does no
 * computation or conversion: callers fill it and bindings read it.
 */
using Milabex.WPF.Core;
namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome
{
    /// <summary>
    /// Until assigned, strings are null, doubles 0 and flags false. Only the last three fields
    /// state those defaults explicitly, and the result is the same as the implicit ones.
    /// </summary>
    public class CursorQueryData : ViewModelBase
    {
        private string scanName;
        public string ScanName
        {
            get { return scanName; }
            set
            {
                // Set is given a lambda rather than a string, so renaming a property keeps the
                // name passed to the base class in step.
                Set(() => ScanName, ref scanName, value);
            }
        }

        private string deviceName;
        public string DeviceName
        {
            get { return deviceName; }
            set
            {
                Set(() => DeviceName, ref deviceName, value);
            }
        }

        private string templateType;
        public string TemplateType
        {
            get { return templateType; }
            set
            {
                Set(() => TemplateType, ref templateType, value);
            }
        }

        private double layoutXPosition;
        public double LayoutXPosition
        {
            get { return layoutXPosition; }
            set
            {
                Set(() => LayoutXPosition, ref layoutXPosition, value);
            }
        }

        private double layoutYPosition;
        public double LayoutYPosition
        {
            get { return layoutYPosition; }
            set
            {
                Set(() => LayoutYPosition, ref layoutYPosition, value);
            }
        }

        private double areaXPosition;
        public double AreaXPosition
        {
            get { return areaXPosition; }
            set
            {
                Set(() => AreaXPosition, ref areaXPosition, value);
            }
        }

        private double areaYPosition;
        public double AreaYPosition
        {
            get { return areaYPosition; }
            set
            {
                Set(() => AreaYPosition, ref areaYPosition, value);
            }
        }

        /// <summary>
        /// AreaMinValue, AreaMaxValue and AreaAvgValue hold whatever the caller last set. Keeping
        /// them consistent with each other and with AreaDataEnabled is up to the code that fills
        /// this object.
        /// </summary>
        private double areaMinValue;
        public double AreaMinValue
        {
            get { return areaMinValue; }
            set
            {
                Set(() => AreaMinValue, ref areaMinValue, value);
            }
        }

        private double areaMaxValue;
        public double AreaMaxValue
        {
            get { return areaMaxValue; }
            set
            {
                Set(() => AreaMaxValue, ref areaMaxValue, value);
            }
        }

        private double areaAvgValue;
        public double AreaAvgValue
        {
            get { return areaAvgValue; }
            set
            {
                Set(() => AreaAvgValue, ref areaAvgValue, value);
            }
        }

        /// <summary>
        /// The offsets and CustomOriginEnabled are stored side by side but not linked. Setting the
        /// flag leaves the offsets unchanged, and the offsets keep their values while the flag is
        /// false.
        /// </summary>
        private double customOriginXOffset;
        public double CustomOriginXOffset
        {
            get { return customOriginXOffset; }
            set
            {
                Set(() => CustomOriginXOffset, ref customOriginXOffset, value);
            }
        }

        private double customOriginYOffset;
        public double CustomOriginYOffset
        {
            get { return customOriginYOffset; }
            set
            {
                Set(() => CustomOriginYOffset, ref customOriginYOffset, value);
            }
        }

        private bool customOriginEnabled;
        public bool CustomOriginEnabled
        {
            get { return customOriginEnabled; }
            set
            {
                Set(() => CustomOriginEnabled, ref customOriginEnabled, value);
            }
        }

        private bool areaDataEnabled;
        public bool AreaDataEnabled
        {
            get { return areaDataEnabled; }
            set
            {
                Set(() => AreaDataEnabled, ref areaDataEnabled, value);
            }
        }

        private double measurement;
        public double Measurement
        {
            get { return measurement; }
            set
            {
                Set(() => Measurement, ref measurement, value);
            }
        }

        /// <summary>
        /// Units are plain strings kept for display; positions and Measurement are not converted
        /// when a unit changes.
        /// </summary>
        private string positionUnit;
        public string PositionUnit
        {
            get { return positionUnit; }
            set
            {
                Set(() => PositionUnit, ref positionUnit, value);
            }
        }

        private string measurementUnit;
        public string MeasurementUnit
        {
            get { return measurementUnit; }
            set
            {
                Set(() => MeasurementUnit, ref measurementUnit, value);
            }
        }

        private bool attachmentDataEnabled;
        public bool AttachmentDataEnabled
        {
            get { return attachmentDataEnabled; }
            set
            {
                Set(() => AttachmentDataEnabled, ref attachmentDataEnabled, value);
            }
        }

        /// <summary>
        /// This backing field is public, unlike the ones above. Assigning cursorDebugEnabled
        /// directly changes the value without going through Set, so whatever Set does for
        /// CursorDebugEnabled is skipped.
        /// </summary>
        public bool cursorDebugEnabled = false;
        public bool CursorDebugEnabled
        {
            get { return cursorDebugEnabled; }
            set
            {
                Set(() => CursorDebugEnabled, ref cursorDebugEnabled, value);
            }
        }

        /// <summary>
        /// dataXPosition and dataYPosition are public fields as well. Write through DataXPosition
        /// and DataYPosition so the change reaches Set.
        /// </summary>
        public double dataXPosition = 0;
        public double DataXPosition
        {
            get { return dataXPosition; }
            set
            {
                Set(() => DataXPosition, ref dataXPosition, value);
            }
        }

        public double dataYPosition = 0;
        public double DataYPosition
        {
            get { return dataYPosition; }
            set
            {
                Set(() => DataYPosition, ref dataYPosition, value);
            }
        }
    }
}
