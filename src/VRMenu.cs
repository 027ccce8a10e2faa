using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Menu component exposing an avatar image slot for the inspector.
/// </summary>
public class VRMenu : MonoBehaviour
{
    public Image avatar;

    private void Awake()
    {
    }
    
    private void OnEnable()
    {
    }
    
    // Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	private void SetAvatarImage(Texture2D img, bool flip = false)
	{
	}

    public void OpenPublicWorkshop()
    {
      
    }

    public void OpenPersonalWorkshop()
    {
       
    }
}
