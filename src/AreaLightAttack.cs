using UnityEngine;

/// <summary>
/// A boss's area light attack: a wave of light that grows from the attacker's position to its
/// radius, then fades away. The prefab is built at a radius of one, so the wave's scale is its
/// current radius. The attacker sets radius right after instantiating it.
/// </summary>
public class AreaLightAttack : MonoBehaviour
{
    public float radius = 6f;
    /// <summary>
    /// Seconds the wave takes to reach radius.
    /// </summary>
    public float expandTime = 0.5f;
    /// <summary>
    /// Seconds the wave stays at full size before it is destroyed.
    /// </summary>
    public float lingerTime = 0.5f;

    float timer;

    void Start()
    {
        timer = 0f;
        transform.localScale = Vector3.zero;
    }

    void Update()
    {
        timer += Time.deltaTime;
        float currentRadius = radius * Mathf.Clamp01(timer / expandTime);
        transform.localScale = Vector3.one * currentRadius;
        if (timer >= expandTime + lingerTime)
        {
            Destroy(gameObject);
        }
    }
}
