/*
 * Shows a hold-to-skip prompt that fades out once its timer runs down. ShowPrompt, or any positive
 * hold value, refills the timer to timeToLiveMax seconds of unscaled time. Update shows the prompt
 * while time remains and hides it afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Skip : MonoBehaviour
{

    public Image imgKey;
    public Image imgHoldBg;
    public Image imgHold;

    public Text txtKey;
    public Text txtHold;

    public string strKey;

    public Sprite sprXbox;
    public Sprite sprPlaystation;
    public Sprite sprKeyBoard;
    public Sprite sprSteam;

    CanvasGroupTools canvasGroupTools;

    public float timeToLive = 0f;
    public float timeToLiveMax = 3f;

    private void Awake()
    {
        canvasGroupTools = GetComponent<CanvasGroupTools>();
    }

    void Start()
    {
        
    }

    void Update()
    {
        if (timeToLive > 0f)
        {
            timeToLive -= Time.unscaledDeltaTime;
        }

        if (timeToLive <= 0f)
        {
            canvasGroupTools.SetDesiredAlpha(0f);
        }
        else
        {
            canvasGroupTools.SetDesiredAlpha(1f);
        }
    }

    public void ShowPrompt()
    {
        timeToLive = timeToLiveMax;
    }

    public void HidePrompt()
    {
        timeToLive = 0f;
        canvasGroupTools.SetDesiredAlpha(0f, true, false, 1f);
    }

    /// <summary>
    /// Any positive hold progress keeps the prompt visible for another full timeToLiveMax; a zero
    /// value only updates the fill.
    /// </summary>
    public void SetHoldValue(float x)
    {
        if (x > 0f)
            ShowPrompt();

        imgHold.fillAmount = x;
    }

}
