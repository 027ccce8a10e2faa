/*
 * Calls the base Step directly, queuing no steps and using no run-once guard.
 */
using UnityEngine;
using DG.Tweening;

public class CinematicScript_111_02 : CinematicScript
{
    public override void ExecuteScript()
    {
        Step();
    }
}
