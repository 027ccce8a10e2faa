/*
 * Synchronizes a warrior enemy's animator parameters and enemy data over a Photon stream, and
 * hikaruMode shortens the animator payload. Sender and receiver must agree on hikaruMode and on
 * the order of values.
 */
using UnityEngine;

public class NetworkWarrior : NetworkEnemy
{
    public float lastAttackType = 0;

    public bool hikaruMode;

    protected override void SendAnimatorData(PhotonStream stream)
    {
        float speed = animator.GetFloat("Speed");
        float attackType = animator.GetFloat("AttackType");
        int selector = animator.GetInteger("Selector");
        float DetectingPlayer = animator.GetFloat("DetectingPlayer");

        stream.SendNext(speed);
        stream.SendNext(attackType);
        stream.SendNext(selector);
        stream.SendNext(DetectingPlayer);

        // In hikaruMode only the first four values are written. The receiver must also be in
        // hikaruMode, so that it skips reading the two integers below.
        if (hikaruMode) return ;

        int unsheatheAttack = animator.GetInteger("UnsheatheAttack");
        int idleSelector = animator.GetInteger("IdleSelector");

        stream.SendNext(unsheatheAttack);
        stream.SendNext(idleSelector);
    }

    protected override void ReceiveAnimatorData(PhotonStream stream)
    {
        float speed = (float)stream.ReceiveNext();
        float attackType = (float)stream.ReceiveNext();
        int selector = (int)stream.ReceiveNext();
        float isDetected = (float)stream.ReceiveNext();

        // All four values are read before this check. Returning during a game cinematic therefore
        // leaves the stream read up to where a hikaruMode sender stopped.
        if (hikaruMode)
        {
            if(MonoSingleton<GameManager>.instance.gameCinematic) return;
        }

        animator.SetFloat("Speed", speed);
        animator.SetFloat("AttackType", attackType);
        animator.SetInteger("Selector", selector);
        animator.SetFloat("DetectingPlayer", isDetected);

        if (hikaruMode) return;

        int unsheatheAttack = (int)stream.ReceiveNext();
        int idleSelector = (int)stream.ReceiveNext();

        animator.SetInteger("UnsheatheAttack", unsheatheAttack);
        animator.SetInteger("IdleSelector", idleSelector);
    }

    protected override void SendExtraData(PhotonStream stream)
    {

        // Five enemy fields go first, with the attention degree as an int, followed by the shared
        // enemy variables from the base class. ReceiveExtraData reads them in the same order.
        stream.SendNext(eds.isDead);
        stream.SendNext(eds.lightEnergy);
        stream.SendNext(eds.isVulnerable);
        stream.SendNext(eds.GetTargetPos());
        stream.SendNext((int)eds.attentionDegree);

        SendEnemyVars(stream);
    }

    protected override void ReceiveExtraData(PhotonStream stream)
    {

        eds.isDead = (bool)stream.ReceiveNext(); 
        eds.lightEnergy = (float)stream.ReceiveNext();
        eds.isVulnerable = (bool)stream.ReceiveNext();
        eds.SetTargetPos((Vector3)stream.ReceiveNext());
        eds.attentionDegree = (EnemyDataScript.AttentionDegrees)(int)stream.ReceiveNext();

        ReceiveEnemyVars(stream);
    }
}
