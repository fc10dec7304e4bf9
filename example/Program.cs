// The start: plays one session with scripted touches and prints what happens, read from the game's state.
using System;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

Scenes.Register();
// Seeds Random so every run of the session draws the same values.
Random.InitState(1);
SceneManager.LoadScene(0);
// Run(0.1f) is five fixed steps of 0.02 s, and Host builds a pending scene only at the end of a
// step, so the menu's components exist and have woken before the field is read.
Host.Run(0.1f);

InputField field = Object.FindObjectOfType<InputField>();
Console.WriteLine($"Menu: the name field shows \"{field.text}\"; typing \"Alex\"");
field.text = "Alex";
// Raised by hand with the new text, as a finished edit would raise it.
field.onEndEdit.Invoke(field.text);

Console.WriteLine("Play");
LevelLoader.instance.LoadGame();
bool played = Play();
Console.WriteLine("Continue");
LevelLoader.instance.LoadGame();
// &= keeps the result false if either round ended without a game-over panel.
played &= Play();

LevelLoader.instance.LoadLevel(0);
Host.Run(1);
Console.WriteLine($"Back to the menu (scene {Host.scene}); level 1 selected, PlaySelectedLevel");
LevelLoader.instance.selectedLevelID = 1;
LevelLoader.instance.PlaySelectedLevel();
Host.Run(1);
Console.WriteLine($"Scene {Host.scene} loads: a {GameManager.instance.levelType} level");

// Also requires that the selected level loaded as scene 1 and that Host logged no script
// exception.
bool complete = played && Host.scene == 1 && Host.errors == 0;
Console.WriteLine(complete ? "Session complete" : $"Session incomplete; script errors: {Host.errors}");
return complete ? 0 : 1;

// Holds the touch until the game-over panel shows, printing each second; presses again after a fall.
static bool Play()
{
    Host.Run(0.6f);
    GameManager game = GameManager.instance;
    Console.WriteLine($"Scene {Host.scene}: {game.levelType} level, {string.Join(", ", game.players.Select(p => p.name))}");
    PlayerInputUI button = Object.FindObjectOfType<PlayerInputUI>();
    Host.Run(3);
    Text panel = null;
    // Presses and runs one second at a time, for at most 60 s, and stops once a Text is found; the
    // only Text is on the game-over panel, which the scene builds inactive.
    for (int second = 1; panel == null && second <= 60; second++)
    {
        button.Move(true);
        Host.Run(1);
        // A character whose animator is off counts as down; Distinct folds clones that share a
        // name.
        string down = string.Join(", ", All<CharacterController>().Where(c => !c.anim.enabled).Select(c => c.name).Distinct());
        string progress = game.levelType == GameManager.LevelType.Race
            ? "trackers " + string.Join(" ", All<Slider>().Select(s => s.value.ToString("0.00")))
            : $"runners {BonusCharacterController.instance.bonusCharacters.Count}";
        // The camera with the highest Priority counts as live; on a tie the first found wins,
        // since OrderByDescending is stable.
        CinemachineVirtualCamera live = All<CinemachineVirtualCamera>().OrderByDescending(c => c.Priority).FirstOrDefault();
        Console.WriteLine($"  {second,2} s  {progress}  camera " + (live == null ? "off" : $"{live.name} on {(live.Follow == null ? "none" : live.Follow.name)}") + (down == "" ? "" : $"  down: {down}"));
        panel = Object.FindObjectOfType<Text>();
    }
    // Characters with the same name and the same sounds fold into one line with a count, so three
    // such bots print once with (x3).
    foreach (var sounds in All<CharacterController>().GroupBy(c => $"{c.name}: {string.Join(", ", c.GetComponent<AudioSource>().played.Select(s => s.name).DefaultIfEmpty("no sound"))}"))
        Console.WriteLine($"  {sounds.Key}" + (sounds.Count() > 1 ? $" (x{sounds.Count()})" : ""));
    Console.WriteLine($"  Game over panel: {panel?.text.Replace("\n", " | ")}");
    Console.WriteLine($"  Sounds: {string.Join(", ", SoundManager.instance.SFX.played.Select(s => s.name))}");
    Console.WriteLine($"  Saved: playerLevel {PlayerPrefs.GetInt("playerLevel")}, levelsCompleted {PlayerPrefs.GetInt("levelsCompleted")}, coins {PlayerPrefs.GetInt("coins")}, lastBonusLevel {PlayerPrefs.GetInt("lastBonusLevel")}");
    return panel != null;
}

static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();
