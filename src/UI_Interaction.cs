/*
 * One prompt slot in the interaction bar, showing the key glyph for its action and, for holdable
 * actions, a fill gauge driven by SetHoldValue. UI_Interaction_Bar sets actionType, the sprites
 * and strKey when it creates the slot, and ApplyAssets reapplies them every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using InControl;

public class UI_Interaction : MonoBehaviour
{
    public UI_Interaction_Bar.INTERACTIVE_ACTION actionType;
    public GameObject targetGameObjectName;
  
    public bool holdable;
	public Image imgKey;
	public Image imgAction;
	public Image imgHoldBg;
	public Image imgHold;
	public Text txtKey;
	public Text txtHold;
	public string strKey;
    [HideInInspector]
    public Sprite sprXbox;
    [HideInInspector]
    public Sprite sprPlaystation;
    [HideInInspector]
    public Sprite sprKeyBoard;
    [HideInInspector]
    public Sprite sprSteam;

    GameManager gm;
    bool holdShown;

    void Start()
    {
        gm = GameManager.instance;
    }

    public void Update()
    {
        ApplyAssets();
    }

    public void ApplyAssets()
    {
        if (gm == null)
            gm = GameManager.instance;

        if (holdable)
        {
            imgHold.enabled = true;
            // holdShown resets the gauge to empty only on the frame hold mode turns on. This keeps
            // the fill set by SetHoldValue from being wiped every frame.
            if (!holdShown)
                imgHold.fillAmount = 0;
            holdShown = true;
            imgHoldBg.enabled = true;

            txtHold.enabled = true;
        }
        else
        {
            imgHold.enabled = false;
            holdShown = false;
            imgHoldBg.enabled = false;

            txtHold.enabled = false;
        }

        InputDatabase.SetSprites(sprKeyBoard, sprXbox, sprPlaystation, sprSteam, strKey, ref imgKey, ref txtKey);
    }

    public void SetHoldValue(float x)
    {
        imgHold.fillAmount = x;
    }
}
