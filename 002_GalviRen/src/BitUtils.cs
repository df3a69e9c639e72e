namespace GalviRen
{
    /// <summary>
    /// Static class with several methods based on BitFlags.
    /// </summary>
    public static class BitUtils
    {
        /// <summary>
        /// Format bits into string - for example 00000000000000000000000000001111.
        /// </summary>
        public static string Format(int c)
        {
            return Format(unchecked((uint)c));
        }

        /// <summary>
        /// Format bits into string - for example 00000000000000000000000000001111.
        /// </summary>
        public static string Format(uint c)
        {
            BitFlags f = c;
            string str = "";
            int i = 1;
            for (int n = 0; n < 32; n++)
            {
                str = (f[i] ? "1" : "0") + str;
                i *= 2;
            }
            return str;
        }

        /// <summary>
        /// Format bits into string - for example 0000-0000-0000-0000-0000-0000-0000-1111.
        /// </summary>
        public static string FormatP(int c)
        {
            return FormatP(unchecked((uint)c));
        }

        /// <summary>
        /// Format bits into string - for example 0000-0000-0000-0000-0000-0000-0000-1111.
        /// </summary>
        public static string FormatP(uint c)
        {
            BitFlags f = c;
            string str = "";
            int i = 1;
            for (int n = 0; n < 32; n++)
            {
                str = (f[i] ? "1" : "0") + str;
                if ((n % 4) == 3 && n != 31) str = "-" + str;
                i *= 2;
            }
            return str;
        }
    }
}
