/*
 * When a Player-tagged collider enters, activates the target and plays its named iTween event if
 * one exists, and can deactivate this trigger; leaving can deactivate the target again.
 */
using UnityEngine;

public class TriggerPlayITweenEvent : MonoBehaviour
{
    public GameObject target;
    public string eventName;
    public bool disableOnExit = false;
    public bool disableSelfOnTrigger = true;

    void OnTriggerEnter(Collider c)
    {
        if (!c.CompareTag("Player"))
        {
            return;
        }
        target.SetActive(true);
        // A missing event is tolerated; the target is still activated.
        iTweenEvent itween = iTweenEvent.GetEvent(target, eventName);
        if (itween)
        {
            itween.Play();
        }
        if(disableSelfOnTrigger)
        {
            gameObject.SetActive(false);
        }
    }

    void OnTriggerExit(Collider c)
    {
        if (!c.CompareTag("Player"))
        {
            return;
        }
        if (!disableOnExit)
        {
            return;
        }
        target.SetActive(false);
    }

}
