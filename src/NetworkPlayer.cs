/*
 * Synchronizes a player character's animator and controller state over a Photon stream. It also
 * exposes RPCs that replay triggers, deaths, respawns, shadow brushes, kill parameters and skins
 * on remote copies. Each Send method writes values in the exact order its Receive counterpart
 * reads them, so both must change together. The owner's movement flags are kept in private fields
 * and read through the GetRemote getters rather than applied to the controller.
 */
using UnityEngine;
using RAIN.Control;

public class NetworkPlayer : NetworkCharacter
{

    public PlayerController pControllerScript;

    /// <summary>
    /// Written only by ReceiveExtraData. They hold the owner's latest reported state.
    /// </summary>
    private bool remoteSprinting = false;
    private bool remoteWalking = false;
    private bool remoteCrouching = false;
    private bool remoteGrounded = false;



    public bool GetRemoteSprinting()
    {
        return remoteSprinting;
    }
    public bool GetRemoteWalking()
    {
        return remoteWalking;
    }
    public bool GetRemoteCrouching()
    {
        return remoteCrouching;
    }
    public bool GetRemoteGrounded()
    {
        return remoteGrounded;
    }

    protected override void AwakeManually()
    {
        base.AwakeManually();
        if(pControllerScript == null)
        {
            // Falls back to the PlayerController on this object when none was assigned in the
            // inspector.
            pControllerScript = GetComponent<PlayerController>();
        }
    }

    protected override void SendAnimatorData(PhotonStream stream)
    {
        bool isCinematic = pControllerScript.cinematic;
        // The cinematic flag always goes first. When it is true nothing else is written, and
        // ReceiveAnimatorData returns right after reading it, so the two sides stay aligned.
        stream.SendNext(isCinematic);
        
        if (isCinematic)
        {
            return;
        }
        else
        {
            stream.SendNext(animator.GetFloat("Movement"));
            stream.SendNext(animator.GetFloat("Speed"));

            stream.SendNext(animator.GetBool("Sprint"));
            stream.SendNext(animator.GetBool("CreateShadow"));
            stream.SendNext(animator.GetBool("Waiting"));
        }
    }

    protected override void ReceiveAnimatorData(PhotonStream stream)
    {
        bool isCinematic = (bool)stream.ReceiveNext();

        if (isCinematic) return;

        float move = (float)stream.ReceiveNext();
        float speed = (float)stream.ReceiveNext();
        bool sprint = (bool)stream.ReceiveNext();
        bool createShadow = (bool)stream.ReceiveNext();
        bool waiting = (bool)stream.ReceiveNext();

        animator.SetFloat("Movement", move);
        animator.SetFloat("Speed", speed);
        
        animator.SetBool("Sprint", sprint);
        animator.SetBool("CreateShadow", createShadow);
        animator.SetBool("Waiting", waiting);

        // The received sprint value also updates the controller's sprint state, not only the
        // animator parameter.
        pControllerScript.SetSprinting(sprint);
    }

    protected override void SendExtraData(PhotonStream stream)
    {
        // Writes thirteen values in a fixed order: walk, sprint, crouch and ground flags; teleport
        // type as an int; shadow creation; arm and hand emission; green then red shader energy;
        // shadow particle emission; speed; direction. ReceiveExtraData reads them back in the same
        // order.
        stream.SendNext(pControllerScript.IsWalking());
        stream.SendNext(pControllerScript.IsSprinting());
        stream.SendNext(pControllerScript.IsCrouching());
        stream.SendNext(pControllerScript.IsGrounded());
        stream.SendNext((int)pControllerScript.teleportType);
        stream.SendNext(pControllerScript.creatingShadow);

        stream.SendNext(pControllerScript.shadowSystemsController.particlesShadowsArm.emit);
        stream.SendNext(pControllerScript.shadowSystemsController.particlesShadowsHand.emit);
        stream.SendNext(pControllerScript.GetShaderEnergy());
        stream.SendNext(pControllerScript.GetShaderEnergyRed());

        stream.SendNext(pControllerScript.shadowSystemsController.particlesShadows.IsEmissionEnabled());

        stream.SendNext(pControllerScript.speed);

        stream.SendNext(pControllerScript.direction);
    }
    protected override void ReceiveExtraData(PhotonStream stream)
    {
        //WALK,SPRINT,CROUCH,GROUND
        remoteWalking = (bool)stream.ReceiveNext();
        remoteSprinting = (bool)stream.ReceiveNext();
        remoteCrouching = (bool)stream.ReceiveNext();
        remoteGrounded = (bool)stream.ReceiveNext();
        // The enum travels as an int and is cast back, so both ends need the same enum numbering.
        pControllerScript.teleportType = (PlayerController.TeleportType)(int)stream.ReceiveNext();
        //CREATESHADOW
        bool creating = (bool)stream.ReceiveNext();
        pControllerScript.creatingShadow = creating;
        // Besides storing the flag, the brush summoning is driven with the same value.
        pControllerScript.shadowSystemsController.SummoningShadowBrush(creating);

        //Emission particles shadows
        pControllerScript.shadowSystemsController.particlesShadowsArm.emit = (bool)stream.ReceiveNext();
        pControllerScript.shadowSystemsController.particlesShadowsHand.emit = (bool)stream.ReceiveNext();

        float vShadowEnergyG = (float)stream.ReceiveNext();
        float vShadowEnergyR = (float)stream.ReceiveNext();
        pControllerScript.SetShaderEnergy(vShadowEnergyG, vShadowEnergyR);

        pControllerScript.shadowSystemsController.particlesShadows.EnableEmission((bool)stream.ReceiveNext(), false);

        float speed = (float)stream.ReceiveNext();
        Vector3 direction = (Vector3)stream.ReceiveNext();

        pControllerScript.speed = speed;
        pControllerScript.direction = direction;
    }

    /********************NET FUNCTIONS FOR THE PLAYER MODEL****************/

    [PunRPC]
    public void SetTriggerRemote(string triggerName)
    {
        // Fetches the Animator if the field is not set yet, so a trigger that arrives early still
        // plays.
        if(animator == null)
        {
            animator = GetComponent<Animator>();
        }
        animator.SetTrigger(triggerName);
    }

    [PunRPC]
    public void ResetTriggerRemote(string triggerName)
    {
        // Unlike SetTriggerRemote, this does nothing when the animator is missing.
        if(animator == null)
        {
            return;
        }
        animator.ResetTrigger(triggerName);
    }
    
    [PunRPC]
    public void DoDieRemote()
    {
        StartCoroutine(pControllerScript.Die(null,true));
    }
    /// <summary>
    /// Overload that takes the killer; the parameterless version passes null. Both run Die as a
    /// coroutine with true as the second argument.
    /// </summary>
    [PunRPC]
    public void DoDieRemote(EnemyController killer)
    {
        StartCoroutine(pControllerScript.Die(killer, true));
    }

    [PunRPC]
    public void ResurrectRemote()
    {   
        pControllerScript.Reset(true);
    }

    [PunRPC]
    public void ResuInShrineRPC(Vector3 position)
    {
        // Moves the player first, then resets Ki and resurrects, so the reset happens at the
        // shrine position.
        transform.position = position;
        pControllerScript.shadowSystemsController.ResetKi();
        this.ResurrectRemote();
    }

    [PunRPC]
    public void ResuInCheckpoint(int index)
    {
        Transform position_;
        // Chooses the respawn by the player index the local GameManager reports: 0 uses respawnP1
        // and 1 uses respawnP2. Any other value keeps the current transform and logs an error.
        // index must be a valid position in checkpoints.
        if (GameManager.instance.GetMyPlayerIndex() == 0)
        {
            position_ = LevelState.instance.checkpoints[index].respawnP1;
        }
        else if (GameManager.instance.GetMyPlayerIndex() == 1)
        {
            position_ = LevelState.instance.checkpoints[index].respawnP2;
        }
        else { position_ = this.transform; Debug.LogError("Not prepared for more players"); }

        transform.position = position_.position;
        transform.rotation = position_.rotation;
        this.ResurrectRemote();
    }

    [PunRPC]
    public void CreateShadowBrushInPlaceRemote(Vector3 pos)
    {
        pControllerScript.shadowSystemsController.CreateShadowBrushInPlace(pos);
    }

    [PunRPC]
    public void SetKillVarsRemote(int killSelector, int typeKill)
    {
        // Writes TypeKill and KillSelector on the controller's animator rather than on this
        // class's animator field.
        pControllerScript.animator.SetInteger("TypeKill", typeKill);
        pControllerScript.animator.SetInteger("KillSelector", killSelector);
    }

    [PunRPC]
    public void SetSkinRemote(int skinI)
    {
        // Stores the index and then applies it, so skinIndex matches the skin shown.
        pControllerScript.skinIndex = skinI;
        pControllerScript.SetSkin(skinI);
    }

}
