using UnityEngine;

/// <summary>
/// The editor's ground (the ground row of the tile grid). It is fitted to the level's size: a shape
/// and a size from the table in VRInfoContainer, or a custom size. The ground fills the grid's row
/// 0, from (0, 0, 0) to (x, 1, z), so a ray hitting its top lands on row 1.
/// </summary>
public class VRGroundGetter : MonoBehaviour
{
    public int shape = 0;
    public int dimension = 0;

    /// <summary>
    /// Size in tiles currently given to the ground.
    /// </summary>
    public Vector3 groundSize = Vector3.one;

    public void SetShape(int newShape)
    {
        shape = newShape;
        ApplyTableSize();
    }

    public void SetDimension(int newDimension)
    {
        dimension = newDimension;
        ApplyTableSize();
    }

    public void SetCustomGround(Vector3 size)
    {
        SetGroundSize(size);
    }

    private void ApplyTableSize()
    {
        Vector3[,] sizes = MonoSingleton<VRInfoContainer>.instance.cubeMatrix_sizes;
        if (shape < 0 || shape >= sizes.GetLength(0) || dimension < 0 || dimension >= sizes.GetLength(1))
        {
            return;
        }
        SetGroundSize(sizes[shape, dimension]);
    }

    /// <summary>
    /// The ground's collider covers x by z tiles, one tile high.
    /// </summary>
    private void SetGroundSize(Vector3 size)
    {
        groundSize = new Vector3(size.x, 1f, size.z);
        BoxCollider box = transform.GetOrAddComponent<BoxCollider>();
        box.center = transform.InverseTransformPoint(new Vector3(size.x / 2f, 0.5f, size.z / 2f));
        Vector3 scale = transform.lossyScale;
        box.size = new Vector3(size.x / scale.x, 1f / scale.y, size.z / scale.z);
    }
}
