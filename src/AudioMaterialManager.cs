/*
 * Tells footstep receivers what surface they are on. The inspector-chosen floor material is mapped
 * to a name, and trigger colliders push that name into any IAudioFootstepReceiver that enters or
 * stays inside. On exit they clear it with an empty string. Non-trigger use goes through the
 * public Set and Clear methods, which write the receiver's mesh slot instead of its trigger slot.
 * Without a Collider the component removes itself.
 */
using UnityEngine;


public class AudioMaterialManager : MonoBehaviour {
    private const string emptyMaterial = ""; 
    AudioEnemyManager m_audioEnemyManager;
    public string m_thisMaterial;
    bool isTrigger;

    public enum FloorMaterialSound { None, Grass, Stone, Gravel, Ground, Wood, Carpet, Brick, Water, Marble }
    public enum EventType { None, Trigger, CollisionObject }
    public enum ArchitectureType { None, Ground, Staircase, Roof }

    [SerializeField] public FloorMaterialSound m_floorMaterialSound;
    [SerializeField] public ArchitectureType m_architectureType;
    [SerializeField] public EventType m_eventType;

    void Awake()
    {
        if (GetComponent<Collider>() == null)
        {
            Destroy(this);
            return;
        }

        // Cached once, so changing the collider's trigger flag later does not change how the
        // trigger handlers below behave.
        isTrigger = GetComponent<Collider>().isTrigger;
    }

    // Use this for initialization
    void Start()
    {

        if (GetComponent<Collider>() == null)
        {
            Destroy(this);
            return;
        }

        SetMaterial();
    }
    /// <summary>
    /// Gravel shares the Stone name. None has no case, so m_thisMaterial keeps whatever value it
    /// already holds, such as one set in the inspector.
    /// </summary>
    void SetMaterial()
    {
        switch (m_floorMaterialSound)
        {
            case AudioMaterialManager.FloorMaterialSound.Carpet:
                m_thisMaterial = "Carpet";
                break;
            case AudioMaterialManager.FloorMaterialSound.Wood:
                m_thisMaterial = "Wood";
                break;
            case AudioMaterialManager.FloorMaterialSound.Grass:
                m_thisMaterial = "Grass";
                break;
            case AudioMaterialManager.FloorMaterialSound.Stone:
                m_thisMaterial = "Stone";
                break;
            case AudioMaterialManager.FloorMaterialSound.Gravel:
                m_thisMaterial = "Stone";
                break;
            case AudioMaterialManager.FloorMaterialSound.Brick:
                m_thisMaterial = "Brick";
                break;
            case AudioMaterialManager.FloorMaterialSound.Ground:
                m_thisMaterial = "Ground";
                break;
            case AudioMaterialManager.FloorMaterialSound.Water:
                m_thisMaterial = "Water";
                break;
            case AudioMaterialManager.FloorMaterialSound.Marble:
                m_thisMaterial = "Marble";
                break;
        }
    }

    void OnTriggerEnter(Collider col)
    {
        if (enabled == false) return;
        if (isTrigger == false) return;

        IAudioFootstepReceiver aam = col.GetComponent<IAudioFootstepReceiver>();
        if (aam == null) return;

        SetFootstepMaterial(aam, true);
    }

    /// <summary>
    /// Stay repeats the set on every physics step the receiver remains inside, so the trigger
    /// material is written again if anything else changed it meanwhile.
    /// </summary>
    void OnTriggerStay(Collider col)
    {
        if (enabled == false) return;
        if (isTrigger == false) return;

        IAudioFootstepReceiver aam = col.GetComponent<IAudioFootstepReceiver>();
        if (aam == null) return;

        SetFootstepMaterial(aam, true);
    }

    /// <summary>
    /// Exit clears the receiver's trigger slot with an empty string, whichever trigger last set it.
    /// </summary>
    void OnTriggerExit(Collider col)
    {
        if (enabled == false) return;
        if (isTrigger == false) return;

        IAudioFootstepReceiver aam = col.GetComponent<IAudioFootstepReceiver>();
        if (aam == null) return;

        ClearFootstepMaterial(aam, true);
    }

    /// <summary>
    /// The isTrigger parameter hides the field of the same name: true writes the receiver's trigger
    /// material, false its mesh material. A null receiver is ignored.
    /// </summary>
    public void SetFootstepMaterial(IAudioFootstepReceiver aam, bool isTrigger)
    {
        if (aam == null) return;
        if (isTrigger)
        {
            aam.SetFootstepTriggerMaterial(m_thisMaterial);
        }
        else
        {
            aam.SetFootstepMeshMaterial(m_thisMaterial);
        }
    }

    /// <summary>
    /// Mirrors SetFootstepMaterial, writing string.Empty to the same slot.
    /// </summary>
    public void ClearFootstepMaterial(IAudioFootstepReceiver aam, bool isTrigger)
    {
        if (aam == null) return;
        if (isTrigger)
        {
            aam.SetFootstepTriggerMaterial(string.Empty);
        }
        else
        {
            aam.SetFootstepMeshMaterial(string.Empty);
        }
    }


}
