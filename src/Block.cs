/*
 * Extension helpers that wrap a value between two identical bracketed markers, built from a key
 * and an optional number, and read it back by splitting the text on that marker.
 */
using System;

public static class Block
{
    public static string GetBlock(this string str, string key, int num = int.MinValue)
    {
        // int.MinValue means no number, so the marker is "[key]"; any other number is appended, as
        // in "[key3]".
        string[] parts = str.Split(new string[] { "[" + key + ((num != int.MinValue) ? num.ToString() : string.Empty) + "]" }, StringSplitOptions.None);
        // Two markers give three parts: Val("a", 5) yields "[a]5[a]", and "x[a]5[a]y" splits into
        // x, 5 and y, so 5 is returned.
        if (parts.Length >= 3)
        {
            return parts[1];
        }
        return null;
    }

    public static bool HasBlock(this string str, string key, int num = int.MinValue)
    {
        return str.GetBlock(key, num) != null;
    }

    public static string Start(string key, int num = int.MinValue)
    {
        return "[" + key + ((num != int.MinValue) ? num.ToString() : string.Empty) + "]";
    }
    
    public static string End(string key, int num = int.MinValue)
    {
        return "[" + key + ((num != int.MinValue) ? num.ToString() : string.Empty) + "]";
    }

    public static string Val(string key, object value, int num = int.MinValue)
    {
        return Start(key, num) + value.ToString() + End(key, num);
    }
}
