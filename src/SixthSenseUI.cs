/*
 * Drives a HUD image tied to one enemy: it shrinks and fades in as the factor given to SetScale
 * grows, and it turns to the danger color once it gets small. It fades out whenever the camera
 * type, the global or local HUD settings, a cinematic, doEnable or the enemy's data script rule it
 * out. UpdateUI runs in LateUpdate and recomputes visibility on every frame.
 */
using UnityEngine;
using UnityEngine.UI;



public class SixthSenseUI : MonoBehaviour {

	[Header("Main vars")]
	public Vector3 desiredScale;
	public bool isVisible;
	public Color desiredColor;
	public Color baseColor;
	public Color dangerColor;

	public EnemyController enemyC;
	RectTransform rectT;
	Image image;
	GameManager gm;
	public bool doEnable = true;
	Camera cam;
	CameraSettings camSettings;

	void Awake() {
		rectT = GetComponent<RectTransform>();
		image = GetComponent<Image>();
	}
	
	// Use this for initialization
	void Start () {
		gm = MonoSingleton<GameManager>.instance;
		cam = MonoSingleton<GameManager>.instance.GetMainCamera().GetComponent<Camera>();
		camSettings = cam.GetComponent<CameraSettings>();

		rectT.localPosition = Vector3.zero;
		rectT.localScale = Vector3.one;
		rectT.localRotation = Quaternion.identity;

		isVisible = false;
		doEnable = true;

		Init();
	}

	public void Init() {
		isVisible = false;
		desiredScale = Vector3.one;
		// Only the alpha is cleared, so the color stays as it was and the image starts fully
		// transparent.
		desiredColor.a = 0;
		image.color = desiredColor;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		UpdateUI();
	}

	public void UpdateUI() {
		if((camSettings.cameraType != 0) || !gm.data.global.enableUI || gm.gameCinematic || !doEnable || enemyC.eds.isDead || !enemyC.eds.enabled || !enemyC.eds.BTEnabled)
			SetVisibility(false);
		else {
			if(!gm.data.local.game_hud_enemy) {
				SetVisibility(false);
			} else
				SetVisibility(true);
		}

		if(!isVisible) {
			desiredColor.a = 0;
			// Hidden images ease toward zero alpha at rate 2, which is slower than the fade-in
			// rate of 3 below.
			image.color = Color.Lerp(image.color,desiredColor,Time.deltaTime * 2.0f);
			return;
		}

		rectT.localScale = desiredScale;

		if(desiredScale.x < 0.25f)
			desiredColor = dangerColor;
		else
			desiredColor = baseColor;

		// Alpha rises from 0 at full scale to 1 at half scale and stays at 1 below that. For
		// example, x=1 gives 0, x=0.75 gives 0.5, and x=0.5 or less gives 1.
		desiredColor.a = Mathf.Clamp(1.0f - (desiredScale.x * 2.0f - 1.0f),0,1);
		image.color = Color.Lerp(image.color, desiredColor,Time.deltaTime * 3.0f);
	}

	void SetVisibility(bool v) {
		isVisible = v;

	}

	public void SetScale(float sixthSenseFactor)
	{
		// The factor is inverted, so SetScale(0.8) gives an x and y of 0.2, which is below 0.25
		// and picks the danger color. The z value is left at the 1 set by Init.
		desiredScale.x = 1.0f - sixthSenseFactor;
		desiredScale.y = desiredScale.x;
	}
}
