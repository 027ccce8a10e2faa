/*
 * Stores popup definitions in a ScriptableObject and resolves their text through I2 localization
 * terms prefixed with LocId.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using I2.Loc;

public class PopUpDatabase : ScriptableObject
{
    [Serializable]
    public class PopUpMessage
    {
        public UIEventPopup.TypeEventPopup popUpType;
        public UIEventPopup.TypeActionTrigger typeActionTrigger;
        public string textMessage = string.Empty;
        public string textButton = string.Empty;
        public string GetTranslatedMessage()
        {
            // The three confirmation types share the ARE_YOU_SURE term; every other type looks up
            // its own enum member name after LocId.
            if(popUpType == UIEventPopup.TypeEventPopup.AreYouSureQuit ||
                popUpType == UIEventPopup.TypeEventPopup.AreYouSureRestart || popUpType == UIEventPopup.TypeEventPopup.AreYouSurMenu)
            {
                return LocalizationManager.GetTranslation(PopUpDatabase.LocId, "ARE_YOU_SURE", string.Empty);
            }
            return LocalizationManager.GetTranslation(PopUpDatabase.LocId, popUpType.ToString());
        }

        public string GetTranslatedButtonText()
        {
            // Uses the fixed OK key with textButton passed alongside, whatever popUpType is.
            return LocalizationManager.GetTranslation(PopUpDatabase.LocId, "OK", textButton);
        }
    }

    public List<PopUpMessage> Data;

    public static string LocId = "POPUPEVENT/";

    /// <summary>
    /// Returns the first entry whose popUpType matches, or null when none does.
    /// </summary>
    public PopUpMessage GetMessage(UIEventPopup.TypeEventPopup type)
    {
        PopUpMessage _result = null;

        for (int i = 0; i < Data.Count; i++)
        {
            PopUpMessage _itt = Data[i];

            if (_itt.popUpType == type)
            {
                _result = _itt;
                break;
            }
        }

        return _result;
    }

}
