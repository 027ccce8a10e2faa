/*
 * Marks a leap destination through leapEndPos. On Start it turns off every child mesh renderer
 * when the boss fight manager's hideSLPsOnPlay flag is set.
 */
using UnityEngine;

public class SoraLeapPoint : MonoBehaviour
{
    public Transform leapEndPos;

    private void Start()
    {
        if (MonoSingleton<SoraBossFightManager>.instance.hideSLPsOnPlay)
        {
            MeshRenderer[] mrs = GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer mr in mrs)
            {
                mr.enabled = false;
            }
        }
    }

    private void Update()
    {
    }
}
