using System;
using UnityEngine;

/// <summary>
/// Holds a key that the static constructor transforms once with a secondary key. Also provides a
/// repeating-key XOR and a shift within character ranges.
/// </summary>
public static class Decrypt
{
    private static string encryptedKey = "";

    private static string secondaryKey = "";
    
    static Decrypt()
    {
        // Runs once before the class is first used, so Destlit(text) always sees the transformed
        // key.
        DecryptKey();
    }

    /// <summary>
    /// Decrypts the provided text with the stored key
    /// </summary>
    /// <param name="text">The text to decrypt</param>
    /// <returns>The decrypted string</returns>
    public static string Destlit(string text) => Destlit(text, encryptedKey);
    /// <summary>
    /// Decrypts the provided text with the provided key
    /// </summary>
    /// <param name="text">The text to be decrypted</param>
    /// <param name="key">The encryption key being used</param>
    /// <returns>The decrypted text</returns>
    public static string Destlit(string text, string key)
    {
        // An empty key returns an empty result before the modulo by key.Length is reached.
        if (key == "") return "";
        String result = "";
        for (int i = 0; i < text.Length; i++)
        {
            // The key repeats every key.Length characters. A character equal to its key character
            // is kept, since XOR would otherwise turn it into the null character.
            if (text[i] == key[i % key.Length]) result += text[i].ToString();
            else result += ((char)(text[i] ^ key[i % key.Length])).ToString();
        }
        return result;
    }
    public static void DecryptKey()
    {
        // Without a secondary key the stored key stays as it is. Calling this again transforms the
        // already transformed key.
        if (secondaryKey == "") return;
        string decryptedKey = "";
        for (int i = 0; i < encryptedKey.Length; i++)
        {
            if (encryptedKey[i] == secondaryKey[i % secondaryKey.Length]) decryptedKey += encryptedKey[i].ToString();
            else decryptedKey += ((char)(encryptedKey[i] ^ secondaryKey[i % secondaryKey.Length])).ToString();
        }
        encryptedKey = decryptedKey;
    }

    /// <summary>
    /// Shifts digits, upper-case letters and lower-case letters within their own range, wrapping
    /// around. Other characters are unchanged. With shift 1, '9' becomes '0' and 'z' becomes 'a'.
    /// </summary>
    public static string Dealstca(string text, int shift)
    {
        char[] characters = text.ToCharArray();
        Tuple<int, int>[] ranges = {
            new Tuple<int, int>(48, 57),
            new Tuple<int, int>(65, 90),
            new Tuple<int, int>(97, 122)
        };
        // Returns a value from 0 to divisor-1 even for negative input, which % would not. It loops
        // once per divisor step.
        int Modulo(int dividend, int divisor)
        {
            while (dividend >= divisor)
                dividend -= divisor;
            while (dividend < 0)
                dividend += divisor;
            return dividend;
        }
        for (int i = 0; i < text.Length; i++)
        {
            int ascii = text[i]; // converts the ith character in the string into its ASCII code

            foreach (Tuple<int, int> range in ranges)
            {
                int min = range.Item1;
                int max = range.Item2;
                if (ascii >= min && ascii <= max)
                    characters[i] = (char)(Modulo(ascii - min + shift, max - min + 1) + min);
            }
        }

        return new string(characters);
    }
}
