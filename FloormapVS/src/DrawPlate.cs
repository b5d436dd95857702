using System.Drawing;
using System.Drawing.Drawing2D;

namespace FloormapVS
{
    /// <summary>
    /// Creates a visual representation of the
    /// plate object.
    /// </summary>
    public class DrawPlate
    {
        public struct CommentMessage { 
            public string Message;
            public Point Position;
        }
    }
}
