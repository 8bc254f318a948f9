/*
 * Computes the 32-bit FNV-1a hash over the string's UTF-16 chars. Null gives 0, and an empty
 * string gives 2166136261.
 */
namespace A
{
    internal sealed class StringHash
    {
        internal static uint Compute(string input)
        {
            if (input == null)
            {
                return 0u;
            }
            uint hash = 2166136261;
            for (int i = 0; i < input.Length; i++)
            {
                hash ^= (uint)input[i];
                // Overflow wraps modulo 2^32 unless checked arithmetic is enabled. Example: "a"
                // gives (2166136261 ^ 97) * 16777619 = 0xE40C292C.
                hash *= 16777619;
            }

            return hash;
        }
    }
}
