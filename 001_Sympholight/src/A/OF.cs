namespace A
{
    /// <summary>
    /// Lookup of the assembly's hidden numbers. Their table is not part of this source tree, so a
    /// lookup gives back the number it was asked for.
    /// </summary>
    internal static class OF
    {
        internal static int IQ(int id)
        {
            return id;
        }

        internal static void IQ(double[] values, int id)
        {
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = id + i;
            }
        }

        internal static long iqc(int id)
        {
            return id;
        }

        internal static float iqd(int id)
        {
            return id;
        }

        internal static float iqe(int id)
        {
            return id;
        }
    }
}
