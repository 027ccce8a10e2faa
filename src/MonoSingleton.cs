using UnityEngine;

/// <summary>
/// Base of the game's managers: there is one live object of T. instance returns the registered
/// object, else the one found in the scene, else a new GameObject carrying T (never while the
/// application is quitting). A second copy destroys its GameObject. Like any object, the
/// registered one goes with its scene; the game-wide ones are kept by DontDestroyOnLoad where the
/// game boots them (GameManager) or by themselves.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    #region STATIC

    private static T m_instance;

    /// <summary>
    /// Set in OnApplicationQuit, so objects destroyed while quitting don't create new singletons.
    /// </summary>
    public static bool applicationIsQuitting = false;

    public static T instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = (T)FindObjectOfType(typeof(T));
                if (m_instance == null && !applicationIsQuitting)
                {
                    // AddComponent runs Awake at once, which registers the new component.
                    GameObject singleton = new GameObject(typeof(T).Name);
                    m_instance = singleton.AddComponent<T>();
                }
            }
            return m_instance;
        }
    }

    #endregion

    #region UNITY_MESSAGES

    protected virtual void Awake()
    {
        if (m_instance == null)
        {
            m_instance = this as T;
        }

        if (m_instance != this)
        {
            // A second copy (for example the one in a reloaded scene) removes itself.
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        OnSingletonDestroy();
    }

    private void OnApplicationQuit()
    {
        applicationIsQuitting = true;
    }

    #endregion

    #region VIRTUAL_FUNCTIONS

    /// <summary>
    /// Called from OnDestroy on every copy; the registered one frees its place.
    /// </summary>
    public virtual void OnSingletonDestroy()
    {
        if (m_instance == this)
        {
            m_instance = null;
        }
    }

    #endregion
}
