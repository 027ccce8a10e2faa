/*
 * Plays subtitle lines one at a time under a priority scheme. AddConversation and AddLine drop a
 * request when UI is disabled, during a cinematic or dialog unless forced, or when its priority is
 * below the current one. An accepted request clears whatever was queued before enqueuing. Update
 * dequeues each line, shows its translated or editor text in the author's colour, posts its audio
 * and tells the AI blackboard who speaks, then blanks the text after textDuration and ends the
 * line after duration. An empty queue resets the priority to NONE.
 */
using I2.Loc;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class SubtitleScript : MonoBehaviour
{
	/// <summary>
	/// Compared as ints: a higher value blocks lower ones, and an equal value replaces what is
	/// playing.
	/// </summary>
	public enum subPriority
	{
		NONE,
		ENEMY_COMMENT = 2,
		ENEMY_CONVERSATION = 5,
		YAMIKO_COMMENT = 8,
		CINEMATIC_COMMENT = 10
	}

	public float lineTimer;

	public ConversationData.D_Line currentSubtitle;

	public TextMeshProUGUI subtitleText;

	private CanvasGroupTools canvasGroupTools;

	public bool hideSubtitles;

	private GameManager gm;

	public GameObject convObject;

	public GameObject lastSpeaker;

	public SubtitleScript.subPriority currentSubPriority;

	public Queue<ConversationData.D_Line> subtitles = new Queue<ConversationData.D_Line>();

	private void Awake()
	{
		this.canvasGroupTools = base.GetComponent<CanvasGroupTools>();
		this.currentSubPriority = SubtitleScript.subPriority.NONE;
	}

	private void Start()
	{
		this.gm = MonoSingleton<GameManager>.instance;
		this.currentSubtitle = null;
		this.lineTimer = 0f;
	}

	public bool IsConversationActive()
	{
		return this.currentSubtitle != null || this.subtitles.Count != 0;
	}

	private void Update()
	{
		if (this.currentSubtitle != null)
		{
			if (this.gm.gameCinematic)
			{
				// Unscaled time during cinematics keeps lines advancing whatever Time.timeScale
				// is.
				this.lineTimer += Time.unscaledDeltaTime;
			}
			else
			{
				this.lineTimer += Time.deltaTime;
			}
			// Example: textDuration 2 and duration 3 show text for 2 s, leave it blank for 1 s,
			// then free the slot for the next line.
			if (this.lineTimer >= this.currentSubtitle.duration)
			{
				this.DisableSubtitle();
			}
			else if (this.lineTimer >= this.currentSubtitle.textDuration)
			{
				this.subtitleText.text = string.Empty;
			}
			// Menus that stop gameplay force alpha 0, enemy conversations follow hideSubtitles,
			// and every other priority is forced visible.
			if (this.gm.InsideMenuThatStopsGameplay())
			{
				this.canvasGroupTools.SetDesiredAlpha(0f, true, false, 1f);
			}
			else if (this.currentSubPriority == SubtitleScript.subPriority.ENEMY_CONVERSATION)
			{
				if (this.hideSubtitles)
				{
					this.canvasGroupTools.SetDesiredAlpha(0f, false, false, 1f);
				}
				else
				{
					this.canvasGroupTools.SetDesiredAlpha(1f, false, false, 1f);
				}
			}
			else
			{
				this.canvasGroupTools.SetDesiredAlpha(1f, true, false, 1f);
			}
		}
		else if (this.subtitles.Count > 0)
		{
			this.currentSubtitle = this.subtitles.Dequeue();
			this.lineTimer = 0f;
			if (string.IsNullOrEmpty(this.currentSubtitle.LevelEditorSubtitleString))
			{
				this.subtitleText.text = LocalizationManager.GetTranslation(string.Empty, this.currentSubtitle.lineId, string.Empty, true, 0, false, null, null, false);
			}
			else
			{
				this.subtitleText.text = this.currentSubtitle.LevelEditorSubtitleString;
			}
			this.subtitleText.color = ConversationData.D_Line.GetAuthorColor(this.currentSubtitle.audioAuthor);
			ConversationData.PostAudioEvent(this.currentSubtitle, this.convObject);
			if (this.currentSubtitle.audioAuthor == AudioVODatabase.DIALOG_AUDIO_AUTHOR.WARRIORONE)
			{
				// Actor 1 for WARRIORONE, 2 for WARRIORTWO, −1 for anyone else.
				MonoSingleton<aiBlackboard>.instance.SetCurrentConvActor(1);
			}
			else if (this.currentSubtitle.audioAuthor == AudioVODatabase.DIALOG_AUDIO_AUTHOR.WARRIORTWO)
			{
				MonoSingleton<aiBlackboard>.instance.SetCurrentConvActor(2);
			}
			else
			{
				MonoSingleton<aiBlackboard>.instance.SetCurrentConvActor(-1);
			}
		}
		else
		{
			// While idle this runs every frame, so any new request passes the priority check.
			this.currentSubPriority = SubtitleScript.subPriority.NONE;
			MonoSingleton<aiBlackboard>.instance.SetCurrentConvActor(-1);
		}
	}

	public void AddConversation(ConversationData data, SubtitleScript.subPriority priority, bool forceSingle = false, bool forceOverwrite = false)
	{
		if (!MonoSingleton<GameManager>.instance.data.global.enableUI)
		{
			return;
		}
		if (!forceOverwrite && (MonoSingleton<GameManager>.instance.gameCinematic || MonoSingleton<GameManager>.instance.gameDialog))
		{
			return;
		}
		// forceSingle skips the priority check and forceOverwrite skips the cinematic and dialog
		// check. Example: during a YAMIKO_COMMENT (8), an ENEMY_COMMENT (2) is dropped.
		if (!forceSingle && (int)priority < (int)this.currentSubPriority)
		{
			return;
		}
		// Clearing happens before the null check, so null data with enough priority just stops the
		// current subtitles and keeps the priority.
		this.ResetSubtitlesShown();
		if (data == null)
		{
			return;
		}
		this.currentSubPriority = priority;
		for (int i = 0; i < data.lines.Count; i++)
		{
			this.subtitles.Enqueue(data.lines[i]);
		}
	}

	public void AddLine(ConversationData.D_Line line, SubtitleScript.subPriority priority, bool forceSingle = false, bool forceOverwrite = false, GameObject speaker = null)
	{
		if (!MonoSingleton<GameManager>.instance.data.global.enableUI)
		{
			return;
		}
		if (!forceOverwrite && (MonoSingleton<GameManager>.instance.gameCinematic || MonoSingleton<GameManager>.instance.gameDialog))
		{
			return;
		}
		// With these two checks, AddLine ignores priority only when forceOverwrite and forceSingle
		// are both set.
		if (!forceOverwrite && (int)priority < (int)this.currentSubPriority)
		{
			return;
		}
		if (!forceSingle && (int)priority < (int)this.currentSubPriority)
		{
			return;
		}
		this.ResetSubtitlesShown();
		if (line == null)
		{
			return;
		}
		if (speaker != null)
		{
			// Recorded so that StopTalking clears subtitles only for the speaker who was added
			// last.
			this.lastSpeaker = speaker;
		}
		this.currentSubPriority = priority;
		this.subtitles.Enqueue(line);
	}

	public void StopTalking(GameObject s)
	{
		if (this.lastSpeaker == s)
		{
			this.ResetSubtitlesShown();
		}
	}

	public void ResetSubtitlesShown()
	{
		this.DisableSubtitle();
		this.subtitles.Clear();
	}

	public void DisableSubtitle()
	{
		this.currentSubtitle = null;
		this.lineTimer = 0f;
		// Fades out only when nothing is queued, so consecutive lines don't flicker.
		if (this.subtitles.Count == 0)
		{
			this.canvasGroupTools.SetDesiredAlpha(0f, true, false, 1f);
		}
		this.subtitleText.text = string.Empty;
	}

	public void DisableCurrentConversation()
	{
		// Clearing first lets DisableSubtitle see an empty queue and fade out; ResetSubtitlesShown
		// disables first and may skip the fade.
		this.subtitles.Clear();
		this.DisableSubtitle();
	}
}
