/*
 * Makes a shot flash: on Awake the transform's X scale grows to maxScale over increaseTime, then
 * shrinks back to 1 over decreaseTime, and then the object destroys itself. Each step starts the
 * next from its tween's completion callback.
 */
using UnityEngine;
using DG.Tweening;

public class SniperShoot_Mesh : MonoBehaviour
{
    public float increaseTime = 0.2f;
    public float maxScale = 10f;
    public float decreaseTime = 0.75f;
    // Use this for initialization
    void Awake()
    {
        DoSniperShootMesh();
    }

    public void DoSniperShootMesh()
    {
        TweenCallback disableSniperShootMesh = new TweenCallback(DisableSniperShootMesh);
        transform.DOScaleX(maxScale, increaseTime).SetEase(Ease.OutQuart).OnComplete(disableSniperShootMesh);
    }

    public void DisableSniperShootMesh()
    {
        TweenCallback disableSniperLaser_Mesh = new TweenCallback(DisableSniperLaser_Mesh);
        transform.DOScaleX(1, decreaseTime).SetEase(Ease.InExpo).OnComplete(disableSniperLaser_Mesh);
    }

    public void DisableSniperLaser_Mesh()
    {
        GameObject.Destroy(this.gameObject);

    }
}
