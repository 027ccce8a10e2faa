/*
 * Holds only an empty private UpdateState method.
 */
using UnityEngine;

public class NetworkState : MonoBehaviour
{
    private void UpdateState()
    {

    }

}
