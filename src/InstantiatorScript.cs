using UnityEngine;

/// <summary>
/// Creates one copy of prefab at this transform when it wakes; the copy is kept in go for the
/// scripts that need it (Yami's area-attack shield).
/// </summary>
public class InstantiatorScript : MonoBehaviour
{
    public GameObject prefab;
    public GameObject go;

    void Awake()
    {
        go = Instantiate(prefab, transform.position, transform.rotation) as GameObject;
    }
}
