/*
 * Describes one scripted conversation as an ordered list of lines, each carrying a speaker index,
 * timing, emotion, pose and voice-over selections, and turns a line's voice-over selections into
 * AudioManager event paths. Helpers move lines within the list by swapping neighbours, finding
 * positions with IndexOf. PostAudioEvent is the entry point for playback: it picks the category to
 * voice and hands long or combined lengths to PostAudioLength. Event paths are built from enum
 * member names, so renaming a member changes which audio event is posted.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ConversationData {
  /// <summary>
  /// Orders conversations by ascending id; ConversationSet.AddNewItem passes it to List.Sort after
  /// each addition.
  /// </summary>
  public static int CompareId(ConversationData c1, ConversationData c2)
  {
    return c1.id.CompareTo(c2.id);
  }
  [System.Serializable]
  public class D_Line {
    public int speaker;
    public string lineId;
    public float duration = 4.0f;
    public float textDuration = 4.0f;
    public string LevelEditorSubtitleString = string.Empty;
    public BlendShapesScript.EMOTION emotion;
    public AudioVODatabase.DIALOG_AUDIO_REACTION audioReaction;
    public AudioVODatabase.DIALOG_AUDIO_WORD audioWord;
    public AudioVODatabase.DIALOG_AUDIO_NAME audioName;
    public AudioVODatabase.DIALOG_AUDIO_AUTHOR audioAuthor;
    public AudioVODatabase.DIALOG_AUDIO_LENGTH audioLength;
    public string audioSpecific;
    public Yamiko.YAMIKO_POSE yamikoPose;

    /// <summary>
    /// Channels are written on a 0–255 scale and divided by 255 to get Unity's 0–1 range, with full
    /// alpha. ARAGAMI and any author without its own branch fall back to white.
    /// </summary>
    public static Color GetAuthorColor(AudioVODatabase.DIALOG_AUDIO_AUTHOR author)
    {
        if(author == AudioVODatabase.DIALOG_AUDIO_AUTHOR.ARAGAMI)
            return Color.white;
        if(author == AudioVODatabase.DIALOG_AUDIO_AUTHOR.YAMIKO)
            return new Color (86f / 255f, 234f / 255f, 255f / 255f, 255f / 255f);
        if(author == AudioVODatabase.DIALOG_AUDIO_AUTHOR.WARRIORONE)
            return new Color (255f / 255f, 255f / 255f, 165f / 255f, 255f / 255f);
        if(author == AudioVODatabase.DIALOG_AUDIO_AUTHOR.WARRIORTWO)
            return new Color (255f / 255f, 255f / 255f, 145f / 255f, 255f / 255f);
        if(author == AudioVODatabase.DIALOG_AUDIO_AUTHOR.HIKARU)
            return new Color (255f / 255f, 149f / 255f, 86f / 255f, 255f / 255f);
        return Color.white;
    }
  }

  public int id;
  public int conversation;
  public string name = "New Conversation";
  public int speakers = 2;
  public List<D_Line> lines = new List<D_Line>();

  public void LineUp(D_Line line) {

  }

  /// <summary>
  /// D_Line does not override Equals, so IndexOf matches by reference and a different instance with
  /// the same content gives -1.
  /// </summary>
  public int GetItemPosition(D_Line item) {
    return lines.IndexOf(item);
  }

  /// <summary>
  /// Returns -1 both for the first line and for a line not in the list, since IndexOf's -1 also
  /// fails the a &gt; 0 test.
  /// </summary>
  public int GetPreviousPosition(D_Line item) {
    int a = GetItemPosition(item);
    if (a > 0) {
      return a-1;
    }
    return -1;
  }
  
  /// <summary>
  /// Returns -1 for the last line. A line not in the list gives a = -1, which passes the test
  /// whenever the list is non-empty, so callers are expected to pass a line that is present.
  /// </summary>
  public int GetNextPosition(D_Line item) {
    int a = GetItemPosition(item);
    if (a < lines.Count-1) {
      return a+1;
    }
    return -1;
  }
  
  /// <summary>
  /// Moves the line one slot toward the front; lists with fewer than two lines and the first line
  /// are left alone. Example: [A, B, C] with B gives a = 1, b = 0 and yields [B, A, C].
  /// </summary>
  public void SwapLeft(D_Line item)
  {
    if (lines.Count == 0)
      return;

    if (lines.Count == 1)
      return;
    int a = GetItemPosition(item);
    int b = GetPreviousPosition(item);
    if (b == -1)
    {
      return;
    }
    Swap(a, b);
  }
  
  /// <summary>
  /// Mirror of SwapLeft toward the end of the list; the last line stays put because GetNextPosition
  /// returns -1 for it.
  /// </summary>
  public void SwapRight(D_Line item)
  {
    if (lines.Count == 0)
      return;

    if (lines.Count == 1)
      return;
    int a = GetItemPosition(item);
    int b = GetNextPosition(item);
    if (b == -1)
    {
      return;
    }
    Swap(a, b);
  }

  /// <summary>
  /// Exchanges two entries in place; both indices must be within lines or the List indexer throws.
  /// </summary>
  public void Swap(int indexA, int indexB)
  {
    D_Line tmp = lines[indexA];
    lines[indexA] = lines[indexB];
    lines[indexB] = tmp;
  }    


  /// <summary>
  /// Linear scan returning the first line whose lineId matches; on no match it logs an error and
  /// returns null, so callers must handle null.
  /// </summary>
  public D_Line GetItemById(string id) {
    for (int i=0; i<lines.Count; i++) {
      if (lines[i].lineId == id) {
        return lines[i];
      }
    }
    Debug.LogError("Error, line not found");
    return null;
  }

  public D_Line GetRandomLine()
  {
    if (lines.Count == 0)
    {
        Debug.LogError("Error! Enemy Comments vacio! " + name);
        return null;
    }
    // Random.Range with int arguments excludes the upper bound, so the index runs from 0 to Count
    // - 1.
    return lines[Random.Range(0, lines.Count)];
  }

  /// <summary>
  /// Posts audioSpecific first whenever it is set, even when no author is chosen; the enum-based
  /// events below need an author other than NONE. Only one category is voiced here, tried in the
  /// order word, name, reaction.
  /// </summary>
  public static void PostAudioEvent(D_Line currentLine, GameObject _go)
  {
      string wordAudio = ((AudioVODatabase.DIALOG_AUDIO_WORD)currentLine.audioWord).ToString();
      string reactionAudio = ((AudioVODatabase.DIALOG_AUDIO_REACTION)currentLine.audioReaction).ToString();
      string saynameAudio = ((AudioVODatabase.DIALOG_AUDIO_NAME)currentLine.audioName).ToString();
      string author = ((AudioVODatabase.DIALOG_AUDIO_AUTHOR)currentLine.audioAuthor).ToString();

      // LONG and BOTH both route to PostAudioLength, which returns before this method's debug log;
      // any other length posts the short event directly.
      bool isLong = false;
      bool bothShortAndLong = false;
      if (currentLine.audioLength == AudioVODatabase.DIALOG_AUDIO_LENGTH.BOTH)
      {
          bothShortAndLong = true;
      }
      if (currentLine.audioLength == AudioVODatabase.DIALOG_AUDIO_LENGTH.LONG)
      {
          isLong = true;
      }
      if (!string.IsNullOrEmpty(currentLine.audioSpecific))
      {
        MonoSingleton<AudioManager>.instance.PostEvent(currentLine.audioSpecific, _go);
      }

      if (currentLine.audioAuthor == AudioVODatabase.DIALOG_AUDIO_AUTHOR.NONE)
          return;

      // Short path example: author YAMIKO with a word member W posts "VO/Dialog/YAMIKO/Words/W";
      // the name and reaction branches build the same shape under /Names/ and /Reaction/.
      if (currentLine.audioWord != AudioVODatabase.DIALOG_AUDIO_WORD.NONE)
      {
          if (isLong || bothShortAndLong)
          {
              PostAudioLength(currentLine, author, wordAudio, bothShortAndLong, _go);
              return;
          }
          else
          {
              if (!isLong || !bothShortAndLong)
                  MonoSingleton<AudioManager>.instance.PostEvent("VO/Dialog/" + author + "/Words/" + wordAudio, _go);
          }
          if (MonoSingleton<AudioManager>.instance.m_debugCinematicDialogue)
              Debug.Log("Audio Author =  " + author + "   Audio Words  =  " + wordAudio);
      }
      else if (currentLine.audioName != AudioVODatabase.DIALOG_AUDIO_NAME.NONE)
      {
          if (isLong || bothShortAndLong)
          {
              PostAudioLength(currentLine, author, saynameAudio, bothShortAndLong, _go);
              return;
          }
          else
          {
              if (!isLong || !bothShortAndLong)
                  MonoSingleton<AudioManager>.instance.PostEvent("VO/Dialog/" + author + "/Names/" + saynameAudio, _go);
          }
          if (MonoSingleton<AudioManager>.instance.m_debugCinematicDialogue)
              Debug.Log("Audio Author =  " + author + "   Audio SayName  =  " + saynameAudio);
      }
      else if (currentLine.audioReaction != AudioVODatabase.DIALOG_AUDIO_REACTION.NONE)
      {
          if (isLong || bothShortAndLong)
          {
              PostAudioLength(currentLine, author, reactionAudio, bothShortAndLong, _go);
              return;
          }
          else
          {
              if (!isLong || !bothShortAndLong)
                  MonoSingleton<AudioManager>.instance.PostEvent("VO/Dialog/" + author + "/Reaction/" + reactionAudio, _go);
          }
          if (MonoSingleton<AudioManager>.instance.m_debugCinematicDialogue)
              Debug.Log("Audio Author =  " + author + "   Audio Reaction  =  " + reactionAudio);
      }
  }

  /// <summary>
  /// _audioEvent is the member name of the category the caller picked. For LONG, every category
  /// that is set gets its Long variant posted, so a line with a word and a reaction posts two
  /// events. Names and reactions use their own member names rather than _audioEvent.
  /// </summary>
  public static void PostAudioLength(D_Line currentLine, string _owner, string _audioEvent, bool _bothShortAndLong, GameObject _go)
  {
      if (!_bothShortAndLong)
      {
          if (currentLine.audioWord != AudioVODatabase.DIALOG_AUDIO_WORD.NONE)
          {
              MonoSingleton<AudioManager>.instance.PostEvent("VO/Dialog/" + _owner + "/Words/" + "Long" + "/" + _audioEvent, _go);
          }
          if (currentLine.audioName != AudioVODatabase.DIALOG_AUDIO_NAME.NONE)
          {
              MonoSingleton<AudioManager>.instance.PostEvent("VO/Dialog/" + _owner + "/Names/" + "Long" + "/" + currentLine.audioName.ToString(), _go);
          }
          if (currentLine.audioReaction != AudioVODatabase.DIALOG_AUDIO_REACTION.NONE)
          {
              MonoSingleton<AudioManager>.instance.PostEvent("VO/Dialog/" + _owner + "/Reaction/" + "Long" + "/" + currentLine.audioReaction.ToString(), _go);
          }
          if (MonoSingleton<AudioManager>.instance.m_debugCinematicDialogue)
              Debug.Log("Audio Author =  " + _owner + "   Audio Event=  " + _audioEvent + "Long");
          return;
      }
      // BOTH mixes short events with long ones. Example: word and reaction set, name NONE: the
      // first two blocks are skipped, the third posts the short Words event, skips the short
      // Reaction event because a word exists, then posts the Long Reaction event with the extra 1f
      // argument.
      if (_bothShortAndLong)
      {
          // Word alone: only the short word event is posted, with no long counterpart.
          if (currentLine.audioWord != AudioVODatabase.DIALOG_AUDIO_WORD.NONE && currentLine.audioReaction == AudioVODatabase.DIALOG_AUDIO_REACTION.NONE && currentLine.audioName == AudioVODatabase.DIALOG_AUDIO_NAME.NONE)
          {
              MonoSingleton<AudioManager>.instance.PostEvent("VO/Dialog/" + _owner + "/Words/" + _audioEvent, _go);
              if (MonoSingleton<AudioManager>.instance.m_debugCinematicDialogue)
                  Debug.Log("Audio Author =  " + _owner + "   Audio Words  =  " + _audioEvent + "bothShortAndLong");
          }
          // Name without reaction: the word, when set, is posted first and the name follows with
          // the extra 1f argument; a name on its own is posted without it.
          if (currentLine.audioName != AudioVODatabase.DIALOG_AUDIO_NAME.NONE && currentLine.audioReaction == AudioVODatabase.DIALOG_AUDIO_REACTION.NONE)
          {
              if (currentLine.audioWord != AudioVODatabase.DIALOG_AUDIO_WORD.NONE)
              {
                  MonoSingleton<AudioManager>.instance.PostEvent("VO/Dialog/" + _owner + "/Words/" + currentLine.audioWord.ToString(), _go);
                  MonoSingleton<AudioManager>.instance.PostEvent("VO/Dialog/" + _owner + "/Names/" + currentLine.audioName.ToString(), _go, 1f);
              }
              if (currentLine.audioWord == AudioVODatabase.DIALOG_AUDIO_WORD.NONE)
              {
                  MonoSingleton<AudioManager>.instance.PostEvent("VO/Dialog/" + _owner + "/Names/" + currentLine.audioName.ToString(), _go); 
              }
              if (MonoSingleton<AudioManager>.instance.m_debugCinematicDialogue)
                  Debug.Log("Audio Author =  " + _owner + "   Audio Name  =  " + _audioEvent + "bothShortAndLong");
          }
          // The short reaction is posted only when neither word nor name is set, but the Long
          // reaction at the end of this block is posted in every case.
          if (currentLine.audioReaction != AudioVODatabase.DIALOG_AUDIO_REACTION.NONE)
          {
              if (currentLine.audioName != AudioVODatabase.DIALOG_AUDIO_NAME.NONE)
              {
                  MonoSingleton<AudioManager>.instance.PostEvent("VO/Dialog/" + _owner + "/Names/" + currentLine.audioName.ToString(), _go);
              }
              if (currentLine.audioWord != AudioVODatabase.DIALOG_AUDIO_WORD.NONE)
              {
                  MonoSingleton<AudioManager>.instance.PostEvent("VO/Dialog/" + _owner + "/Words/" + currentLine.audioWord.ToString(), _go);
              }
              if (currentLine.audioWord == AudioVODatabase.DIALOG_AUDIO_WORD.NONE && currentLine.audioName == AudioVODatabase.DIALOG_AUDIO_NAME.NONE)
              {
                  MonoSingleton<AudioManager>.instance.PostEvent("VO/Dialog/" + _owner + "/Reaction/" + currentLine.audioReaction.ToString(), _go);
              }
              MonoSingleton<AudioManager>.instance.PostEvent("VO/Dialog/" + _owner + "/Reaction/" + "Long" + "/" + currentLine.audioReaction.ToString(), _go, 1f);
              if (MonoSingleton<AudioManager>.instance.m_debugCinematicDialogue)
                  Debug.Log("Audio Author =  " + _owner + "   Audio Reaction =  " + _audioEvent + "bothShortAndLong");
          }
          return;
      }
  }
}
