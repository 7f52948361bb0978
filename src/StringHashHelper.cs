/// <summary>
/// Computes the 32-bit FNV-1a hash of a string's UTF-16 chars; null gives 0.
/// </summary>
internal sealed class StringHashHelper
{
    internal static uint ComputeStringHash(string s)
    {
        uint hash = 0U;
        if (s != null)
        {
            hash = 2166136261U;

            for (int i = 0; i < s.Length; i++)
            {
                // Overflow wraps modulo 2^32.
                hash = (s[i] ^ hash) * 16777619U;
            }
        }

        return hash;
    }
}
