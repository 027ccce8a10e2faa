using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Does the engine's part of starting the game: sets the data folders, builds the first scene's objects in
/// code (as the scene file would hold them), and runs the player loop until the game quits or the frame
/// limit is reached. Usage: dotnet run --project host [dataFolder] [maxFrames]
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string folder = Path.GetFullPath(args.Length > 0 ? args[0] : "host-data");
        int maxFrames = args.Length > 1 ? int.Parse(args[1]) : 600;
        Directory.CreateDirectory(Path.Combine(folder, "persistent"));
        PlayerLoopDriver.SetDataFolders(folder, Path.Combine(folder, "persistent"));

        BuildFirstScene();

        int frames = PlayerLoopDriver.Run(maxFrames);
        foreach (GameObject root in UnityEngine.Object.FindObjectsOfType<GameObject>())
        {
            if (root.transform.parent == null)
            {
                Console.WriteLine("Live: " + root.name);
            }
        }
        Console.WriteLine(PlayerLoopDriver.HasQuit
            ? "The game quit after " + frames + " frame(s)."
            : "Stopped at the frame limit (" + frames + " frames).");
        return 0;
    }

    public const string FirstScene = "MainMenu";

    /// <summary>
    /// The first scene: the main camera, the scene manager with its scene list, and the GameManager object
    /// with its AudioMixerManager and the mixer assets the inspector would hold.
    /// </summary>
    public static void BuildFirstScene()
    {
        PlayerLoopDriver.SetBuildScenes(FirstScene, "LoadingScreen");
        GameObject camera = new GameObject("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";

        SceneDatabase scenes = ScriptableObject.CreateInstance<SceneDatabase>();
        scenes.scenes.Add(new MySceneData { id = 0, sceneName = FirstScene, isGameScene = false, name = "Main menu" });
        scenes.scenes.Add(new MySceneData { id = 1, sceneName = "LoadingScreen", isGameScene = false, name = "Loading" });
        new GameObject("GARRINOSceneManager").AddComponent<GARRINOSceneManager>().sceneDatabase = scenes;

        GameObject canvasGlobal = new GameObject("CanvasGlobal", typeof(Canvas));
        new GameObject("Fade", typeof(UnityEngine.UI.Image)).transform.SetParent(canvasGlobal.transform);
        new GameObject("BlackBars", typeof(CanvasGroup), typeof(CanvasGroupTools)).transform.SetParent(canvasGlobal.transform);
        foreach (string canvas in new[] { "CanvasGame", "Canvas3D", "CanvasCamera", "CanvasInteractive" })
        {
            new GameObject(canvas, typeof(Canvas), typeof(CanvasGroup), typeof(CanvasGroupTools));
        }
        new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem), typeof(InControl.InControlInputModule));

        GameObject manager = new GameObject("GameManager");
        AudioMixerManager mixers = manager.AddComponent<AudioMixerManager>();
        mixers.m_mixer = new UnityEngine.Audio.AudioMixer { name = "MasterMixer" };
        mixers.m_aragamiMixer = new UnityEngine.Audio.AudioMixer { name = "AragamiMixer" };
        mixers.m_environmentMixer = new UnityEngine.Audio.AudioMixer { name = "EnvironmentMixer" };
        manager.AddComponent<GameManager>();
    }
}
