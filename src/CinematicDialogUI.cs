/*
 * Shows cinematic subtitles with a typewriter effect and a pulsing prompt icon. SetText restarts
 * the ExecuteText coroutine, which reveals characters one at a time and starts a looping prompt
 * fade when it finishes. Update picks the prompt sprite from the input device each frame, and the
 * start and end methods fade the group through CanvasGroupTools.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using System.Collections;
using UnityEngine.UI;
public class CinematicDialogUI : MonoBehaviour {

    CanvasGroupTools canvasTools;
    
    public TextMeshProUGUI subtitleText;
    public string originalText;
    public string shownText;
    public Image prompt;

    public float textSpeed = 0.03f;

    public bool skipLineAnimation = false;

    public bool lineAnimation = false;

    GameManager gm;

    public Sprite sprXbox;
    public Sprite sprPS;
    public Sprite sprPC;

    public Sprite sprWait;

    Color colorTransparentWhite;

    void Awake(){
        canvasTools = GetComponent<CanvasGroupTools>();
        colorTransparentWhite = new Color(1f,1f,1f,0f);
    }

	// Use this for initialization
	void Start () {
        gm = MonoSingleton<GameManager>.instance;
	}
	
	// Update is called once per frame
	void Update () {

        // Non-master players in multiplayer see the wait icon instead of a button prompt.
        if (gm.MultiAndNonMaster())
        {
            prompt.sprite = sprWait;
            return;
        }

		if( gm.controllerType == GameManager.CONTROLLER_TYPE.KEYBOARD )
        {
            prompt.sprite = sprPC;
        }
        else if (gm.controllerType == GameManager.CONTROLLER_TYPE.PS)
        {
            prompt.sprite = sprPS;
        }
        else if(gm.controllerType == GameManager.CONTROLLER_TYPE.XBOX)
        {
            prompt.sprite = sprXbox;
        }

	}

    public void StartCinematicDialog()
    {
        canvasTools.SetDesiredAlpha(1f);
    }

    public void SetText( string t )
    {
        // Stopping the coroutine by name first means a new line cancels one that is still typing;
        // the prompt tweens are killed and the icon is hidden until the new line finishes.
        StopCoroutine("ExecuteText");
        originalText = t;
        shownText = string.Empty;

        subtitleText.text = shownText;

        DOTween.Kill("prompt", false);
        DOTween.Kill("prompt2", false);
        prompt.color = colorTransparentWhite; 
        

        StartCoroutine("ExecuteText");

    }

    IEnumerator ExecuteText()
    {
        lineAnimation = true;

        // A tag pair is handled as one unit: from the first '<' until the second '>', characters
        // are appended with no display or wait, so for <b>hi</b> the whole run appears in one
        // step.
        int markup = 0;
        bool isMarkup = false;
        for(int c = 0; c < originalText.Length; c++)
        {
            // A true skipLineAnimation shows the full line at once and is cleared so the next line
            // animates normally.
            if(skipLineAnimation)
            {
                skipLineAnimation = false;
                shownText = originalText;
                subtitleText.text = shownText;
                break;
            }

            
            char ch = originalText[c];

            if(ch == '<' ){
                isMarkup = true;
            }else if( ch == '>' ){
                markup++;
                if(markup == 2)
                {
                    isMarkup = false;
                    markup = 0;
                }
            }


            shownText += ch;
            if( !isMarkup )
            {
                subtitleText.text = shownText;
                yield return new WaitForSeconds( textSpeed );
            }
        }

        subtitleText.text = shownText;
        lineAnimation = false;

        prompt.DOFade(1f, 1f).SetLoops(-1, LoopType.Yoyo).SetId("prompt");
    }

    public void EndCinematicDialog()
    {
        canvasTools.SetDesiredAlpha(0f);
        DOTween.Kill("prompt", false);
        DOTween.Kill("prompt2", false);
        prompt.DOFade(0f, 1f);
    }

    
}
