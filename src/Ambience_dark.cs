using UnityEngine;



public class Ambience_dark : MonoBehaviour
{
    void Awake()
    {
        // Ambient light is a global render setting, so it stays black after this object is gone.
        RenderSettings.ambientLight = Color.black;
    }


    // Update is called once per frame
    void Update()
    {

    }
}
