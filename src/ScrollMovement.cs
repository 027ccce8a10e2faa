using UnityEngine;

public class ScrollMovement : MonoBehaviour
{
    public float yAmplitude = 0.05f;
    public float rotVel = 25;
    public float yVel = 1;

    // Use this for initialization
    void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
	{
        Vector3 pos = this.transform.position;
        // Adding sine times deltaTime gives a bob of 2*yAmplitude/yVel from top to bottom, 0.1
        // units with the defaults.
        pos.y += yAmplitude * Mathf.Sin(yVel * Time.time) * Time.deltaTime;
        this.transform.position = pos;
        this.transform.Rotate(Vector3.up, Time.deltaTime * rotVel);
	    
	}
}
