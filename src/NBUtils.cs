using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class NBUtils {
    /// <summary>The node's position on the stage.</summary>
    public static Vector2 globalPostion(FNode node) {
        return node.LocalToGlobal(Vector2.zero);
    }

    /// <summary>Lower-case hex MD5 of the string's UTF-8 bytes.</summary>
    public static string CalculateMD5Hash(string input) {
        byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(input));
        StringBuilder sb = new StringBuilder();
        foreach (byte b in hash) sb.Append(b.ToString("x2"));
        return sb.ToString();
    }

    public static void AwardAchievement(string id) {
        Social.ReportProgress(id, 100, (bool success) => {
            Debug.Log("Achievement " + id + (success ? " reported" : " not reported"));
        });
    }

    /// <summary>Base 26 with the letters a..z as digits (0 is "a"); the save file's checksum format.</summary>
    public static string toBase26(long value) {
        if (value < 0) return "-" + toBase26(-value);
        string s = string.Empty;
        do {
            s = (char)('a' + value % 26) + s;
            value /= 26;
        } while (value > 0);
        return s;
    }

    /// <summary>Reads toBase26's letters back, either case; null or empty gives 0.</summary>
    public static int fromBase26(string str) {
        if (string.IsNullOrEmpty(str)) return 0;
        if (str[0] == '-') return -fromBase26(str.Substring(1));
        int value = 0;
        foreach (char c in str.ToLowerInvariant()) value = value * 26 + (c - 'a');
        return value;
    }
}
