using System;
using System.Collections.Generic;
using System.Globalization;

namespace Milabex.Graphics
{
    /// <summary>
    /// One step of a path after <see cref="PathMarkup.Parse"/>: Kind is M (move), L (line), Q (quadratic
    /// Bezier: control, end), C (cubic Bezier: control 1, control 2, end), A (arc: radius x, radius y,
    /// rotation, large-arc flag, sweep flag, end) or Z (close), all in absolute coordinates; or one of the
    /// caller's extra commands with its values as written.
    /// </summary>
    public class PathMarkupSegment
    {
        public PathMarkupSegment(char kind, double[] values)
        {
            Kind = kind;
            Values = values;
        }

        public char Kind { get; private set; }

        public double[] Values { get; private set; }
    }

    /// <summary>
    /// Reader of the XAML path mini-language ("M 0,0 L 10,0 Q 5,5 0,10 z", relative lower-case forms,
    /// H/V, S/T, A, repeated argument groups, an F0/F1 fill rule prefix). Numbers are read with the
    /// invariant culture; commas and white space both separate them.
    /// </summary>
    public static class PathMarkup
    {
        private static readonly Dictionary<char, int> ArgumentCounts = new Dictionary<char, int>
        {
            { 'M', 2 }, { 'L', 2 }, { 'H', 1 }, { 'V', 1 }, { 'C', 6 }, { 'S', 4 }, { 'Q', 4 }, { 'T', 2 }, { 'A', 7 }, { 'Z', 0 }
        };

        /// <summary>
        /// Parses <paramref name="data"/>. <paramref name="extraCommands"/> names further command letters and
        /// their argument counts (they are passed through as written). <paramref name="fillRuleNonZero"/> is
        /// set by an F1 prefix (F0 or none: even-odd).
        /// </summary>
        public static IList<PathMarkupSegment> Parse(string data, IDictionary<char, int> extraCommands, out bool fillRuleNonZero)
        {
            var segments = new List<PathMarkupSegment>();
            fillRuleNonZero = false;
            if (string.IsNullOrWhiteSpace(data))
                return segments;

            int pos = 0;
            double cx = 0, cy = 0;          // current point
            double sx = 0, sy = 0;          // start of the current figure
            double lcx = 0, lcy = 0;        // last control point (for S and T)
            char lastKind = ' ';
            char command = ' ';

            SkipSeparators(data, ref pos);
            if (pos < data.Length && (data[pos] == 'F' || data[pos] == 'f') && pos + 1 < data.Length && (data[pos + 1] == '0' || data[pos + 1] == '1'))
            {
                fillRuleNonZero = data[pos + 1] == '1';
                pos += 2;
            }

            while (true)
            {
                SkipSeparators(data, ref pos);
                if (pos >= data.Length)
                    break;

                char c = data[pos];
                if (!IsNumberStart(c))
                {
                    if (!char.IsLetter(c))
                        throw new FormatException(string.Format("Unexpected '{0}' at {1} in path data.", c, pos));
                    command = c;
                    pos++;
                }
                else if (command == ' ' || command == 'Z' || command == 'z')
                {
                    throw new FormatException(string.Format("Number without a command at {0} in path data.", pos));
                }

                int count;
                if (extraCommands != null && extraCommands.TryGetValue(command, out count))
                {
                    segments.Add(new PathMarkupSegment(command, ReadNumbers(data, ref pos, count)));
                    lastKind = command;
                    continue;
                }

                char upper = char.ToUpperInvariant(command);
                if (!ArgumentCounts.TryGetValue(upper, out count))
                    throw new FormatException(string.Format("Unknown path command '{0}'.", command));

                bool relative = char.IsLower(command);
                double ox = relative ? cx : 0, oy = relative ? cy : 0;

                if (upper == 'Z')
                {
                    segments.Add(new PathMarkupSegment('Z', new double[0]));
                    cx = sx;
                    cy = sy;
                    lastKind = 'Z';
                    continue;
                }

                double[] v = ReadNumbers(data, ref pos, count);
                switch (upper)
                {
                    case 'M':
                        cx = ox + v[0]; cy = oy + v[1];
                        sx = cx; sy = cy;
                        segments.Add(new PathMarkupSegment('M', new[] { cx, cy }));
                        // Further pairs after a move are lines.
                        command = relative ? 'l' : 'L';
                        break;
                    case 'L':
                        cx = ox + v[0]; cy = oy + v[1];
                        segments.Add(new PathMarkupSegment('L', new[] { cx, cy }));
                        break;
                    case 'H':
                        cx = ox + v[0];
                        segments.Add(new PathMarkupSegment('L', new[] { cx, cy }));
                        break;
                    case 'V':
                        cy = oy + v[0];
                        segments.Add(new PathMarkupSegment('L', new[] { cx, cy }));
                        break;
                    case 'C':
                        lcx = ox + v[2]; lcy = oy + v[3];
                        segments.Add(new PathMarkupSegment('C', new[] { ox + v[0], oy + v[1], lcx, lcy, ox + v[4], oy + v[5] }));
                        cx = ox + v[4]; cy = oy + v[5];
                        break;
                    case 'S':
                        {
                            double c1x = cx, c1y = cy;
                            if (lastKind == 'C' || lastKind == 'S')
                            {
                                c1x = 2 * cx - lcx; c1y = 2 * cy - lcy;
                            }
                            lcx = ox + v[0]; lcy = oy + v[1];
                            segments.Add(new PathMarkupSegment('C', new[] { c1x, c1y, lcx, lcy, ox + v[2], oy + v[3] }));
                            cx = ox + v[2]; cy = oy + v[3];
                        }
                        break;
                    case 'Q':
                        lcx = ox + v[0]; lcy = oy + v[1];
                        segments.Add(new PathMarkupSegment('Q', new[] { lcx, lcy, ox + v[2], oy + v[3] }));
                        cx = ox + v[2]; cy = oy + v[3];
                        break;
                    case 'T':
                        {
                            double qx = cx, qy = cy;
                            if (lastKind == 'Q' || lastKind == 'T')
                            {
                                qx = 2 * cx - lcx; qy = 2 * cy - lcy;
                            }
                            lcx = qx; lcy = qy;
                            segments.Add(new PathMarkupSegment('Q', new[] { qx, qy, ox + v[0], oy + v[1] }));
                            cx = ox + v[0]; cy = oy + v[1];
                        }
                        break;
                    case 'A':
                        cx = ox + v[5]; cy = oy + v[6];
                        segments.Add(new PathMarkupSegment('A', new[] { v[0], v[1], v[2], v[3], v[4], cx, cy }));
                        break;
                }
                lastKind = upper;
            }

            return segments;
        }

        private static double[] ReadNumbers(string data, ref int pos, int count)
        {
            var values = new double[count];
            for (int i = 0; i < count; i++)
            {
                SkipSeparators(data, ref pos);
                values[i] = ReadNumber(data, ref pos);
            }
            return values;
        }

        private static bool IsNumberStart(char c)
        {
            return char.IsDigit(c) || c == '-' || c == '+' || c == '.';
        }

        private static void SkipSeparators(string data, ref int pos)
        {
            while (pos < data.Length && (char.IsWhiteSpace(data[pos]) || data[pos] == ','))
                pos++;
        }

        private static double ReadNumber(string data, ref int pos)
        {
            int start = pos;
            if (pos < data.Length && (data[pos] == '-' || data[pos] == '+'))
                pos++;
            while (pos < data.Length && char.IsDigit(data[pos]))
                pos++;
            if (pos < data.Length && data[pos] == '.')
            {
                pos++;
                while (pos < data.Length && char.IsDigit(data[pos]))
                    pos++;
            }
            if (pos < data.Length && (data[pos] == 'e' || data[pos] == 'E') && pos + 1 < data.Length
                && (char.IsDigit(data[pos + 1]) || ((data[pos + 1] == '-' || data[pos + 1] == '+') && pos + 2 < data.Length && char.IsDigit(data[pos + 2]))))
            {
                pos += 2;
                while (pos < data.Length && char.IsDigit(data[pos]))
                    pos++;
            }

            double value;
            if (pos == start || !double.TryParse(data.Substring(start, pos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                throw new FormatException(string.Format("Number expected at {0} in path data.", start));
            return value;
        }
    }
}
