using System;
using UnityEngine;

/// <summary>
/// Stores a string shifted by -1 per char, plus two copies offset by a random value in opposite
/// directions, so IsValid can spot edits to any one copy.
/// </summary>
public class MAAH
{
    [NonSerialized]
    int[] valueCharsAsInts;

    [NonSerialized]
    int charIntRand;

    /// <summary>
    /// Returns null only when nothing was stored; each char is shifted back by +1.
    /// </summary>
    public string value
    {
        get
        {
            if (value2 == null) return null;

            string ret = string.Empty;
            char[] decoded = new char[value2.Length];
            for (int i = 0; i < decoded.Length; i++)
            {
                decoded[i] = (char)(value2[i] + 1);
            }
            ret = new string(decoded);
            decoded = null;
            return ret;
        }
    }
    char[] value2;

    public MAAH(string newValue)
    {
        Set(newValue);
    }

    public bool IsValid()
    {
        // the number of values is 2x the string length
        int strLength = valueCharsAsInts.Length / 2;

        // if the number of chars in the value doesn't match one encoded, something is wrong
        if (strLength != value2.Length) return false;

        string str = this.value;
        for (int i = 0; i < strLength; i++)
        {
            char c = str[i];
            int cv = c;

            int cvs0 = valueCharsAsInts[i];
            int cvs1 = valueCharsAsInts[i + strLength];

            // For an unchanged char c with random r: (c + r) - r == (c - r) + r == c, e.g. c 65, r
            // 10 gives 75 and 55, both back to 65.
            int charA = cvs0 - charIntRand;
            int charB = cvs1 + charIntRand;

            // if the re-created values don't match, abort
            if (charA != charB) return false;

            // if the value doesn't match the re-created value, abort
            if (cv != charA) return false;
        }
        return true;
    }

    public void Set(string newValue)
    {
        value2 = new char[newValue.Length];

        // by storing 2x the values, it doubles the range of numbers used
        // and makes this harder to decode
        valueCharsAsInts = new int[newValue.Length * 2];

        // randomize
        charIntRand = UnityEngine.Random.Range(-1073741824, 1073741823);
        for (int i = 0; i < newValue.Length; i++)
        {
            value2[i] = (char)(newValue[i] - 1);
            valueCharsAsInts[i] = newValue[i] + charIntRand;
            valueCharsAsInts[i + newValue.Length] = newValue[i] - charIntRand;
        }
    }
}
