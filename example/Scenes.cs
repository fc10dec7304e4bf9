// The host's part: makes the prefabs and puts each scene together in code from the game's own components,
// with the values a scene would hold, registered by build index.
using System;
using System.Linq;
using System.Reflection;
using Cinemachine;
using PathCreation;
using UnityEngine;
using UnityEngine.UI;
using Angle = CameraController.CameraAngle;

public static class Scenes
{
    /// <summary>
    /// Layer index of the race obstacle; the AI's mask is 1 &lt;&lt; 8 = 256, so its rays see only
    /// objects on this layer.
    /// </summary>
    public const int ObstacleLayer = 8;
    /// <summary>
    /// Every runner gets BotSpeed, and Race then raises the player's to PlayerSpeed.
    /// </summary>
    public const float PlayerSpeed = 6, BotSpeed = 5;

    /// <summary>
    /// The indices match Loader's ranges: scene 0 is the menu, 1 the race, 2 the bonus level.
    /// </summary>
    public static void Register()
    {
        Host.AddScene(0, Menu);
        Host.AddScene(1, Race);
        Host.AddScene(2, Bonus);
    }

    // Sets a serialized field, private ones too, as Unity's serializer does.
    public static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// The parent is set before localPosition, so position is relative to the parent, or in world
    /// space when parent is null.
    /// </summary>
    public static GameObject Make(string name, Vector3 position = default, Transform parent = null, string tag = "Untagged")
    {
        GameObject obj = new GameObject(name) { tag = tag };
        obj.transform.parent = parent;
        obj.transform.localPosition = position;
        return obj;
    }

    /// <summary>
    /// A trigger box; Host sends OnTriggerEnter to both objects when any collider starts to overlap
    /// it.
    /// </summary>
    public static GameObject Zone(string name, Vector3 position, Vector3 size, string tag = "Untagged")
    {
        GameObject zone = Make(name, position, tag: tag);
        BoxCollider box = zone.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = true;
        return zone;
    }

    static void Menu()
    {
        Loader();
        GameObject field = Make("PlayerName");
        field.AddComponent<InputField>();
        field.AddComponent<PlayerName>();
        Make("Main Camera", tag: "MainCamera").AddComponent<Camera>();
    }

    static void Race()
    {
        GameManager manager = Level(GameManager.LevelType.Race);
        // Three lanes at x = i * 2 - 2, that is -2, 0 and 2.
        for (int i = 0; i < 3; i++)
            Path("Lane " + i, i * 2 - 2);

        PathCreator eventPath = Path("Event Path", 0);
        // At 8 wide it spans x from -4 to 4 and so crosses all three lanes.
        GameObject eventTrigger = Zone("Event Trigger", Vector3.zero, new Vector3(8, 3, 0.5f));
        eventTrigger.AddComponent<EventTrigger>();
        PathEvents events = eventPath.gameObject.AddComponent<PathEvents>();
        Set(events, "path", eventPath);
        Set(events, "evenTriggerPrefab", Host.Prefab(eventTrigger));
        // Camera changes at 12, 30 and 48 along the event path, all before the finish at 62.
        events.pathEvents = new[] { Event(12, Angle.Side), Event(30, Angle.Top), Event(48, Angle.Back) };
        events.gameObject.SendMessage("OnValidate");
        events.gameObject.SendMessage("OnValidate");

        GameObject player = Runner("Player", "Player", false);
        player.AddComponent<PlayerInput>();
        // Runner set BotSpeed; this overrides it for the player alone.
        player.GetComponent<CharacterController>().maxSpeed = PlayerSpeed;
        GameObject enemy = Runner("Enemy", "Enemy", true);
        AIInput ai = enemy.AddComponent<AIInput>();
        Set(ai, "sightDistance", 3f);
        // The AI looks from 1 up and 0.4 ahead of its origin, out to 3 units.
        Set(ai, "rayOrigins", new[] { Make("Eyes", new Vector3(0, 1, 0.4f), enemy.transform).transform });
        Set(ai, "obstacleLayer", (LayerMask)(1 << ObstacleLayer));
        enemy.AddComponent<RandomName>();
        Set(manager, "playerPrefab", Host.Prefab(player));
        Set(manager, "enemyPrefab", Host.Prefab(enemy));

        // Carries the Obstacle tag and layer 8, which the AI's mask selects.
        GameObject obstacle = Zone("Obstacle", new Vector3(0, 1, 28), new Vector3(1.2f, 2, 1), "Obstacle");
        obstacle.layer = ObstacleLayer;
        obstacle.AddComponent<ObstacleAnimation>();
        Zone("Jump", new Vector3(0, 1, 36), new Vector3(8, 2, 0.5f)).AddComponent<ActionTrigger>();
        // z takes 42 and then 50: a ladder entry, and at 50 its exit.
        for (int z = 42; z <= 50; z += 8)
        {
            ActionTrigger ladder = Zone("Ladder", new Vector3(0, 1, z), new Vector3(8, 2, 0.5f)).AddComponent<ActionTrigger>();
            ladder.triggerType = ActionTrigger.TriggerType.Ladder;
            ladder.isExit = z == 50;
        }
    }

    static void Bonus()
    {
        GameManager manager = Level(GameManager.LevelType.Bonus);
        Path("Track", 0);
        Make("Target Group").AddComponent<CinemachineTargetGroup>();

        GameObject runner = Runner("Runner", "Player", true);
        runner.AddComponent<BonusCharacter>();
        GameObject crowd = Make("Bonus Player");
        BonusCharacterController controller = crowd.AddComponent<BonusCharacterController>();
        Set(controller, "bonusCharacterPrefab", Host.Prefab(runner));
        // 20 spawn points in rows of four: x = i % 4 - 1.5 runs from -1.5 to 1.5, and z = i / 4 *
        // 1.2 uses integer division, so i = 5 lands at (-0.5, 0, 1.2).
        Set(controller, "spawnPoints", Enumerable.Range(0, 20).Select(i => Make("Spawn " + i, new Vector3(i % 4 - 1.5f, 0, i / 4 * 1.2f), crowd.transform).transform).ToArray());
        // Prefab marks the crowd and its spawn children as assets together.
        Set(manager, "playerBonusPrefab", Host.Prefab(crowd));

        // These sit on the outer columns at x = -1.5 and 1.5 and are not on the obstacle layer.
        Zone("Obstacle", new Vector3(-1.5f, 1, 20), new Vector3(0.8f, 2, 1), "Obstacle");
        Zone("Obstacle", new Vector3(1.5f, 1, 34), new Vector3(0.8f, 2, 1), "Obstacle");
    }

    // What the race and the bonus level share: manager, sounds, cameras, UI, finish, loader and the hold button.
    static GameManager Level(GameManager.LevelType type)
    {
        GameManager manager = Make("GameManager").AddComponent<GameManager>();
        manager.levelType = type;
        GameObject sounds = Make("SoundManager");
        SoundManager soundManager = sounds.AddComponent<SoundManager>();
        soundManager.SFX = sounds.AddComponent<AudioSource>();
        // The clips are named so the sound log can show them.
        soundManager.win = new AudioClip { name = "win" };
        soundManager.lost = new AudioClip { name = "lost" };
        // Marked as a prefab, so this copy never wakes or plays.
        Set(manager, "soundManager", Host.Prefab(sounds));

        GameObject cameras = Make("Cameras");
        // One virtual camera per CameraAngle name; GetNames lists them in value order, so each
        // array index matches its enum value.
        Set(cameras.AddComponent<CameraController>(), "cameras", Enum.GetNames<Angle>().Select(n => Make(n, parent: cameras.transform).AddComponent<CinemachineVirtualCamera>()).ToArray());
        Make("Main Camera", new Vector3(0, 5, -6), null, "MainCamera").AddComponent<Camera>();

        GameObject canvas = Make("Canvas");
        // Built outside the canvas as the tracker template; UIManager instantiates it under
        // Progress Bar.
        GameObject tracker = Make("Tracker");
        tracker.AddComponent<Slider>();
        tracker.AddComponent<Image>();
        GameObject panel = Make("Game Over Panel", parent: canvas.transform);
        // Starts inactive; GameOver shows it, and only then can FindObjectOfType<Text> find it.
        panel.SetActive(false);
        UIManager ui = canvas.AddComponent<UIManager>();
        Set(ui, "trackerPrefab", Host.Prefab(tracker));
        Set(ui, "trackerParent", Make("Progress Bar", parent: canvas.transform).transform);
        Set(ui, "gameOverPanel", panel);
        Set(ui, "gameOverText", panel.AddComponent<Text>());

        // At z 62 and 12 wide, the finish spans every lane ahead of the path's end at 70.
        Zone("Finish", new Vector3(0, 1, 62), new Vector3(12, 2, 1), "Finish").AddComponent<Finish>();
        Loader();
        Make("Hold Button").AddComponent<PlayerInputUI>();
        return manager;
    }

    static void Loader()
    {
        GameObject loader = Make("LevelLoader");
        loader.AddComponent<Animator>();
        LevelLoader levelLoader = loader.AddComponent<LevelLoader>();
        levelLoader.raceScenes = new LevelLoader.Range { first = 1, last = 1 };
        levelLoader.bonusScenes = new LevelLoader.Range { first = 2, last = 2 };
    }

    static PathCreator Path(string name, float x)
    {
        PathCreator path = Make(name).AddComponent<PathCreator>();
        // A straight two-point path along z from 0 to 70, so its length is 70.
        path.path = new VertexPath(new Vector3(x, 0, 0), new Vector3(x, 0, 70));
        return path;
    }

    static PathEvents.PathEvent Event(float distance, Angle angle) => new PathEvents.PathEvent { distance = distance, cameraAngle = angle };

    // A runner prefab: collider, ragdoll hips, skinned body, name tag, animator with the jump clip, sounds.
    static GameObject Runner(string name, string tag, bool randomSkin)
    {
        GameObject runner = Make(name, tag: tag);
        BoxCollider box = runner.AddComponent<BoxCollider>();
        // The box spans y 0 to 1.8 above the root, so it overlaps zones centred at y 1 with a
        // height of 2.
        box.center = new Vector3(0, 0.9f, 0);
        box.size = new Vector3(0.6f, 1.8f, 0.6f);
        Rigidbody hips = Make("Hips", new Vector3(0, 1, 0), runner.transform).AddComponent<Rigidbody>();
        hips.useGravity = false;
        // Kinematic with gravity off, the hips are not moved by physics.
        hips.isKinematic = true;
        Make("Body", parent: runner.transform).AddComponent<SkinnedMeshRenderer>();
        Make("Name Tag", new Vector3(0, 2.2f, 0), runner.transform).AddComponent<Billboard>();
        // SetTrigger("Jump") schedules these: the jump sound at 0.1 s, then SwitchControll(1) and
        // CheckIfHadToStop at 0.8 s.
        runner.AddComponent<Animator>().clips["Jump"] = new[]
        {
            new AnimationEvent { time = 0.1f, functionName = "PlaySoundFromArray" },
            new AnimationEvent { time = 0.8f, functionName = "SwitchControll", intParameter = 1 },
            new AnimationEvent { time = 0.8f, functionName = "CheckIfHadToStop" },
        };
        // The fall clip sits on the runner's own source, which Program reads per character.
        runner.AddComponent<AudioSource>().clip = new AudioClip { name = "fall" };
        runner.AddComponent<PlaySoundAnimEvent>().clips = new[] { new AudioClip { name = "jump" } };
        runner.AddComponent<CharacterController>().hips = hips.transform;
        runner.GetComponent<CharacterController>().maxSpeed = BotSpeed;
        runner.AddComponent<CharacterSkin>().randomSkin = randomSkin;
        return runner;
    }
}

// Plays the race obstacle's animation: it swings across the three lanes and back every 4 s.
public class ObstacleAnimation : MonoBehaviour
{
    void Update()
    {
        // x = 3 sin(πt/2) gives 3 at t = 1 s, 0 at 2 s and -3 at 3 s, so the obstacle sweeps past
        // every lane at ±2.
        transform.position = new Vector3(3 * MathF.Sin(Time.time * MathF.PI / 2), 1, transform.position.z);
    }
}
