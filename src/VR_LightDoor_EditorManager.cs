/*
 * Component for editing light doors in the VR editor, holding a door manager, a light hazard and
 * rune slots; IsOrbInSlots returns false for every orb.
 */
using System.Collections.Generic;
using UnityEngine;

public class VR_LightDoor_EditorManager : MonoBehaviour {

    public Door_Manager doorMng;
    public LightHazard doorScr;
    private List<RuneScript> runeSlots;

    public void Init()
    {

    }

    void Awake () {
    }

    void Update () {
	}
    
    public void PushOrb(GameObject _orbGameObject)
    {
    }
    bool IsOrbInSlots(RuneScript _orb)
    {
        return false;
    }
    public void CommunicateDeletionToOrb()
    {
    }
}
