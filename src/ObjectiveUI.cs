/*
 * Places an on-screen objective marker for a target transform each frame. Update decides
 * visibility from the scene type, camera type, cinematic state, target presence and a countdown
 * set by ShowObjective or the forceShow flag, then calls UpdateInterfacePos and passes
 * desiredAlpha to CanvasGroupTools for fading. UpdateInterfacePos projects target plus offset into
 * screen space and keeps the marker inside a radius around the screen centre, pinning it to that
 * edge when the target is off-screen or behind the camera. Alpha is 1 for the closest objective
 * listed by ObjectiveManager and 0.5 for other listed ones; unlisted markers fade with distance
 * from the player.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveUI : MonoBehaviour
{
	public Transform target;

	public Vector3 offset;

	public Text distanceText;

	/// <summary>
	/// Stays -1 until a target exists; after that it holds the player-to-marker distance that
	/// UpdateInterfacePos prints in whole metres.
	/// </summary>
	public float distTarget = -1f;

	/// <summary>
	/// Multiplies the marker half-width ir, so the marker stays 1.5 half-widths inside the edge
	/// radius.
	/// </summary>
	private float distFromEdgeFactor = 1.5f;

	public bool forceShow;

	private CameraSettings camSettings;

	private Camera cam;

	private CanvasGroupTools canvasGroupTools;

	private GameManager gm;

	private float desiredAlpha;

	private RectTransform rectT;

	/// <summary>
	/// Seconds left to show the marker. It counts down on unscaled time, so pausing or slowing time
	/// does not stretch it.
	/// </summary>
	private float timeActive;

	private bool autoDestroy;

	private float sh2;

	private float sw2;

	private float ir;

	private Vector3 screenPos;

	public bool visible;

	private void Awake()
	{
		this.cam = MonoSingleton<GameManager>.instance.GetMainCamera().GetComponent<Camera>();
		this.canvasGroupTools = base.GetComponent<CanvasGroupTools>();
		this.camSettings = MonoSingleton<GameManager>.instance.GetMainCamera().GetComponent<CameraSettings>();
		this.rectT = base.GetComponent<RectTransform>();
		// Half the marker width, read once from sizeDelta; later size changes are not picked up.
		this.ir = this.rectT.sizeDelta.x * 0.5f;
	}

	private void Start()
	{
		this.gm = MonoSingleton<GameManager>.instance;
	}

	private void Update()
	{
		if (this.target != null)
		{
			// Runs before any visibility check, so the distance stays current even while the
			// marker is hidden.
			this.distTarget = Vector3.Distance(this.gm.GetPlayer().transform.position, this.target.position + this.offset);
		}
		if (this.timeActive > 0f)
		{
			this.timeActive -= Time.unscaledDeltaTime;
		}
		else if (this.timeActive < 0f)
		{
			// Clamps an overshoot below zero, so the > 0 test further down stays false once the
			// countdown ends.
			this.timeActive = 0f;
		}
		if (!this.gm.levelState.currentSceneData.isGameScene)
		{
			// These three early hides pass force = true to the alpha fade, while a missing target
			// or an ended countdown does not.
			this.SetVisibility(false, true);
			return;
		}
		if (this.camSettings == null || this.camSettings.cameraType != CameraSettings.CAMERA_TYPE.GAME)
		{
			this.SetVisibility(false, true);
			return;
		}
		if (this.gm.gameCinematic)
		{
			this.SetVisibility(false, true);
			return;
		}
		if (this.target == null)
		{
			this.SetVisibility(false, false);
			return;
		}
		if (this.timeActive > 0f || this.forceShow)
		{
			this.SetVisibility(true, false);
		}
		else
		{
			this.SetVisibility(false, false);
		}
		this.UpdateInterfacePos();
		// Reapplies the alpha every frame, because UpdateInterfacePos sets it only when the marker
		// is on-screen.
		this.canvasGroupTools.SetDesiredAlpha(this.desiredAlpha, false, false, 1f);
	}

	public void SetVisibility(bool isVisible, bool force = false)
	{
		// Returns early when nothing changes, so repositioning, auto-destroy and fade-out run only
		// on a transition.
		if (isVisible == this.visible)
		{
			return;
		}
		this.visible = isVisible;
		this.UpdateInterfacePos();
		if (this.autoDestroy && !isVisible)
		{
			// Destroy takes effect at the end of the frame, so the fade-out call below still runs.
			UnityEngine.Object.Destroy(base.gameObject);
		}
		if (!isVisible)
		{
			this.canvasGroupTools.SetDesiredAlpha(0f, force, false, 1f);
		}
	}

	public void SetAutoDestroy(bool istrue)
	{
		this.autoDestroy = istrue;
	}

	private void UpdateInterfacePos()
	{
		// Skips all work while the marker is hidden and both the current and target alpha are
		// zero.
		if (this.canvasGroupTools.CurrentAlpha <= 0f && this.canvasGroupTools.desiredAlpha <= 0f && !this.visible)
		{
			return;
		}
		if (this.target == null)
		{
			return;
		}
		if (this.cam == null)
		{
			// Falls back to Camera.main when the cached camera is gone.
			this.cam = Camera.main;
		}
		this.sw2 = (float)Screen.width * 0.5f;
		this.sh2 = (float)Screen.height * 0.5f;
		// The point is shifted to be relative to the screen centre. z is depth, and a negative z
		// means the target is behind the camera.
		this.screenPos = this.cam.WorldToScreenPoint(this.target.position + this.offset);
		this.screenPos.x = this.screenPos.x - this.sw2;
		this.screenPos.y = this.screenPos.y - this.sh2;
		Vector2 direction = this.screenPos;
		// Behind the camera the projected x and y come out mirrored, so the direction is flipped
		// to point toward the target.
		if (this.screenPos.z < 0f)
		{
			direction *= -1f;
		}
		direction.Normalize();
		// Vector2.Angle gives 0 to 180 degrees from screen-up. It is made negative when the target
		// lies to the camera's right on the horizontal plane.
		float angle = Vector2.Angle(Vector2.up, direction);
		Vector3 toTarget = this.target.position - this.cam.transform.position;
		toTarget.y = 0f;
		toTarget.Normalize();
		Vector3 camRight = this.cam.transform.right;
		camRight.y = 0f;
		camRight.Normalize();
		if (Vector3.Dot(toTarget, camRight) > 0f)
		{
			angle *= -1f;
		}
		// sideBlend is |sin(angle)| cubed: 0 straight up or down, 1 at the sides. On 1920x1080
		// (sw2 960, sh2 540) at 30 degrees it is 0.5³ = 0.125, so edgeRadius = 540 + 0.125 × 420 =
		// 592.5.
		float sideBlend = Mathf.Abs(Mathf.Sin(angle * 0.017453292f));
		sideBlend = sideBlend * sideBlend * sideBlend;
		float edgeRadius = this.sh2 + sideBlend * (this.sw2 - this.sh2);
		// The int cast truncates, so 12.9 shows as "12 m".
		this.distanceText.text = string.Concat((int)this.distTarget, " m");
		if (this.visible)
		{
			if (MonoSingleton<ObjectiveManager>.instance.objectiveUIs.Contains(base.gameObject))
			{
				// Among markers listed by ObjectiveManager, only the closest objective gets full
				// alpha.
				if (MonoSingleton<ObjectiveManager>.instance.GetClosestObjective() == this)
				{
					this.desiredAlpha = 1f;
				}
				else
				{
					this.desiredAlpha = 0.5f;
				}
			}
			else
			{
				// Linear fade between 10 and 50 m, floored at 0.1. Example: at 30 m, beyond = 20
				// and alpha = 1 − 20/40 = 0.5; at 60 m it is clamped to 0.1.
				float nearDistance = 10f;
				float farDistance = 50f;
				float distanceBeyondNear = this.distTarget - nearDistance;
				distanceBeyondNear = Mathf.Clamp(distanceBeyondNear, 0f, farDistance - nearDistance);
				this.desiredAlpha = 1f - distanceBeyondNear / (farDistance - nearDistance);
				this.desiredAlpha = Mathf.Clamp(this.desiredAlpha, 0.1f, 1f);
			}
		}
		else
		{
			this.desiredAlpha = 0f;
		}
		// Shows the true position only for targets in front whose centre offset lies inside the
		// shrunk radius. Both sides are squared, so no square root is needed.
		if (this.screenPos.z > 0f && ((Vector2)this.screenPos).sqrMagnitude < (edgeRadius - this.ir * this.distFromEdgeFactor) * (edgeRadius - this.ir * this.distFromEdgeFactor))
		{
			this.rectT.anchoredPosition = this.screenPos;
			this.canvasGroupTools.SetDesiredAlpha(this.desiredAlpha, false, false, 1f);
		}
		else
		{
			// Otherwise the marker is pinned on the shrunk circle along the target direction. Its
			// alpha here comes only from Update.
			this.rectT.anchoredPosition = direction * (edgeRadius - this.ir * this.distFromEdgeFactor);
		}
	}

	public void SetTarget(Transform t, Vector3 newOffset, bool force)
	{
		this.target = t;
		this.offset = newOffset;
		// With force set, the marker stays visible whether or not a ShowObjective countdown is
		// running.
		this.forceShow = force;
	}

	public void ShowObjective(float time)
	{
		// Shows the marker for this many unscaled seconds; a later call replaces the remaining
		// time.
		this.timeActive = time;
	}
}
