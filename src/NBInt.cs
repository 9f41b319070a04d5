/*
 * Holds an integer together with an MD5 hash of its text, a shared salt and a per-instance salt,
 * and checks that hash each time value is read. Construction and writes recompute the hash.
 * ToString writes the number and the hash joined by a dot, and Parse reads that form back, giving
 * zero when the hash does not match.
 */
using System;

public class NBInt
{
    public NBInt(int i, string salt = "")
    {
        this._int = i;
        this._salt = salt;
        this.updateHash();
    }

    private void updateHash()
    {
        this._hash = NBUtils.CalculateMD5Hash(this._int.ToString() + NBInt._ss + this._salt);
    }
    
    public virtual int value
    {
        get
        {
            if (NBUtils.CalculateMD5Hash(this._int.ToString() + NBInt._ss + this._salt) == this._hash)
            {
                return this._int;
            }
            else
            {
                // A mismatch resets the value to 0 and rehashes it, so later reads return 0 as
                // well.
                this._int = 0;
                this.updateHash();
                return 0;
            }
        }
        set
        {
            this._int = value;
            this.updateHash();
        }
    }

    /// <summary>
    /// Declared with new rather than override, so it runs only when called through an NBInt-typed
    /// reference.
    /// </summary>
    public new string ToString()
    {
        return this._int.ToString() + "." + this._hash;
    }

    public static NBInt Parse(string str, string salt = "")
    {
        string[] parts = str.Split(new char[] { '.' });
        if (parts.Length < 2)
        {
            return new NBInt(0, salt);
        }
        else
        {
            // int.Parse throws on a non-numeric first part; any parts after the second are
            // ignored.
            int number = int.Parse(parts[0]);
            // The salt passed in must equal the one used when the text was written; otherwise the
            // result is 0.
            if (NBUtils.CalculateMD5Hash(number.ToString() + NBInt._ss + salt) == parts[1])
            {
                return new NBInt(number, salt);
            }
            else
            {
                return new NBInt(0, salt);
            }
        }
    }

    private int _int;
    private string _salt;
    private string _hash;

    private static string _ss = "INTEGRITY_SALT_PLACEHOLDER";
}
