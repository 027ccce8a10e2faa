/*
 * Each frame, fades the attached canvas group in during gameplay scenes when UI is enabled and no
 * gameplay-stopping menu is open, and fades it out otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasGameScript : MonoBehaviour
{
    GameManager gm;
    CanvasGroupTools canvasGroupTools;

    void Start()
    {
        gm = GameManager.instance;
        canvasGroupTools = GetComponent<CanvasGroupTools>();
    }

    // Update is called once per frame
    void Update()
    {
        if (gm.levelState.currentSceneData.isGameScene && gm.data.global.enableUI && !gm.InsideMenuThatStopsGameplay())
        {
            canvasGroupTools.SetDesiredAlpha(1f, true);
        }
        else
        {
            canvasGroupTools.SetDesiredAlpha(0f);
        }
    }
}
