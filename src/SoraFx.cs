/*
 * Holds effect helpers for the object that carries SoraController. It spawns a light arrow held at
 * the grip bone and sends it to a dodge position. It spawns light-leap effects. It tweens rim
 * colors and a slice amount into the controller's body and extra MaterialPropertyBlocks with
 * DOTween. The tween setters write the rim1 and rim2 fields, and UpdateRimColor pushes both colors
 * into both blocks on each rim-tween update. The U, I, K and L keys trigger the shine methods
 * directly.
 */
using UnityEngine;
using DG.Tweening;

public class SoraFX : MonoBehaviour {
    public GameObject bow;
    public Transform gripBone, ropeBone;
    public GameObject hipBone, chestbone;

    public LightArrowController lightArrow;
    public GameObject lightArrowPrefab;

    public GameObject lightLeapPrefab;
    public GameObject lightLeap;
    
    public Transform[] dodgesPosition;
    public float lateralOffset;
    public Transform leapLocation;

    public Transform LeapOrigin;
    public Transform LeapEnd;

    public float particleMaskLimit = 20.0f;
    public float particleMaskSpeed = 200;

    //FX KUNAI BOW
    public GameObject Kunaivsarrow, BloodEmitter;

    //FX SWORD & BOW
    public GameObject RyoSword, SoraBow;

    SoraController soraController;

    void Awake()
    {
        soraController = GetComponent<SoraController>();
    }

    public void CreateLightArrow() {
        // The arrow spawns offset along the grip's up axis, is parented to the grip, and then has
        // its local rotation replaced. Its box collider stays off while it is held.
        lightArrow = (Instantiate(lightArrowPrefab, gripBone.position + gripBone.up * lateralOffset, gripBone.rotation) as GameObject).GetComponent<LightArrowController>();
        lightArrow.tag = "Temp";
        lightArrow.transform.parent = gripBone;
        lightArrow.transform.localRotation = Quaternion.Euler(0, 90, 0);
        lightArrow.GetComponent<BoxCollider>().enabled = false;

        lightArrow.ropeBone = ropeBone;
        lightArrow.gripBone = gripBone;
        lightArrow.autoLookAt = true;
        lightArrow.particleMaskSpeed = particleMaskSpeed;
        // The rope and grip bones and the particle mask settings are copied onto the arrow so it
        // can track the bow on its own.
        lightArrow.particleMaskLimit = particleMaskLimit;
    }

    public void SwitchCineArrow()
    {
        if (lightArrow != null)
        {
            Destroy(lightArrow.gameObject);
        }

        // This replaces the current arrow by calling SoraController's CreateLightArrow, not the
        // method in this class.
        GetComponent<SoraController>().CreateLightArrow();
    }

    /// <summary>
    /// The index must be valid for dodgesPosition. The arrow is unparented, aimed, and moved there
    /// over one second, and Hit runs when the move completes. Its lifetime is reset to its
    /// pre-impact value.
    /// </summary>
    void FireLightArrow(int index) {
        lightArrow.transform.parent = null;
        lightArrow.transform.LookAt(dodgesPosition[index].position);
        lightArrow.transform.DOMove(dodgesPosition[index].position, 1).OnComplete(Hit);
        lightArrow.wasShot = true;
        lightArrow.lifeTimer = lightArrow.preImpactTTL;
    }

    void Hit() {
        lightArrow.Hit(true);
    }

    void FadeLightArrow() {
        lightArrow.FadeArrow();
    }

    void TriggerBow() {
        bow.GetComponent<Animator>().SetTrigger("a");
    }

    /// <summary>
    /// Spawns only the effect, parented to the level's temporary folder, and starts it with the
    /// given duration.
    /// </summary>
    public void doLeap(float duration = 0.6f) {
        lightLeap = (GameObject)Instantiate(lightLeapPrefab);
        lightLeap.tag = "Temp";
        lightLeap.transform.parent = MonoSingleton<LevelState>.instance.GetTemporaryFolder().transform;
        lightLeap.GetComponent<LightLeapController>().origin = LeapOrigin;
        lightLeap.GetComponent<LightLeapController>().destiny = LeapEnd;
        lightLeap.GetComponent<LightLeapController>().OD_leap(duration);
    }
    public void doLeapCinematic(float duration = 0.6f)
    {
        lightLeap = (GameObject)Instantiate(lightLeapPrefab);
        lightLeap.tag = "Temp";
        lightLeap.transform.parent = MonoSingleton<LevelState>.instance.GetTemporaryFolder().transform;
        lightLeap.GetComponent<LightLeapController>().origin = LeapOrigin;
        lightLeap.GetComponent<LightLeapController>().destiny = LeapEnd;

        // The body snaps to the leap origin and tweens to the end over the same duration as the
        // effect, so the two travel together.
        transform.position = LeapOrigin.position;
        transform.rotation = LeapOrigin.rotation;
        transform.DOMove(LeapEnd.position, duration);

        lightLeap.GetComponent<LightLeapController>().OD_leap(duration);
    }

    /// <summary>
    /// Unlike the leap methods, this keeps the new effect out of the temporary folder and hands the
    /// hip bone to the controller as its parent.
    /// </summary>
    void LightLeapStart() {
        lightLeap = (GameObject)Instantiate(lightLeapPrefab);
        lightLeap.tag = "Temp";
        lightLeap.GetComponent<LightLeapController>().parent = hipBone;
        lightLeap.GetComponent<LightLeapController>().LL_Start();
    }

    void LightLeapEnd() {
        if (lightLeap)
            lightLeap.GetComponent<LightLeapController>().LL_end();
    }

    /// <summary>
    /// These are working copies of the two rim colors. They reach the shaders only through
    /// UpdateRimColor.
    /// </summary>
    Color rim1, rim2;

    void UpdateRimColor()
    {
        soraController.bodyPropertyBlock.SetColor("_RimColor", rim1);
        soraController.bodyPropertyBlock.SetColor("_RimColor2", rim2);

        soraController.extraPropertyBlock.SetColor("_RimColor", rim1);
        soraController.extraPropertyBlock.SetColor("_RimColor2", rim2);
    }

    public void SetShine(float amount)
    {
        rim1 = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        Color y = Color.yellow; y.a = amount;
        // Zero-duration tweens apply the values at once through the same getters and setters: rim2
        // becomes yellow with alpha equal to amount, and the slice amount becomes amount. Only the
        // rim tween calls UpdateRimColor, while the slice setter writes both blocks itself.
        DOTween.To(GetRimColor2, SetRimColor2, y, 0).OnUpdate(UpdateRimColor);
        DOTween.To(() => GetSliceAmount(), x => SetSliceAmount(x), amount, 0);
    }

    public void SetRimColor1(Color c)
    {
        rim1 = c;
    }
    public void SetRimColor2(Color c)
    {
        rim2 = c;
    }
    public Color GetRimColor1()
    {
        return rim1;
    }

    public Color GetRimColor2()
    {
        return rim2;
    }

    public float GetSliceAmount()
    {
        // The current value is read from the body block only, and the setter keeps both blocks
        // equal.
        return soraController.bodyPropertyBlock.GetFloat("_SliceAmount");
    }

    public void SetSliceAmount(float x)
    {
        soraController.bodyPropertyBlock.SetFloat("_SliceAmount",x);
        soraController.extraPropertyBlock.SetFloat("_SliceAmount", x);
    }

    public void StartShine()
    {
        rim1 = new Color(1.0f,1.0f,1.0f, 0.0f);
        // rim2 fades to yellow over 0.5 s while the slice amount climbs to 1 over 1 s.
        DOTween.To(GetRimColor2, SetRimColor2, Color.yellow, 0.5f).OnUpdate(UpdateRimColor);
        DOTween.To(GetSliceAmount, SetSliceAmount,  1, 1.0f);
    }
    public void StopShine()
    {
        DOTween.To(GetRimColor2, SetRimColor2, new Color(0,0,0,0), 1.0f).OnUpdate(UpdateRimColor);
        DOTween.To(GetSliceAmount, SetSliceAmount, 0, 0.5f);
        // RestoreRim sets rim1 at 0.8 s while the one-second rim2 tween is still running. The
        // tween's later updates push the opaque white rim1 into the blocks.
        Invoke("RestoreRim", 0.8f);
    }
    public void RestoreRim()
    {
        rim1 = new Color(1,1,1,1);
    }

    void kunaiArrow() {
        this.Kunaivsarrow.SetActive(true);
        Destroy(lightArrow.gameObject);
    }

    void StartBlood() {
        // The blood emitter is activated only when the local blood setting is on.
        if (MonoSingleton<GameData>.instance.local.game_blood)
            this.BloodEmitter.SetActive(true);
    }

    //FX SWORD & BOW
    void SwordSparks(float distance)
    {
        SparkSwordEmiter Sparks = this.RyoSword.GetComponent<SparkSwordEmiter>();
        Sparks.callEmitSpark(distance);
    }
    void BowSparks(float distance)
    {
        SparkSwordEmiter Sparks = this.SoraBow.GetComponent<SparkSwordEmiter>();
        Sparks.callEmitSpark(distance);
    }
    void BowTrail(float duration)
    {
        BowFxController Trail = this.SoraBow.GetComponentInChildren<BowFxController>();
        // The trail component is searched for among the bow's children, not on the bow itself.
        Trail.callTrail(duration);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.U))
            SetShine(0);
        if (Input.GetKeyDown(KeyCode.I))
            SetShine(1);
        if (Input.GetKeyDown(KeyCode.K))
            StartShine();
        if (Input.GetKeyDown(KeyCode.L))
            StopShine();
    }

}
