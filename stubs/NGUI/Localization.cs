// Replacement for NGUI (Localization): the game's strings from Resources "Localization" (src/Resources/Localization.txt).
using System.Collections.Generic;
using UnityEngine;

// One line per key: KEY<TAB>text; "\n" in the text is a line break. A missing key returns the key.
public static class Localization
{
    private static Dictionary<string, string> mTexts;

    public static string Get(string key)
    {
        if (mTexts == null)
        {
            mTexts = new Dictionary<string, string>();
            TextAsset asset = Resources.Load<TextAsset>("Localization");
            if (asset != null)
            {
                foreach (string line in asset.text.Split('\n'))
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0)
                    {
                        mTexts[line.Substring(0, tab)] = line.Substring(tab + 1).TrimEnd('\r').Replace("\\n", "\n");
                    }
                }
            }
        }

        string text;
        return key != null && mTexts.TryGetValue(key, out text) ? text : key;
    }
}
