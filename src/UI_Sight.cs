/*
 * Sets the aiming reticle's shape and colour each frame from the player's shadow-travel and
 * assassination state. Start caches the managers and camera settings. Update first acquires the
 * player's components, then hides the reticle unless settings, menus, cinematics and the camera
 * type allow it. It then chooses a sprite and colour in priority order, and finally lets enemy
 * targeting override the colours.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Sight : MonoBehaviour
{

    GameObject player;
    GameManager gm;
    GameData settings;
    CanvasGroupTools canvasGroupTools;
    CameraSettings cameraSettings;
    PlayerController playerController;
    AssassinationSystemsController aiController;

    public Image imgCenter;
    public Image imgTop;
    public Image imgSkill;
    Color imgTopDefaultColor;

    public Sprite sprNormal;
    public Sprite sprForbidden;
    public Sprite sprLedge;
    public Sprite sprLeap;

    public Color colorLeap = Color.white;
    public Color colorNoLeap = Color.white;
    public Color colorForbidden = Color.white;
    public Color colorFar = Color.white;
    public Color colorEnemy = Color.red;
    public Color colorHidden = Color.black;

    void Start()
    {
        canvasGroupTools = GetComponent<CanvasGroupTools>();
        gm = MonoSingleton<GameManager>.instance;
        settings = MonoSingleton<GameData>.instance;
        cameraSettings = gm.GetMainCamera().GetComponent<CameraSettings>();
        // The top image's colour from the scene is kept so it can be restored each frame after
        // being tinted for enemies.
        imgTopDefaultColor = imgTop.color;
    }

    // Update is called once per frame
    void Update()
    {

        if (!gm.levelState.currentSceneData.isGameScene)
        {
            canvasGroupTools.SetDesiredAlpha(0f);
            return;
        }

        // Once the player and its components are found, this frame still returns hidden; drawing
        // starts on the next frame.
        if (player == null || playerController == null || aiController == null)
        {
            player = gm.GetPlayer();
            if (player != null)
            {
                playerController = player.GetComponent<PlayerController>();
                aiController = player.GetComponent<AssassinationSystemsController>();
            }
            canvasGroupTools.SetDesiredAlpha(0f);
            return;
        }

        // Hidden when aim sight or UI is off in settings, inside menus or cinematics, or when the
        // camera is not GAME.
        if (!settings.global.enableAimSight || !settings.global.enableUI || !gm.levelState.currentSceneData.isGameScene || gm.InsideMenu() || gm.gameCinematic || cameraSettings.cameraType != CameraSettings.CAMERA_TYPE.GAME || player == null)
        {
            canvasGroupTools.SetDesiredAlpha(0f);
            return;
        }

        canvasGroupTools.SetDesiredAlpha(1f);
        // A forbidden check takes priority; a destination in light shows the same forbidden look.
        if (playerController.shadowSystemsController.CheckForbidden())
        {
            imgCenter.sprite = sprForbidden;
            imgCenter.color = colorForbidden;
        }
        else if (playerController.shadowSystemsController.hiddenStatusDestiny == ShadowSystemsController.HiddenStatus.LIGHT)
        {
            imgCenter.sprite = sprForbidden;
            imgCenter.color = colorForbidden;
        }
        else if (playerController.shadowSystemsController.shadowPowerValidDestiny)
        {
            imgCenter.sprite = sprNormal;
            imgCenter.color = colorNoLeap;

            if (playerController.canLeapAndLand)
            {
                if (playerController.teleportType == PlayerController.TeleportType.Ledge)
                {
                    imgCenter.sprite = sprLedge;
                }
                else
                {
                    imgCenter.sprite = sprLeap;
                }

                imgCenter.color = colorLeap;
            }
            else
            {
                imgCenter.sprite = sprNormal;
                imgCenter.color = colorNoLeap;
            }

        }
        else
        {
            imgCenter.sprite = sprNormal;
            imgCenter.color = colorFar;
        }

        // The top image is reset every frame, so its enemy tint clears as soon as no kill is
        // available.
        imgTop.color = imgTopDefaultColor;
        // Any aimed enemy turns the center red. A leap kill also turns it red, but tints the top
        // image only when the leap itself is possible.
        if (aiController.aimedEnemy != null)
        {
            imgCenter.color = colorEnemy;
        }
        else if (aiController.KillAvailableLeap())
        {
            imgCenter.color = colorEnemy;
            if (playerController.shadowSystemsController.shadowPowerValidDestiny && playerController.canLeapAndLand)
            {
                imgTop.color = colorEnemy;
            }
        }

    }
}
