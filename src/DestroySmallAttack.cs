using UnityEngine;

/// <summary>
/// Yami's small shadow blast: it flies towards its target at speed. YamiController sets both
/// after spawning it; the player's deflection destroys it through DestroySmallKame.
/// </summary>
public class DestroySmallAttack : MonoBehaviour
{
    public Transform target;
    public float speed = 20f;

    void Update()
    {
        if (target == null)
        {
            return;
        }
        transform.position = Vector3.MoveTowards(transform.position, target.position, speed * Time.deltaTime);
    }

    public void DestroySmallKame()
    {
        Destroy(gameObject);
    }
}
