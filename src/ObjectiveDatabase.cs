using System;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

/// <summary>
/// The objectives a level can set, each with the localization term of its text.
/// </summary>
public class ObjectiveDatabase : ScriptableObject
{
    /// <summary>
    /// Stored as ints by the scenes, so members keep their place.
    /// </summary>
    public enum ObjectiveID
    {
        NONE,
        DEFAULT,
        DEFEAT_YAMI,
    }

    [Serializable]
    public class ObjectiveData
    {
        public ObjectiveID id;
        /// <summary>
        /// Localization term of the objective's text.
        /// </summary>
        public string textID = string.Empty;
        /// <summary>
        /// Shown when the term has no translation.
        /// </summary>
        public string text = string.Empty;

        public string GetTranslatedText()
        {
            return LocalizationManager.GetTranslation(string.Empty, textID, text);
        }
    }

    public List<ObjectiveData> Data = new List<ObjectiveData>();

    /// <summary>
    /// The first entry with that id; null when none matches.
    /// </summary>
    public ObjectiveData GetObjective(ObjectiveID id)
    {
        for (int i = 0; i < Data.Count; i++)
        {
            if (Data[i].id == id)
            {
                return Data[i];
            }
        }

        return null;
    }
}
