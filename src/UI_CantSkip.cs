using UnityEngine;

/// <summary>
/// Prompt shown to a multiplayer client that is not the master when it tries to skip a cinematic
/// or a dialogue: only the master can skip. It stays visible for timeToLiveMax unscaled seconds
/// after the last ShowPrompt, then fades out.
/// </summary>
public class UI_CantSkip : MonoBehaviour
{
    CanvasGroupTools canvasGroupTools;

    public float timeToLive = 0f;
    public float timeToLiveMax = 3f;

    private void Awake()
    {
        canvasGroupTools = GetComponent<CanvasGroupTools>();
    }

    void Update()
    {
        // Unscaled, so the prompt also times out while a cinematic runs at time scale 0.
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
}
