using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIBlinkImage : MonoBehaviour
{
    public float blinkTime = 0.5f;
    public float minAlpha;
    public float maxAlpha = 1.0f;
    public Image img;

    void Start()
    {
        Reset();
        if (img != null)
        {
            // Fades from maxAlpha to minAlpha and back forever. SetUpdate(true) keeps it blinking
            // while timeScale is zero.
            img.DOFade(minAlpha, blinkTime).SetLoops(-1, LoopType.Yoyo).SetUpdate(true);
        }
    }

    void Reset()
    {
        // Estos checks son así porque el propio editor se queja si no hay componentes pues
        // le petas
        if (!img)
        {
            img = GetComponent<Image>();
        }

        if (!img)
        {
            Debug.LogError("Can't find img");
            // Removes only this component, so Start skips the fade.
            Destroy(this);
            return;
        }

        Color auxCol = img.color;
        auxCol.a = maxAlpha;
        img.color = auxCol;
    }
}
