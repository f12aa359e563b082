using System;
using UnityEngine;

public static class Decrypt
{
    private static string encryptedKey = "";

    private static string secondaryKey = "";
    
    static Decrypt()
    {
        DecryptKey();
    }

    /// <summary>
    /// Decrypts the provided text with the stored key
    /// </summary>
    /// <param name="decad">The text to decrypt</param>
    /// <returns>The decrypted string</returns>
    public static string Destlit(string decad) => Destlit(decad, encryptedKey);
    /// <summary>
    /// Decrypts the provided text with the provided key
    /// </summary>
    /// <param name="decad">The text to be decrypted</param>
    /// <param name="cne">The encryption key being used</param>
    /// <returns>The decrypted text</returns>
    public static string Destlit(string decad, string cne)
    {
        if (cne == "") return "";
        String a = "";
        for (int i = 0; i < decad.Length; i++)
        {
            if (decad[i] == cne[i % cne.Length]) a += decad[i].ToString();
            else a += ((char)(decad[i] ^ cne[i % cne.Length])).ToString();
        }
        return a;
    }
    public static void DecryptKey()
    {
        if (secondaryKey == "") return;
        string f = "";
        for (int i = 0; i < encryptedKey.Length; i++)
        {
            if (encryptedKey[i] == secondaryKey[i % secondaryKey.Length]) f += encryptedKey[i].ToString();
            else f += ((char)(encryptedKey[i] ^ secondaryKey[i % secondaryKey.Length])).ToString();
        }
        encryptedKey = f;
    }

    public static string Dealstca(string decad, int cne)
    {
        char[] characters = decad.ToCharArray();
        Tuple<int, int>[] ranges = {
            new Tuple<int, int>(48, 57),
            new Tuple<int, int>(65, 90),
            new Tuple<int, int>(97, 122)
        };
        int Modulo(int dividend, int divisor)
        {
            while (dividend >= divisor)
                dividend -= divisor;
            while (dividend < 0)
                dividend += divisor;
            return dividend;
        }
        for (int i = 0; i < decad.Length; i++)
        {
            int ascii = decad[i]; // converts the ith character in the string into its ASCII code

            foreach (Tuple<int, int> range in ranges)
            {
                int min = range.Item1;
                int max = range.Item2;
                if (ascii >= min && ascii <= max)
                    characters[i] = (char)(Modulo(ascii - min + cne, max - min + 1) + min);
            }
        }

        return new string(characters);
    }
}
