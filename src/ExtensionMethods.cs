/*
 * Conversion helpers that return a fallback instead of throwing, so preset text can be parsed
 * without try/catch at each call site.
 */
using System;
using UnityEngine;

public static class ExtensionMethods
{
    /// <summary>
    /// ArgumentNullException derives from ArgumentException, so a null value also returns
    /// DefaultValue. A numeric string such as "5" parses even when no member has that value.
    /// </summary>
    public static T ToEnum<T>(this string value, T DefaultValue, bool ignoreCase = false)
    {
        try
        {
            return (T)Enum.Parse(typeof(T), value, ignoreCase);
        }
        catch (ArgumentException)
        {
            return DefaultValue;
        }
    }

    public static bool ToBool(this string value, bool defaultValue = false)
    {
        bool b;

        if (Boolean.TryParse(value, out b))
        {
            return b;
        }
        return defaultValue;
    }

    /// <summary>
    /// Only exactly 1 maps to true; 2 or -1 give false.
    /// </summary>
    public static bool ToBool(this int value)
    {
        return value == 1;
    }

    /// <summary>
    /// Null or unparsable text returns 0, the same as a literal "0".
    /// </summary>
    public static int ToInt(this string value)
    {
        int i = 0;

        if (int.TryParse(value, out i))
        {
            return i;
        }
        return 0;
    }
}
