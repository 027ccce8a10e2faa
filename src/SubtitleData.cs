using System;

/// <summary>
/// One subtitle: the line's localization ID, its text and how long it stays on screen.
/// </summary>
[Serializable]
public class SubtitleData
{
    public string ID;
    public string text;
    public float duration;
}
