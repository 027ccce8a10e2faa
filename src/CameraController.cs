/*
 * Places the camera every LateUpdate on an orbit around a pivot set at height above
 * playerController. Yaw and pitch come from the GameManager's CamMove input in unscaled time, so
 * the orbit keeps its speed while time is slowed. The orbit radius is distance, eased toward the
 * standing or crouching value, plus distanceOffset, which DOTween sequences in DistanceEffect and
 * SetLookAtTarget animate. A look-at weight, tweened by SetLookAtTarget or forced to 1 in reflex
 * mode, blends the orbit rotation toward a focus point. ActivateReflexMode lowers the game's time
 * scale, and a real-time coroutine ends it through DisableReflexMode.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// The game camera: orbits the player by the camera input at a distance, turns to look at a target
/// for a while (SetLookAtTarget), slows time and looks at an enemy in reflex mode, and moves in or
/// out for the kills' distance effects.
/// </summary>
public class CameraController : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// The PlayerController's Start assigns this on the camera it finds; while it is null,
    /// LateUpdate does nothing.
    /// </summary>
    public PlayerController playerController;

    /// <summary>
    /// Orbit radii for standing and crouching; LateUpdate eases toward whichever one IsCrouching
    /// selects.
    /// </summary>
    public float distanceStand = 4f;
    public float distanceCrouch = 3f;
    public float height = 1.6f;
    public float rotationSpeed = 120f;
    /// <summary>
    /// Pitch limits in degrees, applied only to input in LateUpdate; InitPosRotRelativeToPlayer
    /// sets 15 directly.
    /// </summary>
    public float minPitch = -30f;
    public float maxPitch = 70f;
    /// <summary>
    /// Time scale passed to GameManager.SetTimeScale for as long as reflex mode lasts.
    /// </summary>
    public float reflexTimeScale = 0.2f;

    /// <summary>
    /// Orbit angles in degrees; yaw accumulates without wrapping.
    /// </summary>
    float yaw;
    float pitch = 15f;
    float distance;
    /// <summary>
    /// Added to distance in both the orbit and the look-at placement, so negative values pull the
    /// camera in. DistanceEffect, SetLookAtTarget and CancelLookAtTarget all tween this one field.
    /// </summary>
    float distanceOffset;

    Vector3 lookAtTarget;
    /// <summary>
    /// Blend from 0 (plain orbit rotation) to 1 (looking straight at lookAtTarget).
    /// </summary>
    float lookAtWeight;
    /// <summary>
    /// When false, the camera is also moved onto the line from the focus through the pivot, on the
    /// far side from the focus, so the player stands between the camera and the target.
    /// </summary>
    bool lookAtFollowPlayer = true;
    /// <summary>
    /// Records whether SetLookAtTarget hid the game canvas, so EndLookAt shows it again only in
    /// that case.
    /// </summary>
    bool lookAtDisabledUI;

    bool reflexMode;
    Transform reflexTarget;

    #endregion

    #region Unity

    void Start()
    {
        // Also set here because InitPosRotRelativeToPlayer returns early while playerController is
        // still null.
        distance = distanceStand;
        InitPosRotRelativeToPlayer();
    }

    void LateUpdate()
    {
        if (playerController == null) return;
        GameManager gm = MonoSingleton<GameManager>.instance;
        if (gm != null && gm.playerInput != null)
        {
            Vector2 look = gm.playerInput.CamMove.Vector;
            // Unscaled time keeps turning at full speed during reflex mode: input 1, speed 120 and
            // a 0.016 s frame turn the camera about 1.92 degrees.
            yaw += look.x * rotationSpeed * Time.unscaledDeltaTime;
            pitch = Mathf.Clamp(pitch - look.y * rotationSpeed * Time.unscaledDeltaTime, minPitch, maxPitch);
        }
        float wanted = playerController.IsCrouching() ? distanceCrouch : distanceStand;
        // Eases in scaled time at a rate of 5 per second. Going from 4 toward 3 with deltaTime
        // 0.02 covers 10% of the gap, giving 3.9.
        distance = Mathf.Lerp(distance, wanted, Time.deltaTime * 5f);

        Vector3 pivot = playerController.transform.position + Vector3.up * height;
        Quaternion rotation = Quaternion.Euler(pitch, yaw, 0f);
        // rotation * forward is the view direction, so stepping back along it from the pivot keeps
        // the pivot at the centre of the view.
        transform.position = pivot - rotation * Vector3.forward * (distance + distanceOffset);
        transform.rotation = rotation;

        // Reflex mode overrides any look-at, always at full weight, as long as its target still
        // exists.
        Vector3 focus = reflexMode && reflexTarget != null ? reflexTarget.position : lookAtTarget;
        float weight = reflexMode && reflexTarget != null ? 1f : lookAtWeight;
        if (weight > 0f)
        {
            if (!lookAtFollowPlayer) transform.position = pivot - (focus - pivot).normalized * (distance + distanceOffset);
            Quaternion toTarget = Quaternion.LookRotation(focus - transform.position);
            // The blend starts from the orbit rotation rather than the current one, so a given
            // weight always produces the same result.
            transform.rotation = Quaternion.Slerp(rotation, toTarget, weight);
        }
    }

    #endregion

    #region Position

    /// <summary>
    /// Puts the camera behind the player, at the standing distance.
    /// </summary>
    public void InitPosRotRelativeToPlayer()
    {
        if (playerController == null) return;
        // Yaw matches the player's facing, so the camera starts directly behind the player.
        yaw = playerController.transform.eulerAngles.y;
        pitch = 15f;
        distance = distanceStand;
        distanceOffset = 0f;
        Vector3 pivot = playerController.transform.position + Vector3.up * height;
        Quaternion rotation = Quaternion.Euler(pitch, yaw, 0f);
        // Uses distance alone because the offset was just reset to zero.
        transform.position = pivot - rotation * Vector3.forward * distance;
        transform.rotation = rotation;
    }

    public void SetDistanceStand()
    {
        // Snaps the radius with no easing; if the player is crouching, LateUpdate then eases it
        // back toward the crouch distance.
        distance = distanceStand;
    }

    /// <summary>
    /// Moves the camera out by offset and back over duration, starting after startTime.
    /// </summary>
    public void DistanceEffect(float offset, float duration, float startTime)
    {
        // Killing by id cancels an effect that is still running; the new sequence starts from
        // whatever offset that effect had reached. For example, offset 1 and duration 0.6 move out
        // by 1 over 0.3 s and back over 0.3 s.
        DOTween.Kill("CameraDistanceEffect");
        DOTween.Sequence()
            .AppendInterval(startTime)
            .Append(DOTween.To(() => distanceOffset, x => distanceOffset = x, offset, duration * 0.5f))
            .Append(DOTween.To(() => distanceOffset, x => distanceOffset = x, 0f, duration * 0.5f))
            .SetId("CameraDistanceEffect");
    }

    #endregion

    #region Look at

    /// <summary>
    /// Turns the camera to target over duration, holds it for holdTime (the duration when
    /// negative) and turns back; zoom moves the camera closer meanwhile.
    /// </summary>
    public void SetLookAtTarget(Vector3 target, bool disableUI, float duration, bool followPlayer, float holdTime, float zoom, Ease easeIn, Ease easeOut)
    {
        // Cancelling first shows the UI again if an earlier look-at hid it, before this call
        // decides whether to hide it again.
        CancelLookAtTarget();
        lookAtTarget = target;
        lookAtFollowPlayer = followPlayer;
        lookAtDisabledUI = disableUI;
        if (disableUI) EnableGameUI(false);
        // A negative holdTime holds for as long as the turn took. Duration 1 and holdTime -1 turn
        // over 0–1 s, hold until 2 s, then turn back over 2–3 s.
        float hold = holdTime < 0f ? duration : holdTime;
        // Zoom is scaled by 0.1 and negated, so zoom 5 pulls the camera in by 0.5 units. The
        // return tweens bring weight and offset back to 0, and OnComplete shows the UI again.
        DOTween.Sequence()
            .Insert(0f, DOTween.To(() => lookAtWeight, x => lookAtWeight = x, 1f, duration).SetEase(easeIn))
            .Insert(0f, DOTween.To(() => distanceOffset, x => distanceOffset = x, -zoom * 0.1f, duration).SetEase(easeIn))
            .Insert(duration + hold, DOTween.To(() => lookAtWeight, x => lookAtWeight = x, 0f, duration).SetEase(easeOut))
            .Insert(duration + hold, DOTween.To(() => distanceOffset, x => distanceOffset = x, 0f, duration).SetEase(easeOut))
            .OnComplete(EndLookAt)
            .SetId("CameraLookAt");
    }

    public void CancelLookAtTarget()
    {
        // Stops the running sequence. If the camera is still turned or zoomed, it eases back over
        // 0.5 s instead of snapping.
        DOTween.Kill("CameraLookAt");
        if (lookAtWeight > 0f || distanceOffset != 0f)
        {
            DOTween.To(() => lookAtWeight, x => lookAtWeight = x, 0f, 0.5f).SetId("CameraLookAt");
            DOTween.To(() => distanceOffset, x => distanceOffset = x, 0f, 0.5f).SetId("CameraLookAt");
        }
        // Runs EndLookAt here because the killed sequence's OnComplete will not run.
        EndLookAt();
    }

    void EndLookAt()
    {
        if (lookAtDisabledUI) EnableGameUI(true);
        lookAtDisabledUI = false;
    }

    void EnableGameUI(bool enable)
    {
        // Does nothing if there is no GameManager or no game canvas.
        GameManager gm = MonoSingleton<GameManager>.instance;
        if (gm != null && gm.GetCanvasGame() != null) gm.GetCanvasGame().SetActive(enable);
    }

    #endregion

    #region Reflex mode

    /// <summary>
    /// Time slows down and the camera looks at target for duration seconds of real time.
    /// </summary>
    public void ActivateReflexMode(Transform target, float duration)
    {
        reflexMode = true;
        reflexTarget = target;
        // Calling this again replaces the target and restarts the timeout from the full duration.
        MonoSingleton<GameManager>.instance.SetTimeScale(reflexTimeScale);
        // Stopping a coroutine by name only works because it was started by name.
        StopCoroutine("ReflexTimeout");
        StartCoroutine("ReflexTimeout", duration);
    }

    IEnumerator ReflexTimeout(float duration)
    {
        // Waits in real time, so duration 1 at time scale 0.2 still ends after one second.
        yield return GARRINO.WaitForRealSeconds(duration);
        DisableReflexMode();
    }

    public void DisableReflexMode()
    {
        // The coroutine is stopped before the early return, so any call cancels a pending timeout.
        // The time scale is reset only if reflex mode was actually on.
        StopCoroutine("ReflexTimeout");
        if (!reflexMode) return;
        reflexMode = false;
        reflexTarget = null;
        MonoSingleton<GameManager>.instance.SetTimeScale(1f);
    }

    #endregion
}
