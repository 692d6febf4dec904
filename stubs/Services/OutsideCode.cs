// Replacements for outside code the game uses: the anti-cheat toolkit's ObscuredInt and the
// community helper PlayerPrefsX. Own code written from the game's calls.
using System.Linq;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>An int kept obscured in memory: the value mixed with a per-instance key.</summary>
    public struct ObscuredInt
    {
        static readonly System.Random keys = new System.Random();
        readonly int key, hidden;
        ObscuredInt(int value) { key = keys.Next(); hidden = value ^ key; }
        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
        public static implicit operator int(ObscuredInt o) => o.hidden ^ o.key;
        public override string ToString() => ((int)this).ToString();
    }
}

/// <summary>Arrays in PlayerPrefs: an int array is stored as one string under its key.</summary>
public static class PlayerPrefsX
{
    public static bool SetIntArray(string key, int[] values)
    {
        PlayerPrefs.SetString(key, string.Join(",", values));
        return true;
    }
    public static int[] GetIntArray(string key)
    {
        string s = PlayerPrefs.GetString(key);
        return string.IsNullOrEmpty(s) ? new int[0] : s.Split(',').Select(int.Parse).ToArray();
    }
}
