/*
 * Radial selector that adds camera and movement stick input into a running direction vector and
 * turns its angle, measured clockwise from up, into one of six 60-degree sectors. Start builds one
 * SentenceSlot per slot index. Selection runs in Update only while EnableUI has set isActive, and
 * EnableUI also fades the canvas group.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Communication : MonoBehaviour
{

    public SentenceSlot[] slots;
    public SentenceSlot selectedSlot;
    public int numSlots = 6;
    Vector2 powerWheelDirection = Vector2.zero;
    float powerWheelSpeedJoystick = 15f;
    float powerWheelSpeedMouse = 20f;
    float powerWheelAngle = 0f;
    public bool isActive;


    GameManager gm;

    public void Awake()
    {
    }

    void Start()
    {
        gm = GameManager.instance;
        PopulateSlots();
    }

    public void PopulateSlots()
    {
        slots = new SentenceSlot[numSlots];

        for (int i = 0; i < numSlots; i++)
        {
            slots[i] = new SentenceSlot((SENTENCE)i);

        }
    }

    void Update()
    {
        if (!isActive) return;

        SelectSentence();
    }

    public void EnableUI(bool enabled_)
    {
        isActive = enabled_;

        if (isActive)
        {
            GetComponent<CanvasGroupTools>().SetDesiredAlpha(1f, false, true, 1f);
        }
        else
        {
            GetComponent<CanvasGroupTools>().SetDesiredAlpha(0f, false, true, 1f);
        }
    }


    public void SelectSentence()
    {

        Vector2 dir = gm.playerInput.CamMove.Vector;
        dir += gm.playerInput.Move.Vector;

        // Gamepad device bindings move the wheel at 15 per second; any other last input type moves
        // it at 20.
        float speed = powerWheelSpeedJoystick;
        if (gm.playerInput.LastInputType != InControl.BindingSourceType.DeviceBindingSource)
            speed = powerWheelSpeedMouse;

        // Unscaled time keeps the wheel moving when timeScale is zero. The vector is then capped
        // at length 2.
        powerWheelDirection += dir * Time.unscaledDeltaTime * speed;
        powerWheelDirection = Vector2.ClampMagnitude(powerWheelDirection, 2f);

        if (powerWheelDirection.magnitude != 0)
        {
            // Vector2.Angle only spans 0 to 180, so the sign of the cross product's z picks the
            // side. Pointing left gives z = 1 and 360 - 90 = 270; pointing right keeps 90.
            powerWheelAngle = Vector2.Angle(Vector2.up, powerWheelDirection);

            Vector3 cross = Vector3.Cross(Vector2.up, powerWheelDirection);
            if (cross.z > 0) powerWheelAngle = 360 - powerWheelAngle;

            if (powerWheelAngle < 0) powerWheelAngle = 360 + powerWheelAngle;

            if (powerWheelAngle >= 360) powerWheelAngle = 0;

            // Each 60-degree sector maps to one index, so 90 gives 1 and 270 gives 4.
            int angleInt = (int)(powerWheelAngle / 60);

            Mathf.Clamp(angleInt, 0, 5);

            Debug.LogError(angleInt);


        }
    }

    public enum SENTENCE { KILL, SCROLL, WELLDONE, WAIT, HERE }

    [System.Serializable]
    public class SentenceSlot

    {
        SENTENCE sentence;
        Image image;

        public SentenceSlot(SENTENCE s)
        {
            sentence = s;
        }
    }
}
