using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An enemy's perception marks on the game canvas: notice, suspect and alert flash over the head
/// and fade out, the targeted mark stays while the enemy is marked for a technique. EnemyDataScript
/// instantiates it with its vision interface, fills the targets and calls StartManually.
/// </summary>
public class EnemyUIElements : MonoBehaviour
{
    [Header("Targets")]
    public Transform enemyHead;
    public Transform enemy;
    public GameObject visionInterface;
    public Vector3 headOffset = new Vector3(0f, 0.5f, 0f);

    [Header("Marks")]
    public Image noticeMark;
    public Image suspectMark;
    public Image alertMark;
    public Image targetedMark;
    /// <summary>
    /// Seconds a perception mark stays fully visible before it fades.
    /// </summary>
    public float markTime = 2f;
    /// <summary>
    /// Alpha lost per second while a mark fades.
    /// </summary>
    public float fadeSpeed = 2f;

    GameManager gm;
    Camera cam;
    RectTransform rectT;
    RectTransform visionRectT;
    Image currentMark;
    float markTimer;
    bool targeted;
    bool started;

    #region Manager CALLS

    public void StartManually()
    {
        gm = MonoSingleton<GameManager>.instance;
        cam = gm.GetMainCamera().GetComponent<Camera>();
        rectT = GetComponent<RectTransform>();
        if (visionInterface)
        {
            visionRectT = visionInterface.GetComponent<RectTransform>();
        }
        SetAlphaToZero();
        started = true;
    }

    public void NoticeEvent()
    {
        ShowMark(noticeMark);
    }

    public void SuspectEvent()
    {
        ShowMark(suspectMark);
    }

    public void AlertEvent()
    {
        ShowMark(alertMark);
    }

    public void EnableTargeted(bool e)
    {
        targeted = e;
    }

    /// <summary>
    /// Hides every mark at once. The targeted mark comes back on the next frame while the enemy
    /// is still marked.
    /// </summary>
    public void SetAlphaToZero()
    {
        currentMark = null;
        markTimer = 0f;
        SetAlpha(noticeMark, 0f);
        SetAlpha(suspectMark, 0f);
        SetAlpha(alertMark, 0f);
        SetAlpha(targetedMark, 0f);
    }

    #endregion

    #region MonoBehaviour

    void LateUpdate()
    {
        if (!started || enemy == null)
        {
            return;
        }

        // Hidden with the UI or the enemy HUD setting off, during cinematics and while the head
        // is behind the camera.
        Vector3 screenPos = cam.WorldToScreenPoint(enemyHead.position + headOffset);
        bool visible = gm.data.global.enableUI && gm.data.local.game_hud_enemy && !gm.gameCinematic && screenPos.z > 0f;
        if (!visible)
        {
            SetAlphaToZero();
            return;
        }

        Vector3 uiPos = new Vector3(screenPos.x, screenPos.y, 0f);
        rectT.position = uiPos;
        if (visionRectT)
        {
            visionRectT.position = uiPos;
        }

        if (currentMark)
        {
            if (markTimer > 0f)
            {
                markTimer -= Time.deltaTime;
            }
            else
            {
                float alpha = Mathf.MoveTowards(currentMark.color.a, 0f, fadeSpeed * Time.deltaTime);
                SetAlpha(currentMark, alpha);
                if (alpha <= 0f)
                {
                    currentMark = null;
                }
            }
        }

        SetAlpha(targetedMark, targeted ? 1f : 0f);
    }

    #endregion

    /// <summary>
    /// A new mark replaces the one showing.
    /// </summary>
    void ShowMark(Image mark)
    {
        if (currentMark && currentMark != mark)
        {
            SetAlpha(currentMark, 0f);
        }
        currentMark = mark;
        markTimer = markTime;
        SetAlpha(mark, 1f);
    }

    static void SetAlpha(Image image, float alpha)
    {
        if (image == null)
        {
            return;
        }
        Color c = image.color;
        c.a = alpha;
        image.color = c;
    }
}
