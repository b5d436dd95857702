/*
 * Builds a serial from a new GUID's text. It picks 19 characters at fixed positions and
 * upper-cases them, then appends a check digit taken from their ASCII sum mod 10. Last, it groups
 * the 20 characters into dash-separated blocks of four.
 */
using System;
using System.Linq;
using System.Text;

namespace ZENRITIX.LicenseServer.Data
{
    public class SerialGenerator
    {
        /// <summary>
        /// These index into the 36-character GUID string, whose dashes sit at 8, 13, 18 and 23; no
        /// offset hits those, so only hex digits are picked.
        /// </summary>
        private static int[] offsets = new int[] { 
            1,2,3,4,
            7,9,10,12,
            19,16,17,15,
            29,28,21,22,25,26,27,
        };

        public static string NewSerial()
        {
            string input = Guid.NewGuid().ToString();

            char[] chars = input.ToCharArray();
            StringBuilder str = new StringBuilder();
            for (int i = 0; i < offsets.Length; i++)
            {
                str.Append(char.ToUpper(chars[offsets[i]]));
            }
            string serial = str.ToString();

            var charmap = System.Text.Encoding.ASCII.GetBytes(serial);
            int digitSum = 0;
            for (int i = 0; i < charmap.Length; i++)
            {
                digitSum += charmap[i];
            }
            // For example, an ASCII sum of 1234 gives the check digit 4.
            int lastStep = digitSum % 10;

            serial = serial + lastStep;

            chars = serial.ToCharArray();
            var formattedResult = new StringBuilder();
            for (int i = 0; i < chars.Length; i++)
            {
                formattedResult.Append(chars[i]);
                // With 20 characters, a dash follows indexes 3, 7, 11 and 15 but not the last one,
                // giving XXXX-XXXX-XXXX-XXXX-XXXX.
                if (i < chars.Length - 1 && ((i + 1) % 4 == 0))
                {
                    formattedResult.Append('-');
                }
            }

            return formattedResult.ToString();
        }
    }
}
