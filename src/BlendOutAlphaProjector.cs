using UnityEngine;

/// <summary>
/// Fades the projector's decal out once enabled: the material's alpha goes from where it is to 0
/// in blendTime seconds. The material is copied at wake so other projectors keep theirs.
/// </summary>
[RequireComponent(typeof(Projector))]
public class BlendOutAlphaProjector : MonoBehaviour
{
    public float blendTime = 1f;

    Projector projector;

    void Awake()
    {
        projector = GetComponent<Projector>();
        projector.material = new Material(projector.material);
    }

    void OnDestroy()
    {
        if (projector)
        {
            Destroy(projector.material);
        }
    }

    void Update()
    {
        Color c = projector.material.color;
        c.a = Mathf.MoveTowards(c.a, 0f, Time.deltaTime / blendTime);
        projector.material.color = c;
    }
}
