using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

/// <summary>
/// The tips shown on the loading screen, as localization terms.
/// </summary>
public class TipsDatabase : ScriptableObject
{
    public List<string> tips = new List<string>();

    /// <summary>
    /// The translation of one tip picked at random; empty when there is none.
    /// </summary>
    public string GetRandomTip()
    {
        if (tips == null || tips.Count == 0)
        {
            return string.Empty;
        }

        string term = tips[Random.Range(0, tips.Count)];
        return LocalizationManager.GetTranslation(string.Empty, term, string.Empty);
    }
}
