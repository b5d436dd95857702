/*
 * Maps a cursor name, taken from the bound value's ToString, to the matching standard WPF cursor
 * in Cursors. Matching is exact and case-sensitive. Null input or an unrecognised name yields
 * null. Converting back always throws, so bindings that use this converter must be one-way.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Input;

namespace ZENRITIX.Core.WPF
{
    public class MouseCursorConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null input skips the switch and returns null, the same as an unknown name.
            if (value != null)
            {
                // Using ToString lets both strings and enum values match, as long as the text
                // spells one of the cases below exactly.
                switch (value.ToString())
                {
                    case "Arrow":
                        return System.Windows.Input.Cursors.Arrow;

                    case "ArrowCD":
                        return System.Windows.Input.Cursors.ArrowCD;

                    case "Cross":
                        return System.Windows.Input.Cursors.Cross;

                    case "Hand":
                        return System.Windows.Input.Cursors.Hand;

                    case "Help":
                        return System.Windows.Input.Cursors.Help;

                    case "IBeam":
                        return System.Windows.Input.Cursors.IBeam;

                    case "No":
                        return System.Windows.Input.Cursors.No;

                    // None is the cursor that hides the pointer; it is not a request for the
                    // default arrow.
                    case "None":
                        return System.Windows.Input.Cursors.None;

                    case "Pen":
                        return System.Windows.Input.Cursors.Pen;

                    case "ScrollAll":
                        return System.Windows.Input.Cursors.ScrollAll;

                    // The scroll cursors cover the four sides, the four corners, and the two
                    // two-way axes NS and WE.
                    case "ScrollE":
                        return System.Windows.Input.Cursors.ScrollE;

                    case "ScrollW":
                        return System.Windows.Input.Cursors.ScrollW;

                    case "ScrollN":
                        return System.Windows.Input.Cursors.ScrollN;

                    case "ScrollS":
                        return System.Windows.Input.Cursors.ScrollS;

                    case "ScrollNE":
                        return System.Windows.Input.Cursors.ScrollNE;

                    case "ScrollNW":
                        return System.Windows.Input.Cursors.ScrollNW;

                    case "ScrollSE":
                        return System.Windows.Input.Cursors.ScrollSE;

                    case "ScrollSW":
                        return System.Windows.Input.Cursors.ScrollSW;

                    case "ScrollNS":
                        return System.Windows.Input.Cursors.ScrollNS;

                    case "ScrollWE":
                        return System.Windows.Input.Cursors.ScrollWE;

                    // The size cursors show the resize direction: all directions, vertical,
                    // horizontal, and the two diagonals.
                    case "SizeAll":
                        return System.Windows.Input.Cursors.SizeAll;

                    case "SizeNS":
                        return System.Windows.Input.Cursors.SizeNS;

                    case "SizeWE":
                        return System.Windows.Input.Cursors.SizeWE;

                    case "SizeNESW":
                        return System.Windows.Input.Cursors.SizeNESW;

                    case "SizeNWSE":
                        return System.Windows.Input.Cursors.SizeNWSE;

                    case "UpArrow":
                        return System.Windows.Input.Cursors.UpArrow;

                    case "Wait":
                        return System.Windows.Input.Cursors.Wait;
                }
            }

            // Any unmatched input reaches this line, so the binding sets the target's cursor to
            // null.
            return null;
        }

        /// <summary>
        /// Turning a cursor back into a name is not supported and always throws
        /// NotSupportedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion IValueConverter Members
    }
}
