/*
 * Fills a chapter summary panel from a scene's data and saved stats, and shows placeholders when
 * no stats exist.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ChapterPanel : MonoBehaviour {

	public TextMeshProUGUI levelTitle;
	public Image yurei;
	public Image kami;
	public Image oni;
	public Image chapterImage;
	public GameObject summary;

	public TextMeshProUGUI rank;
	public TextMeshProUGUI scrolls;

	/// <summary>
	/// Returns whether the level is completed. Title and screenshot are set first, so the no-stats
	/// path, which returns false, still shows them, but the summary object is activated only when
	/// stats exist.
	/// </summary>
	public bool Fill( MySceneData sceneData, GameData.LevelStats levelStats ) {
			
			levelTitle.text = sceneData.GetTranslatedTitle();

			if(sceneData.screenshot != null)
			{
				chapterImage.sprite = sceneData.screenshot;
			}
			
				

			if(levelStats == null)
			{
				FillWithoutStats();
				return false;
			}

			rank.text = levelStats.RankToString(levelStats.bestRank);

			string finalScrollQuery = levelStats.scrollsFound + "/" + levelStats.totalScrolls;

			scrolls.text = finalScrollQuery;
			
			// Each seal icon is white when earned and grey otherwise.
			if(levelStats.seal_yurei == true){
				yurei.color = Color.white;
			}else{
				yurei.color = Color.grey;
			}

			if(levelStats.seal_oni == true){
				oni.color = Color.white;
			}else{
				oni.color = Color.grey;
			}

			if(levelStats.seal_kami == true){
				kami.color = Color.white;
			}else{
				kami.color = Color.grey;
			}

        summary.SetActive( true );

        return levelStats.completed;

	}

	public void FillWithoutStats(){
		rank.text = "?";
		scrolls.text = "0/?";

		yurei.color = Color.grey;
		oni.color = Color.grey;
		kami.color = Color.grey;
	}
}
