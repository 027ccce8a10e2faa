/*
 * Switches a wall object between four shapes, I, L, T and X. Each Show method activates one child
 * object and deactivates the other three, so exactly one is visible after any call.
 */
using UnityEngine;

public class VR_WallGetter : MonoBehaviour {

	public GameObject I_Wall;
	public GameObject L_Wall;
	public GameObject T_Wall;
	public GameObject X_Wall;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void ShowIWall()
	{
		I_Wall.SetActive(true);
		L_Wall.SetActive(false);
		T_Wall.SetActive(false);
		X_Wall.SetActive(false);
	}

	public void ShowLWall()
	{
		I_Wall.SetActive(false);
		L_Wall.SetActive(true);
		T_Wall.SetActive(false);
		X_Wall.SetActive(false);
	}
	
	public void ShowTWall()
	{
		I_Wall.SetActive(false);
		L_Wall.SetActive(false);
		T_Wall.SetActive(true);
		X_Wall.SetActive(false);
	}
	
	public void ShowXWall()
	{
		I_Wall.SetActive(false);
		L_Wall.SetActive(false);
		T_Wall.SetActive(false);
		X_Wall.SetActive(true);
	}
}
