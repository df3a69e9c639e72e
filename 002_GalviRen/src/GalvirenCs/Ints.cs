/*
 * Clamps int, decimal and long values into a range, tests whether int or decimal values fall
 * inside one, sums nullable ints, and computes a modulo and division that round toward negative
 * infinity. In the overloads with nullable bounds, a null bound leaves that side open. The string
 * checks pass straight through to Strings.
 */
using System;
using System.Collections.Generic;

namespace GalviRen
{
    public static class Ints
    {
        [HasTest("T2")]
        public static int MoveToInterval(this int value, int loLimit, int hiLimit)
        {
            // If loLimit exceeds hiLimit, the result is always loLimit, because the outer Max is
            // applied last.
            return Math.Max(loLimit, Math.Min(hiLimit, value));
        }

        [HasTest("T21")]
        public static int MoveToInterval(int value, int? loLimit, int? hiLimit)
        {
            // The upper bound is applied before the lower one, so lo wins when the bounds cross.
            // For example, value 5 with lo 10 and hi 3 becomes 3, then 10.
            if (hiLimit.HasValue && value > hiLimit.Value)
                value = hiLimit.Value;

            if (loLimit.HasValue && value < loLimit.Value)
                value = loLimit.Value;

            return value;
        }

        [HasTest("T22")]
        public static decimal MoveToInterval(decimal value, decimal loLimit, decimal hiLimit)
        {
            return Math.Max(loLimit, Math.Min(hiLimit, value));
        }

        [HasTest("T23")]
        public static decimal MoveToInterval(decimal value, decimal? loLimit, decimal? hiLimit)
        {
            if (hiLimit.HasValue && value > hiLimit.Value)
                value = hiLimit.Value;

            if (loLimit.HasValue && value < loLimit.Value)
                value = loLimit.Value;

            return value;
        }

        public static long MoveToInterval(long value, long loLimit, long hiLimit)
        {
            return Math.Max(loLimit, Math.Min(hiLimit, value));
        }

        public static long MoveToInterval(long value, long? loLimit, long? hiLimit)
        {
            if (hiLimit.HasValue && value > hiLimit.Value)
                value = hiLimit.Value;

            if (loLimit.HasValue && value < loLimit.Value)
                value = loLimit.Value;

            return value;
        }


        [HasTest("T1")]
        public static bool IsInInterval(this int value, int loLimit, int hiLimit)
        {
            return value >= loLimit && value <= hiLimit;
        }

        [HasTest("T11")]
        public static bool IsInInterval(int value, int? loLimit, int? hiLimit)
        {
            // The null checks come first, so a missing bound counts as satisfied rather than
            // reaching a lifted comparison that would yield false.
            if ((loLimit == null || value >= loLimit) && (hiLimit == null || value <= hiLimit))
                return true;
            return false;
        }

        [HasTest("T12")]
        public static bool IsInInterval(decimal value, decimal loLimit, decimal hiLimit)
        {
            return value >= loLimit && value <= hiLimit;
        }

        [HasTest("T13")]
        public static bool IsInInterval(decimal value, decimal? loLimit, decimal? hiLimit)
        {
            if ((loLimit == null || value >= loLimit) && (hiLimit == null || value <= hiLimit))
                return true;
            return false;
        }

        [HasTest("T2")]
        public static int Sum(params int?[] values)
        {
            int suma = 0;
            // Null items add zero, so Sum(null, 2) is 2.
            foreach (int? item in values)
            {
                suma += item.GetValueOrDefault();
            }
            return suma;
        }

        [HasTest("T3")]
        public static int? SumN(params int?[] values)
        {
            int suma = 0; 
            // This flag stays true for an empty array too, so SumN() returns null, not 0.
            bool vsechnyNull = true;
            foreach (int? item in values)
            {
                if (item != null)
                    vsechnyNull = false;

                suma += item.GetValueOrDefault();
            }
            // Null is returned only when no item had a value, so SumN(null, 0) is 0 and not null.
            return (vsechnyNull) ? null :(int?) suma;
        }



        public static bool IsInt(string ret)
        {
            return Strings.IsInt(ret);
        }

        public static bool IsIntOrEmpty(string ret)
        {
            return Strings.IsIntOrEmpty(ret);
        }

        public static bool IsDecimal(string ret)
        {
            return Strings.IsDec(ret);
        }

        public static bool IsDecimalOrEmpty(string ret)
        {
            return Strings.IsDecOrEmpty(ret);
        }

        [HasTest("T3")]
        public static int MathModulo(int a, int modulus)
        {
            // Adding the modulus moves C#'s truncated remainder onto the sign of the modulus. For
            // example, a = -7 and modulus = 3 give -1, then 2, then 2. A zero modulus throws
            // DivideByZeroException.
            return ((a % modulus) + modulus) % modulus;
        }

        [HasTest("T4")]
        public static int MathDivision(int a, int b)
        {
            // Subtracting the floored remainder leaves an exact multiple of b, so the quotient is
            // floored. For example, (-7 - 2) / 3 = -3, where plain division gives -2.
            return (a - MathModulo(a, b)) / b;
        }
    }
}
