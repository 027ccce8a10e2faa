/*
 * Maps designer-filled lists of keyboard keys, mouse buttons and InControl control types to
 * display names and sprites, and answers lookups against them. Each lookup scans its list in order
 * and takes the first match, so a later duplicate entry is never reached. Name getters fall back
 * to the enum's own name when there is no entry or its name is empty; sprite getters return null
 * in that case. The static SetSprites chooses among sprites the caller has already looked up,
 * according to the GameManager's current controller type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using InControl;

/// <summary>
/// The names and icons shown for the inputs: keyboard keys, mouse buttons and pad controls (one
/// icon per pad family: Xbox, PS4, Steam). sprMissing stands for a pad control without icon.
/// An input that is not listed is named by its enum name and has no icon.
/// </summary>
public class InputDatabase : ScriptableObject
{
    #region CLASSES

    /// <summary>
    /// Serializable so the lists can be edited in the asset's inspector.
    /// </summary>
    [Serializable]
    public class KeyIcon
    {
        public Key key;
        public string name;
        public Sprite sprite;
    }

    [Serializable]
    public class MouseIcon
    {
        public Mouse mouse;
        public string name;
        public Sprite sprite;
    }

    [Serializable]
    public class ControlIcon
    {
        public InputControlType control;
        public string name;
        /// <summary>
        /// One sprite per pad family; any of them may be left null.
        /// </summary>
        public Sprite xboxSprite;
        public Sprite ps4Sprite;
        public Sprite steamSprite;
    }

    #endregion

    #region PUBLIC_VARIABLES

    public List<KeyIcon> keys = new List<KeyIcon>();
    public List<MouseIcon> mouseButtons = new List<MouseIcon>();
    public List<ControlIcon> controls = new List<ControlIcon>();

    public Sprite sprMissing;

    #endregion

    #region LOOKUPS

    /// <summary>
    /// A linear search where the first match wins; returns null when the key has no entry.
    /// FindMouse and FindControl work the same way.
    /// </summary>
    KeyIcon FindKey(Key key)
    {
        for (int i = 0; i < keys.Count; i++)
        {
            if (keys[i].key == key)
            {
                return keys[i];
            }
        }
        return null;
    }

    MouseIcon FindMouse(Mouse mouse)
    {
        for (int i = 0; i < mouseButtons.Count; i++)
        {
            if (mouseButtons[i].mouse == mouse)
            {
                return mouseButtons[i];
            }
        }
        return null;
    }

    ControlIcon FindControl(InputControlType control)
    {
        for (int i = 0; i < controls.Count; i++)
        {
            if (controls[i].control == control)
            {
                return controls[i];
            }
        }
        return null;
    }

    #endregion

    #region NAMES

    public string GetKeyName(Key key)
    {
        KeyIcon k = FindKey(key);
        // An entry with an empty name counts as unnamed, so the enum name is used; a Key with no
        // entry shows its ToString text.
        return (k != null && !string.IsNullOrEmpty(k.name)) ? k.name : key.ToString();
    }

    public string GetMouseKeyName(Mouse mouse)
    {
        MouseIcon m = FindMouse(mouse);
        return (m != null && !string.IsNullOrEmpty(m.name)) ? m.name : mouse.ToString();
    }

    public string GetInputControlTypeName(InputControlType control)
    {
        ControlIcon c = FindControl(control);
        return (c != null && !string.IsNullOrEmpty(c.name)) ? c.name : control.ToString();
    }

    #endregion

    #region SPRITES

    public Sprite GetKeySprite(Key key)
    {
        KeyIcon k = FindKey(key);
        // Returns null when there is no entry and also when the entry's sprite is unset; the pad
        // getters below do the same per family.
        return k != null ? k.sprite : null;
    }

    public Sprite GetMouseSprite(Mouse mouse)
    {
        MouseIcon m = FindMouse(mouse);
        return m != null ? m.sprite : null;
    }

    public Sprite GetXboxSprite(InputControlType control)
    {
        ControlIcon c = FindControl(control);
        return c != null ? c.xboxSprite : null;
    }

    public Sprite GetPS4Sprite(InputControlType control)
    {
        ControlIcon c = FindControl(control);
        return c != null ? c.ps4Sprite : null;
    }

    public Sprite GetSteamSprite(InputControlType control)
    {
        ControlIcon c = FindControl(control);
        return c != null ? c.steamSprite : null;
    }

    /// <summary>
    /// Shows on img the icon of the controller in use; no icon hides img. A keyboard key without
    /// icon is written on txt instead.
    /// </summary>
    public static void SetSprites(Sprite sprKeyBoard, Sprite sprXbox, Sprite sprPlaystation, Sprite sprSteam, string strKey, ref Image img, ref Text txt)
    {
        // The ref parameters are only read; the method changes properties of the objects they
        // point to, never which objects they are.
        Sprite sprite;
        bool keyboard = false;

        // Any controller type other than PS, Steam and XBOX counts as the keyboard.
        switch (MonoSingleton<GameManager>.instance.controllerType)
        {
            case GameManager.CONTROLLER_TYPE.PS:
                sprite = sprPlaystation;
                break;
            case GameManager.CONTROLLER_TYPE.Steam:
                sprite = sprSteam;
                break;
            case GameManager.CONTROLLER_TYPE.XBOX:
                sprite = sprXbox;
                break;
            default:
                sprite = sprKeyBoard;
                keyboard = true;
                break;
        }

        if (img != null)
        {
            img.sprite = sprite;
            // Hides the image when there is no sprite, since an Image with a null sprite would
            // otherwise draw a plain rectangle.
            img.enabled = sprite != null;
        }

        if (txt != null)
        {
            // The text shows strKey only for a keyboard key with no icon; every other case clears
            // it. A pad control with no sprite therefore shows neither an icon nor text.
            txt.text = (keyboard && sprite == null) ? strKey : string.Empty;
        }
    }

    #endregion
}
