/*
 * ExecuteScript does nothing; Start and EndScript pass straight to the base class.
 */
using UnityEngine;
using DG.Tweening;

public class CinematicScript_Empty : CinematicScript
{

    // Use this for initialization
    public override void Start()
    {
        base.Start();
    }


    public override void ExecuteScript()
    {

    }

    public override void EndScript()
    {
        base.EndScript();
    }
}
