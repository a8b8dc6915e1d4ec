/*
 * Masks each character by XOR with a repeating five-character key, and applying it twice restores
 * the original text.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;

public class SimpleEncryption
{
    private static char[] pSource = new char[] { 'A', 'R', 'C', 'S', 'U' };

    public static string XOR(string input)
    {
        char[] result = new char[input.Length];
        for (int i = 0; i < input.Length; ++i)
        {
            result[i] = (char)(input[i] ^ pSource[i % pSource.Length]);
        }

        return new string(result);
    }
}
