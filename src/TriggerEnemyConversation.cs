/*
 * Starts a scripted dialog between two spawned enemies once the player has stayed in the zone for
 * waitTime seconds, then watches the dialog until it ends. After the base checks, Update counts
 * time inside and calls TryToStartConv. It ends the conversation when no subtitle is current or
 * when an enemy can no longer talk, then stops both enemies and switches the trigger off. In
 * multiplayer, the master client queues itself on NetworkManager.enemyConversationQueue instead of
 * initialising, and TryToStartConv is mirrored to the other clients through an RPC carrying the
 * enemies' view IDs.
 */
using UnityEngine;
using UnityEngine.UI;

public class TriggerEnemyConversation : SafeTrigger
{
    [Header("Assignable Vars")]
    public string conversationID;
    public EnemyInstantiator enemy1;
    public EnemyInstantiator enemy2;

    [Header("Other Vars")]
    public float timer;
    public float timerEndConv;
    public bool convStarted;
    public bool convEnded;
    public EnemyController ec1;
    public EnemyController ec2;
    bool inside;
    bool setVoice;

    Vector3 originalScale;
    public PhotonView pView;

    public bool forceGroup = true;
    public float waitTime = 1;



    public override void Start()
    {
        if (MonoSingleton<GameManager>.instance.GetIsMultiplayer())
        {
            if (PhotonNetwork.isMasterClient)
            {
                // Non-master clients do nothing here; on them, ec1 and ec2 are set only by
                // TryToStartConvRPC.
                NetworkManager.enemyConversationQueue.Enqueue(this);
            }
        }
        else
        {
            DoStart();
        }
    }

    /// <summary>
    /// Expects both instantiators to have spawned their enemies; actor numbers 1 and 2 are written
    /// only when both controllers exist.
    /// </summary>
    public void DoStart()
    {
        base.Start();
        typeTrigger = TRIGGER_TARGET.ANY;

        ec1 = enemy1.instantiatedEnemy.GetComponent<EnemyController>();
        ec2 = enemy2.instantiatedEnemy.GetComponent<EnemyController>();

        if (ec1 == null || ec2 == null)
            return;

        ec1.convActorNum = 1;
        ec2.convActorNum = 2;

        originalScale = transform.localScale;
    }

    void Init()
    {
        convStarted = convEnded = false;
        timer = timerEndConv = 0;
        ec1.convState = -1;
        ec2.convState = -1;
    }

    public override bool Update()
    {
        // base.Update still returns true after hasTriggered, so the conversation keeps running
        // after it fires; only isEnabled being false, or an inactive object, stops this method.
        if (!base.Update())
        {
            return false;
        }
        if (enemy1 == null || enemy2 == null)
            return false;
        if (enemy1.instantiatedEnemy == null || enemy2.instantiatedEnemy == null)
            return false;

        // Voice numbers are assigned once, on the first frame both enemies exist.
        if(!setVoice && enemy1.instantiatedEnemy && enemy2.instantiatedEnemy)
        {
            setVoice = true;
            enemy1.instantiatedEnemy.GetComponent<AudioEnemyManager>().m_voiceNumber = 1;
            enemy2.instantiatedEnemy.GetComponent<AudioEnemyManager>().m_voiceNumber = 2;
        }

        if (inside)
        {
            timer += Time.deltaTime;
        }
        // Retried every frame until a start succeeds, because timer keeps growing while the player
        // stays inside.
        if (timer >= waitTime && !convStarted)
        {
            TryToStartConv();
        }

        if (convStarted && !convEnded)
        {
            if (MonoSingleton<GameManager>.instance.GetSubtitleScript().currentSubtitle == null && MonoSingleton<GameManager>.instance.GetSubtitleScript().currentSubPriority != SubtitleScript.subPriority.ENEMY_CONVERSATION)
            {
                // A dialog that finishes on its own ends 1 to 2 seconds later.
                timerEndConv = Random.Range(1f, 2f);
                convEnded = true;
            }
            if (!ec1.CanConversate() || !ec2.CanConversate())
            {
                // A value of -1 makes the countdown below pass zero in the same frame, so an
                // interrupted conversation stops at once.
                timerEndConv = -1;
                convEnded = true;
            }

            // Subtitles show while the player is inside or while the camera is within 15 units of
            // the first enemy.
            if (inside || GARRINO.CloserThanDistance(MonoSingleton<GameManager>.instance.GetMainCamera().transform.position, ec1.transform.position, 15f))
            {
                MonoSingleton<GameManager>.instance.GetSubtitleScript().hideSubtitles = false;
            }
            else
            {
                MonoSingleton<GameManager>.instance.GetSubtitleScript().hideSubtitles = true;
            }
        }


        if (convEnded)
        {
            timerEndConv -= Time.deltaTime;
            if (timerEndConv < 0)
            {
                // Setting isEnabled to false makes base.Update return false from the next frame,
                // so this is the last pass.
                inside = false;
                hasTriggered = true;
                isEnabled = false;
                ec1.StopConversation();
                ec2.StopConversation();
            }
        }
        return true;
    }



    /// <summary>
    /// Does not call the base; entering only starts the wait count and unhides subtitles.
    /// </summary>
    protected override void DoTriggerEnter(Collider c)
    {
        inside = true;
        MonoSingleton<GameManager>.instance.GetSubtitleScript().hideSubtitles = false;
    }

    protected override void DoTriggerExit(Collider c)
    {
        inside = false;
        // Leaving restarts the wait, so waitTime needs an unbroken stay.
        timer = 0;
    }

    

    [PunRPC]
    public void TryToStartConv()
    {
        if (ec1 == null || ec2 == null)
        {
            Debug.LogError("Error, enemyController not assigned to conversation!");
            return;
        }

        // The master forwards every attempt before its own checks, including attempts that then
        // fail locally.
        if (MonoSingleton<GameManager>.instance.MultiAndMaster())
        {
            pView.RPC("TryToStartConvRPC", PhotonTargets.Others, ec1.pView.viewID, ec2.pView.viewID);
        }

        // Starts only when no subtitle of any priority is playing.
        if (ec1.CanConversate() && ec2.CanConversate() && MonoSingleton<GameManager>.instance.GetSubtitleScript().currentSubPriority == SubtitleScript.subPriority.NONE)
        {
            MonoSingleton<GameManager>.instance.LaunchDialog(conversationID, SubtitleScript.subPriority.ENEMY_CONVERSATION, forceGroup);
            convStarted = true;
            timer = 0;
            ec1.convState = 0;
            ec2.convState = 0;
            MonoSingleton<aiBlackboard>.instance.SetCurrentConvActor(-1);
            MonoSingleton<GameManager>.instance.GetSubtitleScript().convObject = gameObject;

            ReseteableTriggered();
        }
    }

    [PunRPC]
    public void TryToStartConvRPC(int pView1, int pView2)
    {
        // Resolves the two enemies from the master's view IDs.
        ec1 = PhotonView.Find(pView1).GetComponent<EnemyController>();
        ec2 = PhotonView.Find(pView2).GetComponent<EnemyController>();
        TryToStartConv();
    }


    public override void TriggerReset()
    {
        base.TriggerReset();

        // Init runs even when resetteable is false, and a running enemy conversation subtitle is
        // also cut.
        Init();
        if(MonoSingleton<GameManager>.instance.GetSubtitleScript().currentSubtitle != null && MonoSingleton<GameManager>.instance.GetSubtitleScript().currentSubPriority == SubtitleScript.subPriority.ENEMY_CONVERSATION)
            MonoSingleton<GameManager>.instance.GetSubtitleScript().DisableCurrentConversation();

        transform.localScale = originalScale;
    }
}
