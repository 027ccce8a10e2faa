using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

/// <summary>
/// On-screen event messages: one text slot per screen corner (objectives, skill points, credits)
/// and a score line for the points won or lost ("+100 Stealth Kill", "-500 Alert Triggered").
/// Each message fades in, stays for its duration and fades out; a new message in a slot replaces
/// the one showing there.
/// </summary>
public class UIEventMessage : MonoBehaviour
{
	/// Screen corner of a message. TriggerCredits picks positions by number, 0 to 3.
	public enum EVENT_POSITION
	{
		TOP_LEFT,
		TOP_RIGHT,
		BOTTOM_LEFT,
		BOTTOM_RIGHT
	}

	[Header("Messages")]
	/// One text per EVENT_POSITION, in the enum's order.
	public TextMeshProUGUI[] messageTexts;
	public float messageFadeTime = 0.5f;

	[Header("Score")]
	public TextMeshProUGUI scoreText;
	public TextMeshProUGUI scoreReasonText;

	#region Messages

	/// <summary>
	/// Shows text at pos for duration seconds.
	/// </summary>
	public void TriggerMessage(EVENT_POSITION pos, string text, float duration)
	{
		TextMeshProUGUI t = messageTexts[(int)pos];
		string id = MessageId(pos);

		DOTween.Kill(id);
		t.text = text;
		SetAlpha(t, 0f);

		Sequence seq = DOTween.Sequence();
		seq.Append(t.DOFade(1f, messageFadeTime));
		seq.AppendInterval(duration);
		seq.Append(t.DOFade(0f, messageFadeTime));
		seq.SetId(id);
	}

	/// <summary>
	/// Removes the message at pos at once.
	/// </summary>
	public void Clear(EVENT_POSITION pos)
	{
		DOTween.Kill(MessageId(pos));
		TextMeshProUGUI t = messageTexts[(int)pos];
		SetAlpha(t, 0f);
		t.text = string.Empty;
	}

	string MessageId(EVENT_POSITION pos)
	{
		return "EventMessage" + GetInstanceID() + pos;
	}

	#endregion

	#region Score

	/// <summary>
	/// Shows the score change and its reason: fades in over fadeInTime, stays for duration seconds
	/// and fades out over fadeOutTime.
	/// </summary>
	public void TriggerScoreMessage(string score, string reason, float duration, float fadeOutTime, float fadeInTime)
	{
		string id = ScoreId();

		DOTween.Kill(id);
		scoreText.text = score;
		scoreReasonText.text = reason;
		SetAlpha(scoreText, 0f);
		SetAlpha(scoreReasonText, 0f);

		Sequence seq = DOTween.Sequence();
		seq.Append(scoreText.DOFade(1f, fadeInTime));
		seq.Insert(0f, scoreReasonText.DOFade(1f, fadeInTime));
		seq.AppendInterval(duration);
		float fadeOutStart = fadeInTime + duration;
		seq.Insert(fadeOutStart, scoreText.DOFade(0f, fadeOutTime));
		seq.Insert(fadeOutStart, scoreReasonText.DOFade(0f, fadeOutTime));
		seq.SetId(id);
	}

	/// <summary>
	/// Removes the score line at once (used when the level restarts from a checkpoint).
	/// </summary>
	public void ClearScore()
	{
		DOTween.Kill(ScoreId());
		SetAlpha(scoreText, 0f);
		SetAlpha(scoreReasonText, 0f);
		scoreText.text = string.Empty;
		scoreReasonText.text = string.Empty;
	}

	string ScoreId()
	{
		return "EventScore" + GetInstanceID();
	}

	#endregion

	static void SetAlpha(Graphic g, float alpha)
	{
		Color c = g.color;
		c.a = alpha;
		g.color = c;
	}
}
