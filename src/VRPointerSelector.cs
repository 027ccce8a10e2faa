using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The editor's on-screen pointer, tinted like the 3D pointer light to show what the pointer is
/// over.
/// </summary>
public class VRPointerSelector : MonoBehaviour
{
    public Image pointerImage;

    void Awake()
    {
        if (pointerImage == null)
        {
            pointerImage = GetComponent<Image>();
        }
    }

    public void SetColor(Color color)
    {
        pointerImage.color = color;
    }
}
