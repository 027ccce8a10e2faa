/*
 * Shows particle markers where a teleport leap would land, and tints them by whether a kill is
 * available. Enable places a surface marker, plus a ledge marker for ledge leaps, from the raycast
 * hit and the destination. Disable hides both markers. The lastKill flag means materials are
 * recolored only when the kill state flips, not on every call.
 */
using UnityEngine;

public class LeapPreviewScript : MonoBehaviour
{
    public bool isEnabled = false;

    public ParticleSystem ledge;
    public ParticleSystem surface;

    public PlayerController.TeleportType currentTeleportType;

    public Color colorBlue;
    public Color colorRed;

    bool lastKill;

    // Use this for initialization
    public void Start()
    {
        // Resets the root to the world origin with no rotation, since the child systems are then
        // placed by world position.
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;
        ledge.gameObject.SetActive(false);
        surface.gameObject.SetActive(false);

        // Blue matches lastKill's starting value of false, so a first Enable with killAvailable
        // false needs no recolor.
        SetParticlesColor(colorBlue);
    }

    public void Enable(PlayerController.TeleportType teleportType, RaycastHit hitPosition, Vector3 destiny, bool killAvailable = false)
    {
        // Disable UI no deberia
        if (MonoSingleton<GameData>.instance.global.enableUI == false)
        {
            return;
        }

        isEnabled = true;

        PlayerController controller = MonoSingleton<GameManager>.instance.GetPlayer().GetComponent<PlayerController>();

        switch (teleportType)
        {
            case PlayerController.TeleportType.Ground:
                ledge.gameObject.SetActive(false);
                surface.gameObject.SetActive(true);

                surface.transform.position = destiny;
                surface.transform.forward = hitPosition.normal;
                break;

            case PlayerController.TeleportType.Ceiling:
                ledge.gameObject.SetActive(false);
                surface.gameObject.SetActive(true);

                // Lifts the marker to the top of the arriving body, with the 1.1 factor adding ten
                // percent: a standHeight of 1.8 puts it 1.98 above destiny.
                surface.transform.position = destiny + new Vector3(0, (controller.IsCrouchedArrival() ? controller.crouchHeight : controller.standHeight) * 1.1f, 0);
                surface.transform.forward = hitPosition.normal;
                break;

            case PlayerController.TeleportType.Wall:
                ledge.gameObject.SetActive(false);
                surface.gameObject.SetActive(true);

                surface.transform.position = destiny + Vector3.up * controller.wallLeapOffset;
                surface.transform.forward = hitPosition.normal;
                break;

            case PlayerController.TeleportType.Ledge:
                // Ledge leaps show two markers: the ledge one at the raw hit point facing out
                // along the normal, and the surface one at the destination facing up.
                ledge.gameObject.SetActive(true);
                ledge.transform.position = hitPosition.point;
                ledge.transform.forward = hitPosition.normal;

                surface.gameObject.SetActive(true);
                surface.transform.position = destiny;
                surface.transform.forward = Vector3.up;
                break;
        }

   
        if (lastKill != killAvailable)
        {
            lastKill = killAvailable;
            if (killAvailable)
            {
                SetParticlesColor(colorRed);
            }
            else
            {
                SetParticlesColor(colorBlue);
            }
        }
    }

    void SetParticlesColor(Color c)
    {
        // Reading renderer.material gives each renderer its own material instance, so the tint
        // changes only these systems. Only direct children are walked, and each one is expected to
        // carry a ParticleSystem.
        ledge.GetComponent<ParticleSystemRenderer>().material.color = c;
        foreach (Transform t in ledge.transform)
        {
            ParticleSystem s = t.GetComponent<ParticleSystem>();
            s.GetComponent<ParticleSystemRenderer>().material.color = c;
        }

        surface.GetComponent<ParticleSystemRenderer>().material.color = c;
        foreach (Transform t in surface.transform)
        {
            ParticleSystem s = t.GetComponent<ParticleSystem>();
            s.GetComponent<ParticleSystemRenderer>().material.color = c;
        }
    }

    public void Disable(bool force = false)
    {
        // force hides the markers even when isEnabled is already false.
        if (!isEnabled && force == false)
        {
            return;
        }

        isEnabled = false;
        ledge.gameObject.SetActive(false);
        surface.gameObject.SetActive(false);
    }
}
