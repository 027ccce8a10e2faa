using UnityEngine;
using DG.Tweening;

/// <summary>
/// Script encargado de darle a los attack normals la capacidad de activar y desactivar
/// el hitbox
/// </summary>
public class NormalAttackController : MonoBehaviour {

    // Tiempo que se demora en ir haciendo grande el hitbox
    public float hitBoxDelay;

    // Tiempo que es tamaño maximo
    public float hitBoxTime;

    float timer;
    float timerBefore;

    Collider hitBox;
    GameObject summoner;          // Enemigo que hizo la invocacion 

    void Start () {
        timer = hitBoxDelay;
        hitBox = transform.GetComponent<Collider>();
        // Starts off and is enabled only when the delay runs out.
        hitBox.enabled = false;
    }

    public GameObject GetSummoner()
    {
        return summoner;
    }

    public void SetSummoner(GameObject enemy)
    {
        summoner = enemy;
    }

    void Update () {
        timerBefore = timer;
        timer -= Time.deltaTime;
        // Fires only on the frame the timer crosses zero. If hitBoxDelay is zero or less it never
        // fires, so the hitbox stays off and no Destroy is scheduled.
        if(timerBefore> 0 && timer <= 0)
        {
            Destroy(this.gameObject, hitBoxTime);
            hitBox.enabled = true;
        }
	}
}
