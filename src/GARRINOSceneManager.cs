using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

/// <summary>
/// Loads the game's scenes by name. A load fades the screen to black first; with the loading
/// screen it goes through the loading scene, whose LoadingScreen asks for the real scene, which
/// is loaded in the background and shown once ActivateLoadedLevel is called.
/// </summary>
public class GARRINOSceneManager : MonoSingleton<GARRINOSceneManager>
{
    #region PUBLIC_VARIABLES

    public SceneDatabase sceneDatabase;

    /// <summary>
    /// The scene holding the LoadingScreen.
    /// </summary>
    public string loadingSceneName = "LoadingScreen";

    /// <summary>
    /// The scene the loading screen loads.
    /// </summary>
    public string sceneToLoad = string.Empty;

    public string currentSceneName = string.Empty;

    /// <summary>
    /// From the first LoadScene call until the new scene is loaded.
    /// </summary>
    public bool loadingCalled = false;

    /// <summary>
    /// While the screen is fading out or a scene is loading.
    /// </summary>
    public bool isLoading = false;

    /// <summary>
    /// The background load is ready and waits for ActivateLoadedLevel.
    /// </summary>
    public bool loadingComplete = false;

    public float loadingProgress = 0f;

    #endregion

    #region PRIVATE_VARIABLES

    private AsyncOperation asyncLoad;

    #endregion

    #region AWAKE_START_FUNCTIONS

    protected override void Awake()
    {
        base.Awake();
        if (instance != this)
        {
            return;
        }
        currentSceneName = SceneManager.GetActiveScene().name;
        SceneManager.sceneLoaded += SceneLoaded;
    }

    public override void OnSingletonDestroy()
    {
        base.OnSingletonDestroy();
        SceneManager.sceneLoaded -= SceneLoaded;
    }

    #endregion

    #region PUBLIC_FUNCTIONS

    /// <summary>
    /// Loads sceneName. nextScene loads the game scene after sceneName instead (after the last
    /// played game scene when sceneName is null). fadeTime is the fade to black before the load,
    /// additive keeps the current scenes, and dontDestroyOthers keeps the network objects of
    /// the current scene alive through a single load.
    /// </summary>
    public void LoadScene(string sceneName, bool nextScene = false, bool useLoadingScreen = false, float fadeTime = 0.5f, bool additive = false, bool dontDestroyOthers = false)
    {
        // The loading screen asks for the scene it was opened for: load it in the background.
        if (isLoading && asyncLoad == null && currentSceneName == loadingSceneName && sceneName == sceneToLoad)
        {
            StartCoroutine(LoadInBackground(sceneName));
            return;
        }

        if (nextScene)
        {
            if (string.IsNullOrEmpty(sceneName))
            {
                LevelState levelState = MonoSingleton<LevelState>.instance;
                sceneName = levelState.lastGameSceneData != null ? levelState.lastGameSceneData.sceneName : currentSceneName;
            }
            sceneName = NextGameScene(sceneName);
        }

        loadingCalled = true;
        isLoading = true;
        loadingComplete = false;
        loadingProgress = 0f;
        StartCoroutine(LoadRoutine(sceneName, useLoadingScreen, fadeTime, additive, dontDestroyOthers));
    }

    /// <summary>
    /// Loads the scene and restores the saved state of the level in it.
    /// </summary>
    public void LoadAndContinue(string sceneName)
    {
        MonoSingleton<GameManager>.instance.continueScene = true;
        LoadScene(sceneName);
    }

    public void RestartCurrentLevel()
    {
        LoadScene(currentSceneName);
    }

    /// <summary>
    /// Shows the scene loaded in the background.
    /// </summary>
    public void ActivateLoadedLevel()
    {
        if (asyncLoad != null)
        {
            asyncLoad.allowSceneActivation = true;
        }
    }

    /// <summary>
    /// The game scene after sceneName in the database's game order; "MainMenu" after the last one
    /// or for a scene that is not in the database.
    /// </summary>
    public string NextGameScene(string sceneName)
    {
        MySceneData scene = sceneDatabase.GetItemByName(sceneName);
        if (scene == null)
        {
            return "MainMenu";
        }
        int next = sceneDatabase.GetNextGamePosition(scene);
        if (next == -1)
        {
            return "MainMenu";
        }
        return sceneDatabase.FindItem(sceneDatabase.gameScenes[next]).sceneName;
    }

    #endregion

    #region LOADING

    private IEnumerator LoadRoutine(string sceneName, bool useLoadingScreen, float fadeTime, bool additive, bool dontDestroyOthers)
    {
        if (fadeTime > 0f)
        {
            MonoSingleton<GameManager>.instance.CameraFadeToBlack(fadeTime);
            yield return GARRINO.WaitForRealSeconds(fadeTime);
        }

        if (!additive && dontDestroyOthers)
        {
            foreach (PhotonView view in FindObjectsOfType<PhotonView>())
            {
                DontDestroyOnLoad(view.gameObject);
            }
        }

        if (useLoadingScreen)
        {
            sceneToLoad = sceneName;
            SceneManager.LoadScene(loadingSceneName);
        }
        else
        {
            SceneManager.LoadScene(sceneName, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
        }
    }

    private IEnumerator LoadInBackground(string sceneName)
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);
        operation.allowSceneActivation = false;
        asyncLoad = operation;
        while (!operation.isDone)
        {
            loadingProgress = operation.progress;
            // The engine stops at 0.9 until the scene may be activated.
            loadingComplete = operation.progress >= 0.9f;
            yield return null;
        }
    }

    private void SceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (mode == LoadSceneMode.Single)
        {
            currentSceneName = scene.name;
        }

        // The loading scene is a step of the load, not its end.
        if (scene.name == loadingSceneName && !string.IsNullOrEmpty(sceneToLoad))
        {
            return;
        }

        asyncLoad = null;
        sceneToLoad = string.Empty;
        loadingProgress = 1f;
        loadingComplete = false;
        isLoading = false;
        loadingCalled = false;
    }

    #endregion
}
