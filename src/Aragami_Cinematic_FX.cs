/*
 * Activates the objects in FXList one per NextFx call, in array order. A null entry is logged but
 * still uses up its turn, and calls past the end of the list only log an error.
 */
using UnityEngine;

public class Aragami_Cinematic_FX : MonoBehaviour {

    public GameObject[] FXList;

    int fxindex = 0;

	public void NextFx() {
        if (fxindex < FXList.Length)
        {
            if (FXList[fxindex] != null)
            {
                FXList[fxindex].SetActive(true);
            }
            else
            {
                Debug.LogError("FX object is null! " + fxindex);
            }
            fxindex = fxindex + 1;
        }
        else
        {
            Debug.LogError("FX list length and number of animation events not matching");
        }
	}
}
