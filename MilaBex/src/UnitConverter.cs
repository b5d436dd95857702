/*
 * Converts lengths between millimetres, centimetres, inches and feet, using each unit's size in
 * millimetres. The source and target units are static and are set by SetConversationTypes. Every
 * conversion and formatting method reads them, so all callers share one setting. Fraction writes a
 * value as feet, inches and thousandths of an inch.
 */
using System;

namespace MilaBex
{
    public static class UnitConverter
    {
        public static UnitType SourceType;
        public static UnitType TargetType;

        private static int[] _denom = { 2, 4, 8, 16, 32, 64 };

        public static string TargetUnit
        {
            get
            {
                switch (TargetType)
                {
                    case UnitType.Mm:
                        return "mm";
                    case UnitType.Cm:
                        return "cm";
                    case UnitType.In:
                        return "in";
                    case UnitType.Ft:
                        return "ft";
                }
                // Any unit not listed gives "??".
                return "??";
            }
        }

        public static string TargetFormat
        {
            get
            {
                // Millimetres show at most one decimal, for example 12.34 as "12.3" and 12 as
                // "12". Other units show two decimals.
                return (TargetType == UnitType.Mm) ? "0.#" : "0.00";
            }
        }


        public static void SetConversationTypes(UnitType source, UnitType target)
        {
            SourceType = source;
            TargetType = target;
        }

        /// <summary>
        /// Returns millimetres per unit, and falls back to 1.0 for any unit not listed.
        /// </summary>
        public static double GetFactor(UnitType unit)
        {
            switch (unit)
            {
                case UnitType.Mm:
                    return 1.0;
                case UnitType.Cm:
                    return 10.0;
                case UnitType.In:
                    return 25.4;
                case UnitType.Ft:
                    return 304.8;

            }
            return 1.0;
        }

        public static double ConvertTo(double source)
        {
            // Example: 2 in to cm gives 2 × 25.4 / 10 = 5.08.
            return source * GetFactor(SourceType) / GetFactor(TargetType);
        }

        public static string ConvertToString(double source)
        {
            return ConvertTo(source).ToString(TargetFormat);
        }

        public static double ConvertFrom(double source)
        {
            // Inverse of ConvertTo; 5.08 cm back to inches gives 5.08 × 10 / 25.4 = 2.
            return source * GetFactor(TargetType) / GetFactor(SourceType);
        }

        public static string Fraction(double source)
        {
            // The converted value is treated as inches, so the target unit should be inches. For
            // example, 30.5 gives feet 2, lint 6 and fractionOfInch 0.5.
            double inches = ConvertTo(source);

            int feet = (int) (inches / 12);
            int lint = (int) (inches - (feet*12));
            double fractionOfInch = inches - (12*feet) - lint;

            int bestNum = 0;

            double err = 100;

            // Tries halves through 64ths and keeps the numerator with the smallest error; on a
            // tie, the strict > keeps the earlier denominator. Only bestNum > 0 is used later, to
            // decide whether to append the thousandths.
            foreach (var t in _denom)
            {
                int denom = t;
                var num = (int) Math.Round(fractionOfInch*denom);

                var testErr = Math.Abs(fractionOfInch - (double) num/(double) denom);

                if (err > testErr)
                {
                    bestNum = num;
                    err = testErr;
                }
            }

            var res = String.Empty;

            if (feet > 0)
            {
                res = string.Format("{0}' ", feet);
            }

            if (lint > 0)
            {
                res = string.Format("{0}{1}\"", res, lint);
                if (bestNum > 0)
                {
                    // For 30.5 this gives "2' 6\" 500thou".
                    res = string.Format("{0} {1:0}thou", res, fractionOfInch*1000);
                }
            } else
            {
                // With no whole inches, the thousandths follow any feet, so 0.25 gives "250thou".
                res = string.Format("{0}{1:0}thou", res, fractionOfInch*1000);
            }

            return res;
        }


        public static string FormatTo(double source)
        {
            // Example: 25.4 mm with target inches gives "1.00 in".
            return string.Format("{0} {1}", ConvertTo(source).ToString(TargetFormat), TargetUnit);
        }

    }
}
