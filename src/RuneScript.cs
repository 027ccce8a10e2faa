/*
 * Shows one rune from a texture atlas through a particle system, emitting only while activated
 * with a non-negative id.
 */
using UnityEngine;

public class RuneScript : MonoBehaviour
{
    public int runeId = -1;
    public bool isActive = false;

    ParticleSystem pSystem;

    void Awake()
    {
        pSystem = GetComponent<ParticleSystem>();
        pSystem.EnableEmission(false);
    }

    public void FadeOut()
    {
        pSystem.EnableEmission(false);
    }

    /// <summary>
    /// A negative id keeps emission off even when activated.
    /// </summary>
    public void FadeIn()
    {
        if (runeId >= 0)
            pSystem.EnableEmission(true);
    }

    public void SetRuneNum(int id)
    {
        runeId = id;

        if (runeId < 0)
        {
            FadeOut();
            return;
        }

        // Atlas cell from the id, eight per row: id 11 gives x 3 and y 1, so the offset is (0.375,
        // 0.25).
        int x = runeId % 8;
        int y = runeId / 8;

        GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2((float)x / 8.0f, (float)y / 4.0f));
    }

    public void Activate(bool setActive)
    {
        isActive = setActive;

        if (setActive)
        {
            FadeIn();
        }
        else
        {
            FadeOut();
        }
    }
}
