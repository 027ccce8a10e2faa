/*
 * Runs the game's world systems end to end inside a booted first scene: light puzzles and hazards,
 * audio and music, camera and photo mode, and companion visuals. WorldScene.Boot starts a fresh
 * process with its own throwaway data folder, builds the first scene, runs one frame and stores
 * the GameManager. Its helpers then build players, HUD pieces and child components by hand, and
 * Player writes into the manager that Boot stored, so Boot comes first. Each test wires its
 * objects while they are inactive and then activates them. It drives frames with
 * PlayerLoopDriver.Frame or GameProcess.Frames, sets keys or raises Unity messages through
 * GameProcess.Raise, and checks component state and the Fabric events that were posted.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Shared scene for the world tests: the host's first scene, with a game scene's data, booted one frame.</summary>
static class WorldScene
{
    /// <summary>
    /// Set by each Boot call. Player writes into it, storing the new player in slot 0 of its
    /// players array. Because the field is static, it still holds the previous Boot's manager until
    /// the next Boot replaces it.
    /// </summary>
    public static GameManager gm;

    /// <summary>
    /// Gives every boot a new game process and a unique temp directory for both data folders, so
    /// one test's saved data never lands where another test reads. The scene is built, the
    /// GameManager singleton is cached, and one frame runs. With gameScene true (the default), the
    /// current scene data is then replaced by a game scene with id 5. Passing false leaves whatever
    /// scene data the build and the first frame produced.
    /// </summary>
    public static GameManager Boot(bool gameScene = true)
    {
        GameProcess.New();
        // The "N" format writes the GUID as 32 hex digits with no dashes, so each boot gets its
        // own directory under world-tests in the temp path.
        string folder = Path.Combine(Path.GetTempPath(), "world-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        PlayerLoopDriver.SetDataFolders(folder, folder);
        Program.BuildFirstScene();
        gm = MonoSingleton<GameManager>.instance;
        // The frame runs before the game-scene data below is set, so anything that frame reads
        // still sees the scene data the build left.
        PlayerLoopDriver.Frame();
        if (gameScene)
        {
            gm.levelState.currentSceneData = new MySceneData { id = 5, sceneName = "Level_1-1", isGameScene = true, name = "Level" };
        }
        return gm;
    }

    /// <summary>
    /// Adds every component while the object is inactive, so activation wakes them together with
    /// all their siblings already present. The new player is then registered as player one in the
    /// GameManager that Boot stored.
    /// </summary>
    public static PlayerController Player(Vector3 pos)
    {
        GameObject p = new GameObject("Aragami");
        p.SetActive(false);
        p.tag = "Player";
        p.transform.position = pos;
        p.AddComponent<CharacterController>();
        p.AddComponent<Animator>();
        PlayerController pc = p.AddComponent<PlayerController>();
        p.AddComponent<ShadowSystemsController>();
        // It is disabled before activation, so the SetActive(true) below never enables it and it
        // stays off for the test.
        p.AddComponent<AssassinationSystemsController>().enabled = false;
        p.SetActive(true);
        // Each call overwrites slot 0, so a second Player call in the same test replaces the first
        // player there.
        gm.players[0] = p;
        return pc;
    }

    /// <summary>The HUD's interaction bar with its slot prefab.</summary>
    public static UI_Interaction_Bar InteractionBar()
    {
        // The bar's slots look up input icons, so the GameManager gets an empty database instead
        // of none.
        MonoSingleton<GameManager>.instance.inputIconDB = ScriptableObject.CreateInstance<InputDatabase>();
        // Each image and text reference below points at its own named child made by Child, so the
        // slot component finds real objects behind every field it uses.
        GameObject slot = PlayerLoopDriver.CreatePrefab("Slot", typeof(RectTransform));
        UI_Interaction ui = slot.AddComponent<UI_Interaction>();
        ui.imgKey = Child<Image>(slot, "Key");
        ui.imgAction = Child<Image>(slot, "Action");
        ui.imgHoldBg = Child<Image>(slot, "HoldBg");
        ui.imgHold = Child<Image>(slot, "Hold");
        ui.txtKey = Child<Text>(slot, "KeyText");
        ui.txtHold = Child<Text>(slot, "HoldText");
        // The bar object carries a RectTransform, a CanvasGroup and CanvasGroupTools next to the
        // bar component, and it clones the slot prefab assigned below. The generator tests build
        // the bar before any generator so that the BREAK prompt can show.
        GameObject bar = new GameObject("UI_Interaction_Bar", typeof(RectTransform), typeof(CanvasGroup), typeof(CanvasGroupTools));
        UI_Interaction_Bar b = bar.AddComponent<UI_Interaction_Bar>();
        b.interactionSlotPrefab = slot;
        return b;
    }

    /// <summary>
    /// Makes a child named name under parent. Because worldPositionStays is false, its local
    /// transform starts at identity, so it sits exactly where the parent is. A T is added to the
    /// child and passed through Painted, so renderers come back with a material.
    /// </summary>
    public static T Child<T>(GameObject parent, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return Painted(go.AddComponent<T>());
    }

    /// <summary>A renderer gets the material its asset would hold.</summary>
    public static T Painted<T>(T c) where T : Component
    {
        // Only renderers are changed; any other component comes back untouched. Each call makes a
        // new Standard-shader material, so no two renderers built this way share one.
        Renderer r = c as Renderer;
        if (r != null)
        {
            r.sharedMaterial = new Material(Shader.Find("Standard"));
        }
        return c;
    }
    public static string[] Posted()
    {
        // Turns every recorded event into a string. A PlaySound keeps the bare event name, and any
        // other action adds ":" plus the action. For example, stopping the wood loop gives
        // "ActionEvent/FallingBlocks/Wood/Loop:StopSound". The tests search this array with
        // Contains and DoesNotContain.
        return Fabric.EventManager.Instance.PostedEvents.Select(e => e.eventName + (e.action == Fabric.EventAction.PlaySound ? "" : ":" + e.action)).ToArray();
    }


}

/// <summary>Light puzzles and hazards (generators, orbs, runes, barriers, the light destroyer, falling platforms, enemy lights).</summary>
public class LightPuzzleTests
{
    /// <summary>
    /// A rune needs a particle system on its own object and a painted mesh renderer. It is parented
    /// with local identity, so it sits at its barrier's or generator's origin.
    /// </summary>
    static RuneScript Rune(Transform parent)
    {
        GameObject go = new GameObject("Rune", typeof(ParticleSystem));
        go.transform.SetParent(parent, false);
        WorldScene.Painted(go.AddComponent<MeshRenderer>());
        return go.AddComponent<RuneScript>();
    }

    /// <summary>
    /// The box collider is what the tests read, next to isActive, to tell whether the barrier is
    /// up. The child light carries its own PointLightScript, and one rune is added from the start.
    /// </summary>
    static LightBarrier Barrier()
    {
        GameObject go = new GameObject("Barrier", typeof(BoxCollider));
        WorldScene.Painted(go.AddComponent<MeshRenderer>());
        GameObject light = new GameObject("BarrierLight", typeof(Light));
        light.transform.SetParent(go.transform, false);
        light.AddComponent<PointLightScript>();
        LightBarrier barrier = go.AddComponent<LightBarrier>();
        // Further runes go after this one. The runes test checks that the generators built later
        // hand out their runeIds to the runes in list order.
        barrier.runes.Add(Rune(go.transform));
        return barrier;
    }

    /// <summary>
    /// Each generator gets its own Room and Generators parents. Its trigger box is the zone the
    /// player enters. The hazards passed in are the barriers and runes that, as the tests check, go
    /// down when it breaks.
    /// </summary>
    static LightGenerator Generator(params LightHazard[] hazards)
    {
        Transform room = new GameObject("Room").transform;
        Transform group = new GameObject("Generators").transform;
        group.SetParent(room, false);
        GameObject go = new GameObject("Generator", typeof(BoxCollider));
        go.GetComponent<BoxCollider>().isTrigger = true;
        go.transform.SetParent(group, false);
        LightGenerator gen = go.AddComponent<LightGenerator>();
        // The orb, column and light are named children, and the particles come from a rune, so
        // every reference the generator touches is a real object.
        gen.orbMeshRenderer = WorldScene.Child<MeshRenderer>(go, "Orb");
        gen.columnMeshRenderer = WorldScene.Child<MeshRenderer>(go, "Column");
        gen.decorativeLight = WorldScene.Child<Light>(go, "Light");
        gen.runeParticles = Rune(go.transform);
        gen.hazards.AddRange(hazards);
        return gen;
    }

    [Fact]
    public void HoldingInteractAtAGeneratorBreaksItAndTheBarrierGoesDown()
    {
        WorldScene.Boot();
        LightGenerator.FreeMemory();
        WorldScene.InteractionBar();
        PlayerController player = WorldScene.Player(Vector3.zero);
        LightBarrier barrier = Barrier();
        LightGenerator gen = Generator(barrier);
        // One frame starts the barrier and the generator, so the asserts that follow see the
        // barrier up before anything is broken.
        PlayerLoopDriver.Frame();
        Assert.True(barrier.isActive);
        Assert.True(barrier.GetComponent<BoxCollider>().enabled);

        // The player walks into the generator's zone (the BREAK prompt shows) and holds Interact.
        GameProcess.Raise(gen, "OnTriggerEnter", player.GetComponent<Collider>());
        // Two frames let the prompt appear. F is then held from here on, and 70 frames are
        // expected to cover the whole hold.
        GameProcess.Frames(2);
        Input.SetKey(KeyCode.F, true);
        GameProcess.Frames(70);

        Assert.False(gen.IsActive);
        Assert.False(barrier.isActive);
        Assert.False(barrier.GetComponent<BoxCollider>().enabled);
        // The barrier's own rune goes out with it, not only the barrier and its collider.
        Assert.False(barrier.runes[0].isActive);
        string[] posted = WorldScene.Posted();
        Assert.Contains("ActionEvent/LightGenerator/Destroy", posted);
        Assert.Contains("ActionEvent/LightBarrier/Close", posted);
        // Breaking also writes the generator's position into the AI blackboard's decoyPos.
        Assert.Equal(gen.transform.position, MonoSingleton<aiBlackboard>.instance.decoyPos);
    }

    [Fact]
    public void ALampPlacedOffGoesDarkAtStart()
    {
        WorldScene.Boot();
        GameObject lamp = new GameObject("Lamp");
        Light bulb = WorldScene.Child<Light>(lamp, "Light");
        bulb.intensity = 2f;
        // The light starts at intensity 2. A PointLightScript placed with isOn false must bring it
        // to 0 within two frames of starting.
        bulb.gameObject.AddComponent<PointLightScript>().isOn = false;
        GameProcess.Frames(2);
        Assert.Equal(0f, bulb.intensity);
    }

    /// <summary>A light without a summoner, started (GATEKEEP at its own place).</summary>
    static EnemyLight Light()
    {
        GameObject go = new GameObject("EnemyLight", typeof(Light));
        // The light stays inactive while the fx child, PointLightScript, EnemyLight and its
        // particle, collider and prefab references are attached. Its start-up on activation
        // therefore finds all of them, and the frame at the end runs that start-up. The light has
        // no summoner, so it stays in GATEKEEP at its own place.
        go.SetActive(false);
        GameObject fx = new GameObject("Fx");
        fx.transform.SetParent(go.transform, false);
        go.AddComponent<PointLightScript>();
        EnemyLight light = go.AddComponent<EnemyLight>();
        light.particlesLight = WorldScene.Child<ParticleSystem>(go, "Light");
        light.particlesPulse = WorldScene.Child<ParticleSystem>(go, "Pulse");
        light.colliderExplosion = go.AddComponent<SphereCollider>();
        light.particlesLightExplosionPrefab = PlayerLoopDriver.CreatePrefab("Explosion");
        go.SetActive(true);
        PlayerLoopDriver.Frame();
        return light;
    }

    [Fact]
    public void AnEnemyLightStartedFromTheSaveExplodesAndGoesOff()
    {
        WorldScene.Boot();
        EnemyLight light = Light();
        Assert.Equal(EnemyLight.ENEMY_LIGHT_STATE.GATEKEEP, light.currentState);

        // LevelState's continue starts every enemy light the save lists as triggered.
        light.TriggerStart();
        // Twelve frames after TriggerStart are expected to be enough for the light to explode,
        // post the explode event, turn OFF and disable its explosion collider.
        GameProcess.Frames(12);

        Assert.True(light.hasExploded);
        Assert.Equal(EnemyLight.ENEMY_LIGHT_STATE.OFF, light.currentState);
        Assert.False(light.colliderExplosion.enabled);
        Assert.Contains("Enemies/Warrior/Attacks/EnemyLight/Explosion/Explode", WorldScene.Posted());
    }

    [Fact]
    public void ASummonedLightKeepsItsPostForItsWholeGatekeepTimeEachTimeItArrives()
    {
        WorldScene.Boot();
        EnemyLight light = Light();
        GameObject warrior = new GameObject("Warrior");
        // The warrior is inactive, so none of its scripts run. It only gives the light a summoner,
        // which makes the light follow SetTargetPos.
        warrior.SetActive(false);
        light.summoner = warrior.AddComponent<EnemyDataScript>();
        // Each of the two passes sets a target 0.1 to the right, so the light arrives almost at
        // once. It must still be in GATEKEEP after 2 and after 42 frames, and be IDLE after 72.
        // Because the second pass must match the first, the one-second gatekeep timer has to start
        // over on every arrival.
        light.gatekeepTime = 1f;
        for (int chase = 0; chase < 2; chase++)
        {
            light.SetTargetPos(light.transform.position + Vector3.right * 0.1f);
            GameProcess.Frames(2);
            Assert.Equal(EnemyLight.ENEMY_LIGHT_STATE.GATEKEEP, light.currentState);
            GameProcess.Frames(40);
            Assert.Equal(EnemyLight.ENEMY_LIGHT_STATE.GATEKEEP, light.currentState);
            GameProcess.Frames(30);
            Assert.Equal(EnemyLight.ENEMY_LIGHT_STATE.IDLE, light.currentState);
        }
    }

    [Fact]
    public void AnExploderLightChecksItsSightEachQuarterSecondAndArmsWhenThePlayerLeavesCover()
    {
        WorldScene.Boot();
        EnemyLight light = Light();
        light.exploderLight = true;
        // With radius 3, the ray's limit of twice the radius is 6. The wall at z 4 is 4 from the
        // light at the origin, so it lies inside that limit.
        light.colliderExplosion.radius = 3f;
        PlayerController player = WorldScene.Player(new Vector3(0f, 0f, 2f));
        // The player is put on the _col_player layer. Its chest bone is its own root at z 2, so
        // the sight checks read a real transform.
        player.gameObject.layer = LayerMask.NameToLayer("_col_player");
        player.boneChest = player.transform;
        // Its ray towards the player must meet geometry within twice its radius: a wall behind him.
        new GameObject("Wall", typeof(BoxCollider)).transform.position = new Vector3(0f, 0f, 4f);
        GameObject cover = new GameObject("Cover", typeof(BoxCollider));
        // The cover box at z 1 sits between the light at the origin and the player at z 2.
        cover.transform.position = new Vector3(0f, 0f, 1f);

        // The player stays in the light's zone, behind cover at its first check (a quarter second
        // in), then steps out: the next check arms it.
        for (int i = 0; i < 40; i++)
        {
            // Cover is present for i from 0 to 19 and gone from i 20. OnTriggerStay is raised
            // every frame, so the light sees a player in its zone each frame. It must never arm
            // while cover stands, and it must be armed once the 40 frames are done.
            cover.SetActive(i < 20);
            PlayerLoopDriver.Frame();
            GameProcess.Raise(light, "OnTriggerStay", player.GetComponent<Collider>());
            Assert.False(i < 20 && light.explosionModeTriggered);
        }
        Assert.True(light.explosionModeTriggered);
    }

    [Fact]
    public void AFallingPlatformShakesThenDropsItsPiecesAndAResetPutsThemBack()
    {
        WorldScene.Boot();
        PlayerController player = WorldScene.Player(Vector3.zero);
        // Settings adds the camera helper that the platform's shake moves. Without it, the
        // helper-position assert below has nothing to read.
        CameraSettings camera = CameraPhotoModeTests.Settings();
        GameObject go = new GameObject("FallingPlatform", typeof(BoxCollider));
        // The platform stays inactive while its pieces and leap collider are attached, so its
        // start-up on activation finds them all.
        go.SetActive(false);
        FallingPlatform platform = go.AddComponent<FallingPlatform>();
        platform.fabricPlatformMaterialName = FallingPlatform.ThisPlatformMaterial.Wood;
        platform.resetteable = true;
        // Shake and fall each last 2 s. Thirty frames after entering, it must already be falling;
        // 100 frames after the player steps off, it must have fallen.
        platform.shakeTime = 2f;
        platform.fallTime = 2f;
        platform.targetGO = new GameObject("Blocks");
        platform.targetGO.transform.SetParent(go.transform, false);
        // Two kinematic pieces sit under Blocks at local x 0 and x 1. The fall must make both
        // non-kinematic, and the reset must make them kinematic again at these spots.
        for (int i = 0; i < 2; i++)
        {
            Rigidbody piece = WorldScene.Child<Rigidbody>(platform.targetGO, "Piece" + i);
            piece.isKinematic = true;
            piece.transform.localPosition = new Vector3(i, 0f, 0f);
        }
        platform.colliderLeap = new GameObject("LeapCollider");
        platform.colliderLeap.transform.SetParent(go.transform, false);
        go.SetActive(true);
        PlayerLoopDriver.Frame();

        // Entering the platform's trigger starts both the shake and the wood loop sound.
        GameProcess.Raise(platform, "OnTriggerEnter", player.GetComponent<Collider>());
        GameProcess.Frames(30);
        Assert.True(platform.isFalling);
        Assert.NotEqual(Vector3.zero, camera.helperTransform.localPosition);
        Assert.Contains("ActionEvent/FallingBlocks/Wood/Loop", WorldScene.Posted());

        // Stepping off stops the camera shake, not the fall.
        GameProcess.Raise(platform, "OnTriggerExit", player.GetComponent<Collider>());
        GameProcess.Frames(100);
        Assert.True(platform.hasFallen);
        Assert.All(platform.pieces, p => Assert.False(p.GetComponent<Rigidbody>().isKinematic));
        // Once it has fallen, the leap collider object is turned off, the CameraShake tween is
        // gone, the loop sound is stopped and the Fall event is posted.
        Assert.False(platform.colliderLeap.activeSelf);
        Assert.False(DG.Tweening.DOTween.IsTweening("CameraShake"));
        Assert.Contains("ActionEvent/FallingBlocks/Wood/Loop:StopSound", WorldScene.Posted());
        Assert.Contains("ActionEvent/FallingBlocks/Wood/Fall", WorldScene.Posted());

        // The level's reset (from a checkpoint) puts it back together.
        platform.pieces[1].localPosition = new Vector3(1f, -20f, 0f);
        // The reset acts at once: the asserts that follow run with no frame in between.
        platform.TriggerReset();
        Assert.False(platform.hasFallen);
        Assert.False(platform.isFalling);
        Assert.Equal(new Vector3(1f, 0f, 0f), platform.pieces[1].localPosition);
        Assert.All(platform.pieces, p => Assert.True(p.GetComponent<Rigidbody>().isKinematic));
        Assert.True(platform.colliderLeap.activeSelf);
    }

    [Fact]
    public void TheLightDestroyerStepsAlongItsPositionsAsTheColumnFillsAndResetsToItsStart()
    {
        WorldScene.Boot();
        GameObject go = new GameObject("LightDestroyer");
        go.SetActive(false);
        LightDestroyer destroyer = go.AddComponent<LightDestroyer>();
        destroyer.lightDestroyer = WorldScene.Child<MeshRenderer>(go, "Light").transform;
        // The start position (0, 5, 0) is where the reset must put the light back. After the first
        // frame the light object must be inactive.
        destroyer.lightDestroyer.position = new Vector3(0f, 5f, 0f);
        // Seven positions lie along x at 0, 10, 20, up to 60, so index i sits at x = 10 × i.
        for (int i = 0; i < 7; i++)
        {
            Transform p = new GameObject("Position" + i).transform;
            p.position = new Vector3(10f * i, 0f, 0f);
            destroyer.positions.Add(p);
        }
        destroyer.meshRendererColumn = WorldScene.Child<MeshRenderer>(go, "Column");
        Material column = new Material(Shader.Find("Standard"));
        // The column has four slots holding one shared material. The test reads slot 3 through
        // materials, which gives per-renderer copies.
        destroyer.meshRendererColumn.sharedMaterials = new[] { column, column, column, column };
        // Moves take 1 s, with 2 s between steps. Seventy frames after the start, it must be at
        // index 1 (x 10) and fully opaque. After 130 more, it must be at index 2 (x 20).
        destroyer.moveDuration = 1f;
        destroyer.timeBetweenSteps = 2f;
        go.SetActive(true);
        PlayerLoopDriver.Frame();
        Assert.False(destroyer.lightDestroyer.gameObject.activeSelf);

        // A level trigger starts it.
        destroyer.TriggerStart();
        GameProcess.Frames(70);
        Assert.True(destroyer.lightDestroyer.gameObject.activeSelf);
        Assert.Equal(1, destroyer.currentPosition);
        Assert.Equal(new Vector3(10f, 0f, 0f), destroyer.lightDestroyer.position);
        Assert.Equal(1f, destroyer.lightDestroyer.GetComponent<MeshRenderer>().material.color.a, 3);
        GameProcess.Frames(130);
        Assert.Equal(2, destroyer.currentPosition);
        Assert.Equal(new Vector3(20f, 0f, 0f), destroyer.lightDestroyer.position);
        Material m = destroyer.meshRendererColumn.materials[3];
        // Slot 3's _ValueEmissive must equal timeElapsed / 8 to three places and already be above
        // 0.3, which makes timeElapsed over 2.4.
        Assert.Equal(destroyer.timeElapsed / 8f, m.GetFloat("_ValueEmissive"), 3);
        Assert.True(m.GetFloat("_ValueEmissive") > 0.3f);

        // Finishing moves the light to the last position, index 6 at x 60, while currentPosition
        // stays at 2.
        destroyer.FinishDestroyer();
        GameProcess.Frames(130);
        Assert.Equal(2, destroyer.currentPosition);
        Assert.Equal(new Vector3(60f, 0f, 0f), destroyer.lightDestroyer.position);

        // A reset at once hides the light, puts it back at (0, 5, 0), sets slot 3's emissive to 0
        // and currentPosition to 0.
        destroyer.TriggerReset();
        Assert.False(destroyer.lightDestroyer.gameObject.activeSelf);
        Assert.Equal(new Vector3(0f, 5f, 0f), destroyer.lightDestroyer.position);
        Assert.Equal(0f, destroyer.meshRendererColumn.materials[3].GetFloat("_ValueEmissive"));
        Assert.Equal(0, destroyer.currentPosition);
    }

    [Fact]
    public void ABarrierStaysUpWhileAnyOfItsRunesIsLitAndAForcedOffOneIgnoresItsGenerators()
    {
        WorldScene.Boot();
        LightGenerator.FreeMemory();
        WorldScene.InteractionBar();
        // The player stands 50 away, outside the generators' zones, so only SimpleBreak breaks
        // anything here.
        WorldScene.Player(new Vector3(50f, 0f, 0f));
        LightBarrier barrier = Barrier();
        // This barrier ends up with two runes, and the second off barrier has startOn false. The
        // first generator drives the main barrier, the off barrier and the free rune; the second
        // drives the main barrier and the free rune.
        barrier.runes.Add(Rune(barrier.transform));
        LightBarrier off = Barrier();
        off.startOn = false;
        LightRune rune = LightRune();
        LightGenerator first = Generator(barrier, off, rune);
        LightGenerator second = Generator(barrier, rune);
        PlayerLoopDriver.Frame();

        // Each barrier rune takes the runeId of a generator, in the order the generators were
        // built: rune 0 gets the first generator's id and rune 1 gets the second's.
        Assert.Equal(new[] { first.runeId, second.runeId }, barrier.runes.ConvertAll(r => r.runeId));
        Assert.True(barrier.runes.TrueForAll(r => r.isActive));
        // The off barrier stays down, collider included, even though a lit generator lists it.
        Assert.False(off.isActive);
        Assert.False(off.GetComponent<BoxCollider>().enabled);
        Assert.True(rune.isActive);

        // SimpleBreak breaks a generator with no player interaction. Forty frames later the
        // barrier is still up because rune 1 is lit. Only rune 0 is out, the free rune is out, and
        // the big rune loop has been stopped.
        first.SimpleBreak();
        GameProcess.Frames(40);
        Assert.True(barrier.isActive);
        Assert.True(barrier.GetComponent<BoxCollider>().enabled);
        Assert.False(barrier.runes[0].isActive);
        Assert.True(barrier.runes[1].isActive);
        Assert.False(rune.isActive);
        Assert.Contains("ActionEvent/LightRune/Big/Loop:StopSound", WorldScene.Posted());

        // Breaking the second generator puts out the last lit rune, so the barrier and its
        // collider go down.
        second.SimpleBreak();
        GameProcess.Frames(40);
        Assert.False(barrier.isActive);
        Assert.False(barrier.GetComponent<BoxCollider>().enabled);

        // A checkpoint reset lights a resettable rune again without its generators.
        rune.resetteable = true;
        rune.TriggerReset();
        Assert.True(rune.isActive);
    }

    static LightRune LightRune()
    {
        GameObject go = new GameObject("LightRune", typeof(BoxCollider));
        WorldScene.Painted(go.AddComponent<MeshRenderer>());
        return go.AddComponent<LightRune>();
    }
}

/// <summary>Audio and music (AudioManager on Fabric, MusicManager's alert layers, AudioMixerManager volumes and snapshots).</summary>
public class AudioMusicTests
{
    [Fact]
    public void AGuardsAlertInThePlayersAreaPlaysTheAlertThemeAndCalmEndsIt()
    {
        // This test starts through EnemyScene rather than WorldScene.Boot, so it sets the
        // game-scene data itself. Posted still works because it reads the Fabric manager directly.
        EnemyScene.FreshRun();
        EnemyScene.gm.levelState.currentSceneData = new MySceneData { id = 5, sceneName = "Level_1-1", isGameScene = true, name = "Level" };
        PlayerController player = EnemyScene.Player(new Vector3(0f, 0f, -20f));
        // The last argument puts the guard in area 3. The trigger collider below is named "3" so
        // that it matches.
        EnemyDataScript guard = EnemyScene.Enemy<WarriorController>("Warrior_1", Vector3.zero, null, 3);
        MusicManager music = MonoSingleton<MusicManager>.instance;
        LevelState ls = MonoSingleton<LevelState>.instance;
        PlayerLoopDriver.Frame();   // the guard's Start registers its area, 3

        // The player walks into the area's trigger volume, named by its number, and the guard there alerts it.
        Collider area = new GameObject("3", typeof(BoxCollider)).GetComponent<Collider>();
        GameProcess.Raise(player, "OnTriggerEnter", area);
        // An ALERT for the guard's area, while the player stands in it, must start the alert
        // theme, activate the InCombat preset and set the alert parameter to 0.
        ls.SetPlaygroundAlertState(guard, LevelState.PlaygroundInfo.ALERT_STATE.ALERT);
        PlayerLoopDriver.Frame();

        Assert.Contains("Music/Themes/Alert", WorldScene.Posted());
        Assert.Contains("InCombat", Fabric.EventManager.Instance.ActivePresets);
        Assert.Equal("Music/Themes/Alert", music.m_currentPlayingCombatMusic);
        float alert;
        Assert.True(Fabric.EventManager.Instance.TryGetParameter("Music/System/Alert", "alert", music.gameObject, out alert));
        Assert.Equal(0f, alert);

        // Stepping out of the area, still on alert, keeps the theme; it ends when the area calms.
        GameProcess.Raise(player, "OnTriggerExit", area);
        PlayerLoopDriver.Frame();
        // After leaving, the player's playground id is -1, yet the theme neither stops nor
        // changes.
        Assert.Equal(-1, player.currentPlayground.id);
        Assert.DoesNotContain("Music/Themes/Alert:StopSound", WorldScene.Posted());
        Assert.Equal("Music/Themes/Alert", music.m_currentPlayingCombatMusic);

        // The player takes the calm on in its own Update, so the music may hear it a frame later.
        ls.RestorePlaygroundAlerts();
        // Two frames allow for that one-frame lag, after which the theme is stopped, InCombat is
        // gone and the combat music name is empty.
        GameProcess.Frames(2);

        Assert.Contains("Music/Themes/Alert:StopSound", WorldScene.Posted());
        Assert.DoesNotContain("InCombat", Fabric.EventManager.Instance.ActivePresets);
        Assert.Equal(string.Empty, music.m_currentPlayingCombatMusic);
    }

    [Fact]
    public void SavedAudioSettingsPinAndFreeTheMixerAndPauseSwapsSnapshots()
    {
        GameManager gm = WorldScene.Boot();
        UnityEngine.Audio.AudioMixer mixer = gm.audioMixerManager.m_mixer;
        float value;

        // The saved music volume of -12 is written straight to musicPlayerVol. With alert music
        // off, combatMusicPlayerVol is set to -80 and the MusicManager is flagged off.
        gm.data.local.audio_musicVolume = -12f;
        gm.data.local.audio_enableAlertMusic = false;
        gm.data.local.ApplyLocalAudioSettings();
        Assert.True(mixer.GetFloat("musicPlayerVol", out value));
        Assert.Equal(-12f, value);
        Assert.True(mixer.GetFloat("combatMusicPlayerVol", out value));
        Assert.Equal(-80f, value);
        Assert.True(MonoSingleton<MusicManager>.instance.m_alertMusicOff);

        // Turning the alert music back on hands its volume back to the mixer's snapshot.
        gm.data.local.audio_enableAlertMusic = true;
        gm.data.local.ApplyLocalAudioSettings();
        // GetFloat returns false here, so the combat volume is no longer set on the mixer.
        Assert.False(mixer.GetFloat("combatMusicPlayerVol", out value));
        Assert.False(MonoSingleton<MusicManager>.instance.m_alertMusicOff);

        // The pause menu's audio state: pause effect while paused, back to Kage if Kage was on.
        gm.audioMixerManager.SetKageEffect(true);
        gm.gamePaused = true;
        gm.audioManager.AudioGameStates(1);
        Assert.Equal("PauseEffect", mixer.currentSnapshot.name);
        gm.gamePaused = false;
        gm.audioManager.AudioGameStates(1);
        Assert.Equal("KageEffect", mixer.currentSnapshot.name);
        gm.audioMixerManager.SetKageEffect(false);
        gm.audioManager.AudioGameStates(1);
        Assert.Equal("Default", mixer.currentSnapshot.name);
    }
}

/// <summary>Camera and photo mode (CameraSettings camera types, photo mode, shakes, steadicam and effects).</summary>
public class CameraPhotoModeTests
{
    [Fact]
    public void ThePhotoModeKeyFreezesTheGameInAFreeCameraAndRestoresIt()
    {
        GameManager gm = WorldScene.Boot();
        WorldScene.Player(Vector3.zero);
        // This builds the same helper-and-CameraSettings setup as Settings, but without the
        // cinematic effects and before the first frame runs. The skills and power wheel are loaded
        // before that frame too.
        GameObject cam = GameObject.FindGameObjectWithTag("MainCamera");
        GameObject helper = new GameObject("Helper");
        helper.transform.SetParent(cam.transform, false);
        CameraSettings settings = cam.AddComponent<CameraSettings>();
        settings.helperTransform = helper.transform;
        PowersScene.LoadSkills();
        ShadowPowersTests.PowerWheel();
        // Free camera and UI are both enabled, and photo mode must turn UI off. The second press
        // must turn it back on.
        gm.data.global.enableFreeCamera = true;
        gm.data.global.enableUI = true;
        PlayerLoopDriver.Frame();
        Assert.Equal(CameraSettings.CAMERA_TYPE.GAME, settings.cameraType);

        // Capture collects the log from the press, which must contain the photo-mode message.
        string log = GameProcess.Capture(() =>
        {
            Input.SetKey(KeyCode.T, true);
            PlayerLoopDriver.Frame();
        });

        Assert.Contains("Photo mode triggered.", log);
        Assert.True(settings.isPhotoMode);
        Assert.Equal(CameraSettings.CAMERA_TYPE.FREE, settings.cameraType);
        Assert.True(cam.GetComponent<ExtendedFlyCam>().enabled);
        Assert.False(cam.GetComponent<CameraController>().enabled);
        // Photo mode stops time, swaps CameraController for ExtendedFlyCam and sets the camera
        // type to FREE.
        Assert.Equal(0f, Time.timeScale);
        Assert.False(gm.data.global.enableUI);

        // T is released for one frame before it is pressed again, so the second press is a
        // separate press and not a held key.
        Input.SetKey(KeyCode.T, false);
        PlayerLoopDriver.Frame();
        Input.SetKey(KeyCode.T, true);
        PlayerLoopDriver.Frame();

        Assert.False(settings.isPhotoMode);
        Assert.Equal(CameraSettings.CAMERA_TYPE.GAME, settings.cameraType);
        Assert.True(cam.GetComponent<CameraController>().enabled);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(gm.data.global.enableUI);
    }

    /// <summary>The main camera with the effects its scene holds and CameraSettings, started.</summary>
    internal static CameraSettings Settings()
    {
        GameObject cam = GameObject.FindGameObjectWithTag("MainCamera");
        // The two cinematic effects are added before CameraSettings and before the starting frame,
        // so its start-up finds them. The focus test reads LensAberrations from the same camera.
        cam.AddComponent<UnityStandardAssets.CinematicEffects.LensAberrations>();
        cam.AddComponent<UnityStandardAssets.CinematicEffects.TonemappingColorGrading>();
        GameObject helper = new GameObject("Helper");
        helper.transform.SetParent(cam.transform, false);
        CameraSettings settings = cam.AddComponent<CameraSettings>();
        settings.helperTransform = helper.transform;
        PlayerLoopDriver.Frame();
        return settings;
    }

    [Fact]
    public void ShakesAndSwaysMoveTheHelperWithinTheirStrengthAndStopAtRest()
    {
        WorldScene.Boot();
        CameraSettings settings = Settings();
        Transform helper = settings.helperTransform;

        // A delayed shake: still during the delay, within 5 x strength while it runs, back at rest after.
        helper.localPosition = new Vector3(0f, 3f, 0f);
        settings.ShakeCamera2(0.4f, 0.5f, 1f);
        Assert.Equal(Vector3.zero, helper.localPosition);
        GameProcess.Frames(20);
        Assert.Equal(Vector3.zero, helper.localPosition);
        // The existing bound is 5 × 0.4 = 2 on each axis, so the offset's length is at most 2√3 ≈
        // 3.46. The lower bound of 0.01 proves the shake actually moved the helper.
        float largest = 0f;
        for (int i = 0; i < 50; i++)
        {
            PlayerLoopDriver.Frame();
            largest = Mathf.Max(largest, helper.localPosition.magnitude);
        }
        Assert.InRange(largest, 0.01f, 2f * Mathf.Sqrt(3f));
        GameProcess.Frames(30);
        Assert.Equal(Vector3.zero, helper.localPosition);

        // A stopped shake is left where it was; a reset puts the helper back.
        settings.ShakeCamera(1f);
        GameProcess.Frames(10);
        settings.ShakeCameraStop();
        Vector3 left = helper.localPosition;
        GameProcess.Frames(10);
        Assert.Equal(left, helper.localPosition);
        settings.ResetHelperTransform();
        Assert.Equal(Vector3.zero, helper.localPosition);

        // The steadicam sways on (preset 1: up to 1.5 a side) until it is set to 0.
        settings.Steadicam(1);
        for (int i = 0; i < 200; i++)
        {
            PlayerLoopDriver.Frame();
            // The largest of the three axis offsets must stay within 1.5 on every one of the 200
            // frames. The helper must be away from zero at the end, which shows the sway is still
            // running.
            Assert.InRange(Mathf.Max(Mathf.Abs(helper.localPosition.x), Mathf.Abs(helper.localPosition.y), Mathf.Abs(helper.localPosition.z)), 0f, 1.5f);
        }
        Assert.NotEqual(Vector3.zero, helper.localPosition);
        settings.Steadicam(0);
        GameProcess.Frames(30);
        Assert.Equal(Vector3.zero, helper.localPosition);
    }

    [Fact]
    public void FocusEffectZoomsAndReturnsAndVignetteAndGammaKeepToTheirRules()
    {
        GameManager gm = WorldScene.Boot();
        CameraSettings settings = Settings();
        var lens = settings.GetComponent<UnityStandardAssets.CinematicEffects.LensAberrations>();
        Camera cam = settings.GetComponent<Camera>();
        gm.data.global.enableFocusEffect = true;
        gm.data.global.enableVignettingEffects = true;
        gm.data.local.display_fov_ingame = 60f;
        // ResetFOV applies the saved in-game field of view of 60.
        settings.ResetFOV();
        Assert.Equal(60f, cam.fieldOfView);

        // A kill's focus effect: zoom in with blur, hold, then back to the game's field of view.
        settings.FocusEffect(60f, 40f, 0.8f, 1f, 0f, 0.5f);
        GameProcess.Frames(40);
        Assert.Equal(40f, cam.fieldOfView, 2);
        Assert.Equal(0.8f, lens.vignette.blur, 2);
        settings.FocusEffect(60f, 20f, 1f, 1f, 0f, 0.5f, DG.Tweening.Ease.InQuad, DG.Tweening.Ease.OutQuad, true);
        GameProcess.Frames(60);
        Assert.Equal(60f, cam.fieldOfView, 2);
        Assert.Equal(0f, lens.vignette.blur, 2);

        // With the focus effect disabled in settings, the same call leaves the field of view at
        // 60.
        gm.data.global.enableFocusEffect = false;
        settings.FocusEffect(60f, 40f, 0.8f, 1f, 0f);
        GameProcess.Frames(40);
        Assert.Equal(60f, cam.fieldOfView, 2);

        settings.SetVignetteMode(CameraSettings.VIGNETTE_MODE.SHADOW);
        GameProcess.Frames(40);
        // SHADOW mode enables the vignette with a radius of 0.75. With vignetting effects turned
        // off, DISABLED mode must still leave it enabled.
        Assert.True(lens.vignette.enabled);
        Assert.Equal(0.75f, lens.vignette.radius, 3);
        gm.data.global.enableVignettingEffects = false;
        settings.SetVignetteMode(CameraSettings.VIGNETTE_MODE.DISABLED);
        Assert.True(lens.vignette.enabled);

        settings.SetGamma(3.5f);
        // A gamma of 3.5 is read back as 2. Setting the gameplay field of view changes the camera
        // right away. Setting the cinematic one only saves 30 to local data, and the camera stays
        // at 70.
        Assert.Equal(2f, settings.GetGamma());
        settings.SetFovGameplay(70f);
        Assert.Equal(70f, cam.fieldOfView);
        settings.SetFovCinematic(30f);
        Assert.Equal(70f, cam.fieldOfView);
        Assert.Equal(30f, gm.data.local.display_fov_cinematic);
    }
}

/// <summary>Companion and character visuals (Yamiko, the blend-shape scripts, IK controllers).</summary>
public class CompanionVisualsTests
{
    [Fact]
    public void YamikoAppearsWhereACinematicAsksAndHidesWhenHerTimeIsUp()
    {
        GameManager gm = WorldScene.Boot();
        WorldScene.Player(new Vector3(50f, 0f, 0f));
        GameObject go = new GameObject("Yamiko", typeof(CharacterController), typeof(Animator));
        // Yamiko stays inactive until every reference is attached, so her start-up on activation
        // finds them. She starts INVISIBLE with her collider off.
        go.SetActive(false);
        Yamiko yamiko = go.AddComponent<Yamiko>();
        YamikoBlendShapesScript face = go.AddComponent<YamikoBlendShapesScript>();
        face.headRenderer = WorldScene.Child<SkinnedMeshRenderer>(go, "Head");
        // The head renderer gets an empty mesh rather than none, so the blend-shape script has a
        // mesh to read.
        face.headRenderer.sharedMesh = new Mesh();
        yamiko.body = new GameObject("Body", typeof(Animator));
        yamiko.body.transform.SetParent(go.transform, false);
        yamiko.body.AddComponent<IKControllerEdu>();
        new GameObject("Eyes").transform.SetParent(yamiko.body.transform, false);
        SkinnedMeshRenderer skin = WorldScene.Child<SkinnedMeshRenderer>(yamiko.body, "Skin");
        yamiko.model = skin.transform;
        yamiko.skeleton = WorldScene.Child<Transform>(yamiko.body, "Skeleton");
        yamiko.spirit = new GameObject("Spirit", typeof(ParticleSystem));
        yamiko.spirit.transform.SetParent(go.transform, false);
        WorldScene.Child<ParticleSystem>(yamiko.spirit, "Trail");
        yamiko.particlesBody = WorldScene.Child<ParticleSystem>(go, "BodyParticles");
        yamiko.yamikoLight = WorldScene.Child<Light>(go, "Light").gameObject;
        // The light starts at 0.5. The test expects it to be back at exactly 0.5 once the
        // appearance has settled.
        yamiko.yamikoLight.GetComponent<Light>().intensity = 0.5f;
        yamiko.particlesSmoke = PlayerLoopDriver.CreatePrefab("Smoke");
        yamiko.yamikoCollider = go.AddComponent<SphereCollider>();
        yamiko.clothCamera = WorldScene.Child<Camera>(go, "ClothCamera");
        yamiko.state = Yamiko.YAMIKO_STATE.INVISIBLE;
        go.SetActive(true);
        PlayerLoopDriver.Frame();
        Assert.False(yamiko.yamikoCollider.enabled);

        Vector3 spot = new Vector3(3f, 0f, 4f);
        // This is a 2 s BODY appearance at the spot, in pose Idle2, smiling. Seventy frames later
        // she must stand at the spot with her collider on, the Idle2 bool set, BlendShape 1, and
        // her skin fully shown (_SliceAmount 0).
        yamiko.AppearAt(spot, Quaternion.identity, Yamiko.YAMIKO_STATE.BODY, Yamiko.YAMIKO_POSE.Idle2, 2f, BlendShapesScript.EMOTION.Smiling);
        GameProcess.Frames(70);

        Assert.Equal(Yamiko.YAMIKO_STATE.BODY, yamiko.GetState());
        Assert.Equal(spot, go.transform.position);
        Assert.True(yamiko.yamikoCollider.enabled);
        Assert.True(yamiko.body.GetComponent<Animator>().GetBool("Idle2"));
        Assert.Equal(1, go.GetComponent<Animator>().GetInteger("BlendShape"));
        Assert.Equal(0f, skin.material.GetFloat("_SliceAmount"));
        Assert.Equal(0.5f, yamiko.yamikoLight.GetComponent<Light>().intensity, 3);

        // After 120 more frames her time is over. She is INVISIBLE, her collider is off, her skin
        // is sliced away (1) and the model object is inactive.
        GameProcess.Frames(120);

        Assert.Equal(Yamiko.YAMIKO_STATE.INVISIBLE, yamiko.GetState());
        Assert.False(yamiko.yamikoCollider.enabled);
        Assert.Equal(1f, skin.material.GetFloat("_SliceAmount"));
        Assert.False(yamiko.model.gameObject.activeSelf);

        // A second appearance cuts the first one's time short: she stays for the second's 5 s.
        yamiko.AppearAt(spot, Quaternion.identity, Yamiko.YAMIKO_STATE.BODY, Yamiko.YAMIKO_POSE.Idle2, 2f);
        GameProcess.Frames(30);
        Vector3 other = new Vector3(-3f, 0f, 4f);
        // Here 150 frames pass the end of the first appearance, yet she must still be in BODY at
        // the second spot.
        yamiko.AppearAt(other, Quaternion.identity, Yamiko.YAMIKO_STATE.BODY, Yamiko.YAMIKO_POSE.Idle2, 5f);
        GameProcess.Frames(150);
        Assert.Equal(Yamiko.YAMIKO_STATE.BODY, yamiko.GetState());
        Assert.Equal(other, go.transform.position);
    }

    [Fact]
    public void YamikosHeadTurnsToThePlayerBesideHerAsHerLookWeightRisesOverFrames()
    {
        WorldScene.Boot();
        PlayerController player = WorldScene.Player(new Vector3(1f, 0f, 2f));
        player.boneEyes = GameProcess.Child(player.gameObject, "Eyes").transform;
        new GameObject("Yamiko");
        Yamiko yamiko = StoryScene.Companion();
        IKControllerEdu ik = yamiko.body.GetComponent<IKControllerEdu>();
        // IK is switched on before the first frame, so the look-at runs as soon as she appears
        // beside the player at (1, 0, 2).
        ik.ikActive = true;
        PlayerLoopDriver.Frame();
        yamiko.AppearAt(Vector3.zero, Quaternion.identity, Yamiko.YAMIKO_STATE.BODY, Yamiko.YAMIKO_POSE.Idle2, 5f);

        // She looks from straight ahead towards the player's eyes (a little below them, as she aims).
        Vector3 toEyes = player.boneEyes.position - ik.headT.position;
        GameProcess.Frames(10);
        // The weight starts low. After 10 frames it must be between 0.1 and 0.3, with the head
        // target 8° to 20° off the line to the eyes. Ninety frames in, the weight must be 1 and
        // the target within 3° of that line.
        Assert.InRange(ik.lookAtWeight, 0.1f, 0.3f);
        Assert.InRange(Vector3.Angle(ik.headIKCurrentTarget - ik.headT.position, toEyes), 8f, 20f);
        GameProcess.Frames(80);
        Assert.Equal(1f, ik.lookAtWeight);
        Assert.InRange(Vector3.Angle(ik.headIKCurrentTarget - ik.headT.position, toEyes), 0f, 3f);
    }

    [Fact]
    public void ACinematicHeadLookFadesInToFullWeightAndOutInItsTime()
    {
        WorldScene.Boot();
        GameObject actor = new GameObject("Warrior", typeof(Animator));
        new GameObject("Eyes").transform.SetParent(actor.transform, false);
        IKController ik = actor.AddComponent<IKController>();
        // StartManually sets the controller up without waiting for a frame. The head look is
        // switched on right after the fade-in call, and the weight is checked only once all the
        // frames have run.
        ik.StartManually();
        ik.ikActive = true;

        // An animation segment starts with the head look on: a half-second fade in.
        ik.FadeInIKLookAt(0.5f);
        ik.headIKActive = true;
        GameProcess.Frames(40, 0.02f);
        Assert.Equal(1f, ik.lookAtWeight);

        // Switching the look off fades out over the default half second.
        ik.headIKActive = false;
        GameProcess.Frames(27, 0.02f);
        Assert.Equal(0f, ik.lookAtWeight);
    }
}
