/*
 * Writes a level's results into the score panel. Fill shows saved bests for a completed level,
 * creating and attaching an empty stats record when none exists. FillEnding compares the finished
 * run with the saved record and marks seals earned for the first time with a pulsing "!". It then
 * merges saved bests into the run's record, shows the run, merges the saved seals, saves, and
 * reports achievements. ShowStats writes each optional label and colours each seal red when held
 * and grey otherwise.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScorePanel : MonoBehaviour
{
	public TextMeshProUGUI levelTitle;

	public TextMeshProUGUI hostilesKilled;

	public TextMeshProUGUI deadBodiesFound;

	public TextMeshProUGUI suspicionsRaised;

	public TextMeshProUGUI timesDetected;

	public TextMeshProUGUI collectiblesFound;

	public TextMeshProUGUI completionTime;

	public Image yurei_img;

	public Image kami_img;

	public Image shinigami_img;

	public TextMeshProUGUI yurei_new;

	public TextMeshProUGUI kami_new;

	public TextMeshProUGUI shinigami_new;

	public TextMeshProUGUI yurei_text;

	public TextMeshProUGUI kami_text;

	public TextMeshProUGUI shinigami_text;

	public TextMeshProUGUI txtScore;

	public TextMeshProUGUI txtRank;

	public Image chapterImage;

	private GameManager gm;

	private void Awake()
	{
		this.gm = MonoSingleton<GameManager>.instance;
	}

	public void Fill(MySceneData sceneData, GameData.LevelStats levelStats)
	{
		this.levelTitle.text = sceneData.GetTranslatedName();
		if (this.chapterImage != null && sceneData.screenshot != null)
		{
			this.chapterImage.sprite = sceneData.screenshot;
		}
		if (levelStats == null)
		{
			// The new record is stored back on sceneData, so later reads of sceneData.levelStats
			// see the same object.
			levelStats = new GameData.LevelStats(sceneData.sceneName);
			sceneData.levelStats = levelStats;
		}
		if (levelStats != null && levelStats.completed)
		{
			this.ShowStats(levelStats, true);
		}
	}

	public void FillEnding(MySceneData sceneData)
	{
		if (this.gm == null)
		{
			this.gm = MonoSingleton<GameManager>.instance;
		}
		GameData.LevelStats levelStats = sceneData.levelStats;
		// The result is null when the level has no saved record; then any seal in this run counts
		// as new.
		GameData.LevelStats savedStats = this.gm.data.save.gameStats.GetLevelStats(levelStats.levelName);
		bool newYurei = false;
		bool newKami = false;
		bool newShinigami = false;
		// A seal is new only when this run holds it and the saved record did not.
		if ((savedStats == null && levelStats.seal_yurei) || (savedStats != null && !savedStats.seal_yurei && levelStats.seal_yurei))
		{
			newYurei = true;
		}
		if ((savedStats == null && levelStats.seal_kami) || (savedStats != null && !savedStats.seal_kami && levelStats.seal_kami))
		{
			newKami = true;
		}
		if ((savedStats == null && levelStats.seal_oni) || (savedStats != null && !savedStats.seal_oni && levelStats.seal_oni))
		{
			newShinigami = true;
		}
		if (newYurei)
		{
			this.yurei_new.text = "!";
			this.yurei_new.DOFade(1f, 1f);
			// The -1 loop count with Yoyo makes the pulse between the current scale and 1.5 repeat
			// without end.
			this.yurei_new.transform.DOScale(1.5f, 1f).SetLoops(-1, LoopType.Yoyo);
		}
		if (newKami)
		{
			this.kami_new.text = "!";
			this.kami_new.DOFade(1f, 1f);
			this.kami_new.transform.DOScale(1.5f, 1f).SetLoops(-1, LoopType.Yoyo);
		}
		if (newShinigami)
		{
			this.shinigami_new.text = "!";
			this.shinigami_new.DOFade(1f, 1f);
			this.shinigami_new.transform.DOScale(1.5f, 1f).SetLoops(-1, LoopType.Yoyo);
		}
		// Keeps the better of saved and run: a lower time, a larger rank value and a higher score.
		// Example: saved best time 120 with a run best of 150 leaves 120.
		if (savedStats != null && savedStats.bestCompletionTime < levelStats.bestCompletionTime)
		{
			levelStats.bestCompletionTime = savedStats.bestCompletionTime;
		}
		if (savedStats != null && savedStats.bestRank > levelStats.bestRank)
		{
			levelStats.bestRank = savedStats.bestRank;
		}
		if (savedStats != null && savedStats.bestScore > levelStats.bestScore)
		{
			levelStats.bestScore = savedStats.bestScore;
		}
		this.levelTitle.text = sceneData.GetTranslatedName();
		// Runs before the saved seals are merged below, so the panel shows only this run's seals
		// while the stored record gets the union.
		this.ShowStats(levelStats, false);
		if (savedStats != null)
		{
			if (savedStats.seal_kami)
			{
				levelStats.seal_kami = true;
			}
			if (savedStats.seal_oni)
			{
				levelStats.seal_oni = true;
			}
			if (savedStats.seal_yurei)
			{
				levelStats.seal_yurei = true;
			}
		}
		// The merged record is written and continueLevel is marked completed before SaveGameData.
		// Achievements are checked only after the save.
		this.gm.data.save.gameStats.SetLevelStats(levelStats);
		this.gm.data.save.gameStats.continueLevel.completed = true;
		this.gm.data.SaveGameData();
		this.gm.data.save.gameStats.AchievementsLevelState(sceneData, levelStats);
	}

	private void ShowStats(GameData.LevelStats levelStats, bool showBest)
	{
		// The implicit bool test skips labels that are unassigned or destroyed. The seal images
		// and texts below are used without a check, so they must be assigned.
		if (this.hostilesKilled)
		{
			this.hostilesKilled.text = string.Concat(new string[]
			{
				levelStats.hostilesKilled.ToString(),
				"/",
				levelStats.totalHostiles.ToString()
			});
		}
		if (this.deadBodiesFound)
		{
			this.deadBodiesFound.text = levelStats.bodiesFound.ToString();
		}
		if (this.suspicionsRaised)
		{
			this.suspicionsRaised.text = levelStats.suspicionsRaised.ToString();
		}
		if (this.timesDetected)
		{
			this.timesDetected.text = levelStats.timesDetected.ToString();
		}
		if (this.collectiblesFound)
		{
			this.collectiblesFound.text = levelStats.scrollsFound.ToString() + "/" + levelStats.totalScrolls.ToString();
		}
		if (levelStats.seal_yurei)
		{
			// An earned seal changes only its image colour; the text colour is left as it is.
			this.yurei_img.color = Color.red;
		}
		else
		{
			this.yurei_img.color = Color.grey;
			this.yurei_text.color = Color.grey;
		}
		if (levelStats.seal_kami)
		{
			this.kami_img.color = Color.red;
		}
		else
		{
			this.kami_img.color = Color.grey;
			this.kami_text.color = Color.grey;
		}
		if (levelStats.seal_oni)
		{
			this.shinigami_img.color = Color.red;
		}
		else
		{
			this.shinigami_img.color = Color.grey;
			this.shinigami_text.color = Color.grey;
		}
		if (this.txtScore)
		{
			if (showBest)
			{
				this.txtScore.text = levelStats.bestScore.ToString();
			}
			else
			{
				this.txtScore.text = levelStats.levelScore.ToString();
			}
		}
		if (this.txtRank)
		{
			if (showBest)
			{
				this.txtRank.text = levelStats.RankToString(levelStats.bestRank);
			}
			else
			{
				this.txtRank.text = levelStats.RankToString(levelStats.rank);
			}
		}
		if (this.completionTime)
		{
			if (showBest)
			{
				// Times are truncated to whole seconds before formatting.
				this.completionTime.text = GARRINO.SecondsToTime((int)levelStats.bestCompletionTime);
			}
			else
			{
				this.completionTime.text = GARRINO.SecondsToTime((int)levelStats.completionTime);
			}
		}
	}
}
