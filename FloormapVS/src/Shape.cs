using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace FloormapVS
{
    [Serializable]
    public class Shape
    {
        private double Widths, Heights;
        private bool ShapeFilled;
        private Color FillColours, LineColours;
        private double Angles;
        private string types;
        private double X, Y, CentreXRelative, CentreYRelative, CentreXRelativeEnd, CentreYRelativeEnd, Radiuss ;
        private double StartsX, StartsY, EndSX, EndSY, LineWidths;
        private string Strings;
        private Color StringColor;
        private Font Fonts;

        public bool Filled { get { return ShapeFilled; } set { ShapeFilled = value; } }

        public Font TextFont { get { return Fonts; } set { Fonts = value; } }

        public Color TextColour { get { return StringColor; } set { StringColor = value; } }
        public string Text {get { return Strings; } set { Strings = value; } }
        public double LineWidth { get { return LineWidths; } set { LineWidths = value; } }
        /// <summary>
        /// EndX co-ordinate of a line
        /// </summary>
        public double EndPointX { get { return EndSX; } set { EndSX = value; } }
        /// <summary>
        /// Y-Coordinate of a line
        /// </summary>
        public double EndPointY { get { return EndSY; } set { EndSY = value; } }
        /// <summary>
        /// X-coordinate of a start point of a line
        /// </summary>
        public double StartPointX { get { return StartsX; } set { StartsX = value; } }
        /// <summary>
        /// Start Y-Coordinate of a line
        /// </summary>
        public double StartPoint { get { return StartsY; } set { StartsY = value; } }
        /// <summary>
        /// Radius of a circle
        /// </summary>
        public double Radius { get { return Radiuss; } set { Radiuss = value; } }

        /// <summary>
        /// Relative X-coordinate of a circle
        /// </summary>
        public double XToCentreEnd { get { return CentreXRelativeEnd; } set { CentreXRelativeEnd = value; } }

        /// <summary>
        /// Relative Y-coordinate of a circle
        /// </summary>
        public double YToCentreEnd { get { return CentreYRelativeEnd; } set { CentreYRelativeEnd = value; } }


        /// <summary>
        /// Relative X-coordinate of a circle
        /// </summary>
        public double XToCentre { get { return CentreXRelative; } set { CentreXRelative = value; } }

        /// <summary>
        /// Relative Y-coordinate of a circle
        /// </summary>
        public double YToCentre { get { return CentreYRelative; } set { CentreYRelative = value; } }

        public string Type { get { return types; } set { types = value; } }

        /// <summary>
        /// Width of a Rectangle
        /// </summary>
        public double Width { get { return Widths; } set { Widths = value; } }

        /// <summary>
        /// Height of a Rectangle
        /// </summary>
        public double Height { get { return Heights; } set { Heights = value; } }

        /// <summary>
        /// Colour of a shape
        /// </summary>
        public Color FillColour { get { return FillColours; } set { FillColours = value; } }
       
        /// <summary>
        /// Colour of a line
        /// </summary>
        public Color LineColour { get { return LineColours; } set { LineColours = value; } }

        public double Angle { get { return Angles; } set { Angles = value; } }

        /// <summary>
        /// Absolute x-coordinate of a shape
        /// </summary>
        public double XCoor { get { return X; } set { X = value; } }

        /// <summary>
        /// Absolute y-coordinate of a shape
        /// </summary>
        public double YCoor { get { return Y; } set { Y = value; } }
    }
}
