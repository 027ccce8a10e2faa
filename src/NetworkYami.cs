/*
 * Synchronizes a Yami enemy's animator values and enemy data over a Photon stream, with send and
 * receive order kept identical. The owner's CanBeKilledLastHit result reaches remote copies
 * through canbeKilledRemote.
 */
using UnityEngine;

public class NetworkYami : NetworkEnemy
{
    public YamiController yamiC;
    public bool canbeKilledRemote;

    protected override void AwakeManually()
    {
        base.AwakeManually();
        // Falls back to the YamiController on this object when none was assigned.
        if(yamiC == null)
        {
            yamiC = GetComponent<YamiController>();
        }
    }

    protected override void SendAnimatorData(PhotonStream stream)
    {
        float speed = animator.GetFloat("Speed");
        int lookAround = animator.GetInteger("LookAround");
        int selector = animator.GetInteger("Selector");

        stream.SendNext(speed);
        stream.SendNext(lookAround);
        stream.SendNext(selector);
    }

    protected override void ReceiveAnimatorData(PhotonStream stream)
    {
        // Reads Speed, LookAround, then Selector, the order SendAnimatorData writes them.
        animator.SetFloat("Speed", (float)stream.ReceiveNext());
        animator.SetInteger("LookAround", (int)stream.ReceiveNext());
        animator.SetInteger("Selector", (int)stream.ReceiveNext());
    }

    protected override void SendExtraData(PhotonStream stream)
    {

        stream.SendNext(eds.isDead);
        stream.SendNext(eds.lightEnergy);
        stream.SendNext(eds.w_unsheathed);
        stream.SendNext(eds.isVulnerable);
        stream.SendNext(eds.GetTargetPos());
        stream.SendNext((int)eds.attentionDegree);

        // Written after the six data fields and before the base enemy variables. ReceiveExtraData
        // reads it at the same position into canbeKilledRemote.
        stream.SendNext(yamiC.CanBeKilledLastHit());

        SendEnemyVars(stream);
    }

    protected override void ReceiveExtraData(PhotonStream stream)
    {
        eds.isDead = (bool)stream.ReceiveNext();
        eds.lightEnergy = (float)stream.ReceiveNext();
        eds.w_unsheathed = (bool)stream.ReceiveNext();
        eds.isVulnerable = (bool)stream.ReceiveNext();
        eds.SetTargetPos((Vector3)stream.ReceiveNext());
        eds.attentionDegree = (EnemyDataScript.AttentionDegrees)(int)stream.ReceiveNext();

        canbeKilledRemote = (bool)stream.ReceiveNext();



        ReceiveEnemyVars(stream);

    }

}
