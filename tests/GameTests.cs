/*
 * Plays the game's scenes through Host and checks racers, cameras, saved prefs, sounds and UI.
 * Each test loads a scene by build index, runs simulated seconds, and asserts on what the scene's
 * scripts produced. The constructor resets shared state before each test, and Dispose fails any
 * test during which a script threw. Host keeps scenes, objects and timers in static fields, so the
 * tests cannot run in parallel.
 */
using System;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests : IDisposable
{
    /// <summary>
    /// Registers the scenes, clears PlayerPrefs so keys such as playerLevel start absent, and seeds
    /// Random so every random choice repeats from run to run.
    /// </summary>
    public GameTests()
    {
        Scenes.Register();
        PlayerPrefs.DeleteAll();
        Random.InitState(1);
        Host.errors = 0;
    }

    /// <summary>
    /// Host.Call and Host.Resume log and count a script's exception and let the frame go on, so a
    /// nonzero count fails the test only here.
    /// </summary>
    public void Dispose() => Assert.Equal(0, Host.errors);

    // Loads a scene and runs it; 3.1 s is past the countdown.
    static GameManager Load(int scene, float seconds = 0.1f)
    {
        // LoadScene only stores the index; the first frame of Run destroys the old roots and
        // builds the new scene at its end, and Start runs on the frame after.
        SceneManager.LoadScene(scene);
        Host.Run(seconds);
        return GameManager.instance;
    }

    static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
    static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();
    static CharacterController Player => Find<PlayerInput>().GetComponent<CharacterController>();
    static CharacterController[] Bots => All<AIInput>().Select(b => b.GetComponent<CharacterController>()).ToArray();
    static CinemachineVirtualCamera Camera(string name) => All<CinemachineVirtualCamera>().First(c => c.name == name);
    static string Played(Component c) => string.Join(",", c.GetComponent<AudioSource>().played.Select(s => s.name));
    static float Z(Component c) => c.transform.position.z;

    /// <summary>
    /// Distance covered along z in the given time, which is the racing direction.
    /// </summary>
    static float Moved(Component c, float seconds)
    {
        float z = Z(c);
        Host.Run(seconds);
        return Z(c) - z;
    }

    /// <summary>
    /// Advances in 0.02 s runs until the racer reaches z, so it can pass z by up to one run's
    /// movement.
    /// </summary>
    static void RunTo(Component c, float z)
    {
        while (Z(c) < z)
            Host.Run(0.02f);
    }

    /// <summary>
    /// The checks after LoadGame show the new scene arrives between 0.4 and 0.6 s, so 0.6 s covers
    /// the loader's transition.
    /// </summary>
    static int Press(Action<LevelLoader> button)
    {
        button(LevelLoader.instance);
        Host.Run(0.6f);
        return Host.scene;
    }

    /// <summary>
    /// Deactivating the ObstacleAnimation object (if the scene has one) drops its components from
    /// frames and triggers; the button is then held down and returned so a test can release it.
    /// </summary>
    static PlayerInputUI Hold()
    {
        Find<ObstacleAnimation>()?.gameObject.SetActive(false);
        Find<PlayerInputUI>().Move(true);
        return Find<PlayerInputUI>();
    }

    [Fact]
    public void RaceIsWonByFinishingFirst()
    {
        GameManager game = Load(1, 3.1f);
        Hold();
        // Twenty seconds of holding brings the player home first, which raises playerLevel from
        // absent to 2 and clears the camera target.
        Host.Run(20);
        Assert.Equal(Player.gameObject, game.finishedPlayers[0]);
        Assert.Null(CameraController.instance.GetTarget());
        Assert.Equal(2, PlayerPrefs.GetInt("playerLevel"));
        game.StartGameOver();
        Host.Run(3);
        Assert.Equal("win", Played(SoundManager.instance.SFX));
        Assert.StartsWith("1. New Player\n2. ", Find<Text>().text);
    }

    [Fact]
    public void RaceIsLostByFinishingLastAndAWinCountsTowardsTheLevelLimit()
    {
        GameManager game = Load(1, 3.1f);
        GameObject[] bots = Bots.Select(b => b.gameObject).ToArray();
        // After one bot finishes the state is still Gameplay; after the second, the player is
        // appended as third.
        game.PlayerArrived(bots[0]);
        Assert.Equal(GameManager.GameState.Gameplay, game.gameState);
        game.PlayerArrived(bots[1]);
        Assert.Equal(new[] { bots[0], bots[1], Player.gameObject }, game.finishedPlayers);
        Host.Run(2.1f);
        Assert.Equal("lost", Played(SoundManager.instance.SFX));
        // The -1 default shows that a lost race leaves levelsCompleted unset.
        Assert.Equal(-1, PlayerPrefs.GetInt("levelsCompleted", -1));

        // With playerLevel already 4, finishing second leaves the level at 4 and sets
        // levelsCompleted to 1.
        PlayerPrefs.SetInt("playerLevel", 4);
        game = Load(1, 3.1f);
        game.PlayerArrived(Bots[0].gameObject);
        game.PlayerArrived(Player.gameObject);
        Assert.Equal(4, PlayerPrefs.GetInt("playerLevel"));
        Assert.Equal(1, PlayerPrefs.GetInt("levelsCompleted"));
    }

    [Fact]
    public void ObstacleFellsARacerWhoReturnsToThePathAndIsThenInvulnerable()
    {
        Load(1, 3.1f);
        Find<ObstacleAnimation>().gameObject.SetActive(false);
        CharacterController player = Player, bot = Bots[0];
        // Triggers sends OnTriggerEnter on the first frame two colliders overlap, so zones placed
        // on both racers fell them within 0.1 s.
        GameObject obstacle = Scenes.Zone("Obstacle", player.transform.position, Vector3.one * 2, "Obstacle");
        Scenes.Zone("Obstacle", bot.transform.position, Vector3.one, "Obstacle");
        Host.Run(0.1f);
        Assert.False(player.anim.enabled || bot.anim.enabled);
        Assert.Empty(All<CinemachineVirtualCamera>());
        Host.Run(3);
        Assert.True(player.anim.enabled && bot.anim.enabled);
        Assert.Equal(4, All<CinemachineVirtualCamera>().Length);
        // Moving away and back makes a fresh overlap, since Triggers remembers only the previous
        // frame's pairs; the player staying up and only one "fall" played show the
        // invulnerability.
        obstacle.transform.position += Vector3.right * 5;
        Host.Run(0.1f);
        obstacle.transform.position = player.transform.position;
        Host.Run(0.1f);
        Assert.True(player.anim.enabled);
        Assert.Equal("fall", Played(player));
    }

    [Fact]
    public void BotStopsWhileAnObstacleIsInSight()
    {
        Load(1, 3.1f);
        Find<ObstacleAnimation>().gameObject.SetActive(false);
        CharacterController bot = Bots[0];
        Assert.InRange(bot.maxSpeed, 0.8f * Scenes.BotSpeed, Scenes.BotSpeed);
        // A wall on ObstacleLayer 2.5 ahead and 1 up must halt the bot; deactivating it takes it
        // out of Live, so the bot moves again.
        GameObject wall = Scenes.Zone("Wall", bot.transform.position + new Vector3(0, 1, 2.5f), Vector3.one);
        wall.layer = Scenes.ObstacleLayer;
        Host.Run(2);
        Assert.InRange(Moved(bot, 1), 0, 0.05f);
        wall.SetActive(false);
        Assert.True(Moved(bot, 1) > 1);
    }

    [Fact]
    public void BonusCrowdLosesRunnersToObstaclesAndEarnsCoinsForSurvivors()
    {
        PlayerPrefs.SetInt("playerLevel", 2);
        Load(2, 3.1f);
        BonusCharacterController crowd = BonusCharacterController.instance;
        CinemachineTargetGroup group = Find<CinemachineTargetGroup>();
        // All 20 runners start in the camera's target group; after the run the 10 survivors remain
        // in it and dance.
        Assert.Equal(20, group.members.Count);
        Assert.Equal(group.transform, Camera("Back").Follow);
        Hold();
        Host.Run(20);
        Assert.Equal(10, crowd.bonusCharacters.Count);
        Assert.Equal(crowd.bonusCharacters.Select(c => c.transform), group.members);
        Assert.All(crowd.bonusCharacters, c => Assert.True(c.GetComponent<CharacterController>().anim.GetBool("isDancing")));
        Assert.Equal("win", Played(SoundManager.instance.SFX));
        Assert.Equal("Coins: 20", Find<Text>().text);
    }

    [Fact]
    public void CameraGoesToTheMiddleRunnerAndACrowdWithNoneLeftEndsTheGame()
    {
        GameManager game = Load(2, 3.1f);
        BonusCharacterController crowd = BonusCharacterController.instance;
        // Index 10 of the 20 runners is taken as the middle one.
        crowd.ChangeCameraTarget();
        Assert.Equal(crowd.bonusCharacters[10].transform, CameraController.instance.GetTarget());
        // An 8 by 4 by 8 zone centred at z 2.4 covers the whole crowd, so every runner falls and
        // the game is lost.
        Scenes.Zone("Obstacle", new Vector3(0, 0, 2.4f), new Vector3(8, 4, 8), "Obstacle");
        Host.Run(2.1f);
        Assert.Empty(crowd.bonusCharacters);
        Assert.Empty(Find<CinemachineTargetGroup>().members);
        Assert.Equal("lost", Played(SoundManager.instance.SFX));
    }

    [Fact]
    public void PlayerCrossingAnEventSwitchesTheCameraAndABotDoesNot()
    {
        Load(1, 3.1f);
        EventTrigger[] events = All<EventTrigger>();
        // Event triggers sit at z 12, 30 and 48.
        Assert.Equal(new[] { 12f, 30, 48 }, events.Select(Z));
        Assert.Equal(Player.transform, Camera("Side").Follow);
        // Bots passing z 12 leave the Back camera's priority at 1; only the player's later
        // crossing moves priority to Side.
        Host.Run(4);
        Assert.All(Bots, b => Assert.True(Z(b) > 12));
        Assert.Equal(1, Camera("Back").Priority);
        Find<PlayerInputUI>().Move(true);
        Host.Run(3);
        Assert.Equal(new[] { 0, 1, 0, 0 }, new[] { "Back", "Side", "Top", "Win" }.Select(n => Camera(n).Priority));
    }

    [Fact]
    public void AReleaseDuringAJumpWaitsForTheClipAndTheLadderSlowsOnce()
    {
        Load(1, 3.1f);
        PlayerInputUI button = Hold();
        CharacterController player = Player;
        // Releasing while a jump plays still carries the player over 2 units in 0.5 s; after the
        // clip the player stands still.
        RunTo(player, 36);
        Assert.InRange(player.anim.GetInteger("Jump ID"), 0, 4);
        button.Move(false);
        Assert.True(Moved(player, 0.5f) > 2);
        Host.Run(2);
        Assert.InRange(Moved(player, 0.5f), 0, 0.05f);
        Assert.Equal("jump", Played(player));
        button.Move(true);
        Host.Run(2);
        Assert.True(player.anim.GetBool("On Ladder"));
        float climbing = Moved(player, 0.5f);
        RunTo(player, 51);
        Assert.False(player.anim.GetBool("On Ladder"));
        // Climbing speed is about 0.4 of running speed; the second ActionTrigger placed on the
        // player again does not restart the ladder.
        Assert.InRange(climbing / Moved(player, 0.5f), 0.38f, 0.42f);
        All<ActionTrigger>()[1].transform.position = player.transform.position;
        Host.Run(0.1f);
        Assert.False(player.anim.GetBool("On Ladder"));
    }

    [Fact]
    public void LoadGamePicksTheBonusLevelOncePlayerLevelPassesTheLastBonus()
    {
        Load(0);
        LevelLoader.instance.LoadGame();
        // The loader's Animator gets Load at once; the scene changes between 0.4 and 0.6 s.
        Assert.True(LevelLoader.instance.GetComponent<Animator>().GetBool("Load"));
        Host.Run(0.4f);
        Assert.Equal(0, Host.scene);
        Host.Run(0.2f);
        Assert.Equal(1, Host.scene);
        // At playerLevel 2, LoadGame picks bonus scene 2 and stores it as lastBonusLevel, so the
        // next LoadGame returns to scene 1.
        PlayerPrefs.SetInt("playerLevel", 2);
        Assert.Equal(2, Press(loader => loader.LoadGame()));
        Assert.Equal(2, PlayerPrefs.GetInt("lastBonusLevel"));
        Assert.Equal(1, Press(loader => loader.LoadGame()));
        Assert.Equal(0, Press(loader => loader.LoadLevel(0)));
        Assert.Equal(2, Press(loader => { loader.selectedLevelID = 2; loader.PlaySelectedLevel(); }));
    }

    [Fact]
    public void SavedNameIsShownAndWornByThePlayerAndBotsTakeNamesFromResources()
    {
        Load(0);
        InputField field = Find<InputField>();
        // "New Player" is shown when no name is saved; onEndEdit saves the edit so a reload shows
        // it.
        Assert.Equal("New Player", field.text);
        field.text = "Sam";
        field.onEndEdit.Invoke(field.text);
        Load(0);
        Assert.Equal("Sam", Find<InputField>().text);
        Load(1);
        Assert.Equal("Sam", Player.name);
        Assert.All(Bots, b => Assert.Contains(b.name, ((TextAsset)Resources.Load("Names")).text.Split('\n')));
        Transform tag = Player.GetComponentInChildren<Billboard>().transform;
        // A dot product above 0.99 puts the tag within about 8 degrees of facing the main camera.
        Assert.True(Vector3.Dot(tag.forward, (UnityEngine.Camera.main.transform.position - tag.position).normalized) > 0.99f);
    }

    [Fact]
    public void PlayerWearsTheSelectedSkinAndRandomSkinsVary()
    {
        // Skin index 2 must be the one named Red, on both CharacterSkin and the renderer's
        // material.
        PlayerPrefs.SetInt("selectedSkin", 2);
        Load(1);
        Assert.Equal("Red", Player.GetComponent<CharacterSkin>().skin.name);
        Assert.Equal("Red", Player.GetComponentInChildren<SkinnedMeshRenderer>().material.name);
        Load(2);
        // With seed 1, the runners of scene 2 get more than one distinct skin.
        Assert.True(All<CharacterSkin>().Select(s => s.skin.name).Distinct().Count() > 1);
    }

    [Fact]
    public void TrackersShowEachRacersProgressInItsSkinColour()
    {
        GameManager game = Load(1, 3.1f);
        Hold();
        Host.Run(2);
        Slider[] trackers = All<Slider>();
        CharacterController[] racers = game.players.Select(p => p.GetComponent<CharacterController>()).ToArray();
        // Trackers found in order line up with game.players: value, colour and scale match racer
        // by racer, the first tracker scaled to 1.3.
        Assert.Equal(racers.Select(r => r.GetCurrentPosNormilized()), trackers.Select(t => t.value));
        Assert.Equal(racers.Select(r => r.GetComponent<CharacterSkin>().skin.skinMaterial.color), trackers.Select(t => t.GetComponent<Image>().color));
        Assert.Equal(new[] { 1.3f, 1, 1 }, trackers.Select(t => t.transform.localScale.x));
    }

    [Fact]
    public void SoundManagerIsSpawnedAndAnimationEventsPlayTheirSource()
    {
        Load(1);
        // The "(Clone)" suffix shows the SoundManager was instantiated from a prefab.
        Assert.Equal("SoundManager(Clone)", SoundManager.instance.name);
        // An animation event's PlaySound message plays the racer's own AudioSource.
        Player.gameObject.SendMessage("PlaySound");
        Assert.Equal("fall", Played(Player));
    }
}
