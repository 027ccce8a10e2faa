/*
 * Posts a falling-block impact sound when a collider tagged Penetrable enters this trigger; the
 * block and hit materials chosen in the inspector form the event path.
 */
using UnityEngine;

public class AudioFallingBlockHitTrigger : MonoBehaviour
{
    public enum HitMaterial { None, Water, Rock}
    public enum BlockMaterial {None, Wood, Rock }
    [SerializeField] HitMaterial m_hitMaterial;
    [SerializeField] BlockMaterial m_blockMaterial;
    string m_thisBlockMaterial;
    string m_thisHitMaterial;
    // Use this for initialization
    void Start()
    {
        // ToString yields the enum member names, so Wood and Water give
        // ActionEvent/FallingBlocks/Wood/Hit/Water.
        m_thisHitMaterial = m_hitMaterial.ToString();
        m_thisBlockMaterial = m_blockMaterial.ToString();
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag("Penetrable"))
        {
            // The event is posted on the entering object, not on this one.
            MonoSingleton<AudioManager>.instance.PostEvent("ActionEvent/FallingBlocks/" + m_thisBlockMaterial + "/Hit/" + m_thisHitMaterial, col.gameObject);            
        }
    }
}
