using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The host builds the first scene and runs frames; GameManager boots its singletons and the
/// Steam start check asks the game to quit at the end of the first frame.
/// </summary>
public class StartTests
{
    [Fact]
    public void HostBootsGameManagerAndQuitsAtTheSteamCheck()
    {
        GameProcess.New();
        string folder = Path.Combine(Path.GetTempPath(), "game-start-test");
        Directory.CreateDirectory(folder);
        PlayerLoopDriver.SetDataFolders(folder, folder);
        Program.BuildFirstScene();

        int frames = PlayerLoopDriver.Run(30);

        Assert.Equal(1, frames);
        Assert.True(PlayerLoopDriver.HasQuit);
        GameManager gm = MonoSingleton<GameManager>.instance;
        Assert.NotNull(gm.data);
        Assert.NotNull(gm.levelState);
        Assert.NotNull(gm.audioMixerManager);
        Assert.True(PlayerLoopDriver.QuitRequested);
        Assert.Equal("MainMenu", gm.levelState.currentSceneData.sceneName);
    }
}
