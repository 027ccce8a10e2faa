/*
 * Destroys this object's parent when a Player-tagged collider is inside and the Assassinate button
 * is pressed.
 */
using DG.Tweening;
using UnityEngine;

public class TriggerDestroySphere : MonoBehaviour
{
    private void OnTriggerStay(Collider c)
    {
        if (!c.CompareTag("Player"))
        {
            return;
        }
        if (MonoSingleton<GameManager>.instance.playerInput.Assassinate.WasPressed)
        {
            Destroy(transform.parent.gameObject);
        }
    }
}
