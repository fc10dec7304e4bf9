/*
 * Runs one level and holds a single static instance; duplicates are destroyed. Awake gathers the
 * race paths and creates the sound manager. Start spawns the racers, or the crowd in bonus levels,
 * and after a three-second wait switches to gameplay and raises OnStart. Finish-line arrivals
 * decide the result. StartGameOver can run only once per gameplay phase; it raises OnGameOver,
 * saves progress on a race win, then plays a sound and opens the end screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    [Header("Prefabs")] 
    [SerializeField] GameObject playerBonusPrefab;
    [SerializeField] GameObject playerPrefab;
    [SerializeField] GameObject enemyPrefab;
    [SerializeField] GameObject soundManager;

    /// <summary>
    /// Candidate paths. Race levels remove each path as a racer takes it.
    /// </summary>
    List<PathCreation.PathCreator> pathList = new List<PathCreation.PathCreator>();
    [HideInInspector] public List<GameObject> players = new List<GameObject>();
    [HideInInspector] public List<GameObject> finishedPlayers = new List<GameObject>();

    bool playerWon;
    /// <summary>
    /// Set only when the race ends without a player win, and it blocks any later win.
    /// </summary>
    bool playerLost;

    bool bonusFinished;

    /// <summary>
    /// Defaults to Pause, the first value, until the start countdown ends.
    /// </summary>
    [HideInInspector] public GameState gameState;
    public enum GameState { Pause, Gameplay };

    [System.Serializable] public enum LevelType { Race, Bonus };
    public LevelType levelType;

    public delegate void StartAction();
    public static event StartAction OnStart;

    public delegate void GameOverAction();
    public static event GameOverAction OnGameOver;

    private void Awake() 
    {
        if (instance == null)
            instance = this;
        else if (instance != this)
            Destroy(gameObject);

        // Paths are gathered in Awake, before spawned characters call GetAPath in their Start.
        FindPaths();
        Instantiate(soundManager);
    }

    private void Start() {
        StartCoroutine(StartGame());
    }

    IEnumerator StartGame() {

        SpawnPlayers();

        // Countdown before input is accepted and OnStart fires.
        yield return new WaitForSeconds(3);
        
        gameState = GameState.Gameplay;
        if (OnStart != null)
            OnStart.Invoke();
    }

    void SpawnPlayers() 
    {
        if (levelType == LevelType.Race)
        {
            // One racer per path. For example, 4 paths give the player plus 3 bots; with 0 paths
            // the loop is skipped and only the player spawns.
            int botsToSpawn = pathList.Count;

            GameObject myPlayer = Instantiate(playerPrefab);
            CameraController.instance.SetTarget(myPlayer.transform);
            players.Add(myPlayer);
            botsToSpawn--;

            for (; botsToSpawn > 0; botsToSpawn--) 
            {
                GameObject bot = Instantiate(enemyPrefab);
                players.Add(bot);
            }
        }
        else
        {
            GameObject myPlayer = Instantiate(playerBonusPrefab);
            players.Add(myPlayer);
        }
    }

    void FindPaths() 
    {
        PathCreation.PathCreator[] routes = FindObjectsOfType<PathCreation.PathCreator>();

        for (int i = 0; i < routes.Length; i++)
        {
            // Paths with the object name "Event Path" are never handed to racers.
            if (routes[i].name != "Event Path")
                pathList.Add(routes[i]);
        }
    }

    public PathCreation.PathCreator GetAPath() 
    {
        if (pathList.Count <= 0)
            return null;

        int pickedPath = Random.Range(0, pathList.Count);
        
        PathCreation.PathCreator route = pathList[pickedPath];

        // Bonus levels leave paths in the list, so crowd members can share one.
        if (levelType == LevelType.Race)
            pathList.RemoveAt(pickedPath);

        return route;
    }

    void SavePlayerProgress()
    {
        int levelsCompleted = PlayerPrefs.GetInt("levelsCompleted", 0);
        levelsCompleted ++;
        PlayerPrefs.SetInt("levelsCompleted", levelsCompleted);

        int playerLevel = PlayerPrefs.GetInt("playerLevel", 1);

        // Wins needed to level up, using integer division. For example, level 1 needs 1 win, level
        // 3 needs 2 and level 4 needs 3. The win count then resets to 0.
        int completedLevelsLimit = playerLevel/2 + 1;
        
        if (levelsCompleted >= completedLevelsLimit)
        {
            PlayerPrefs.SetInt("playerLevel", playerLevel + 1);
            PlayerPrefs.SetInt("levelsCompleted", 0);
        }
    }

    public void PlayerArrived(GameObject player) 
    {
        if (levelType == LevelType.Race)
        {
            // Finishing racers move from players to finishedPlayers in arrival order.
            players.Remove(player);
            finishedPlayers.Add(player);

            // The player wins by finishing while another racer is still running and the race has
            // not already been decided.
            if (player.tag == "Player")
                if (players.Count > 0 && !playerLost)
                    playerWon = true;

            // The race ends when one racer is left. That racer is recorded as last without
            // crossing the line. If the player never won by then, the result is a loss; this
            // includes a race where the player is the only racer.
            if (players.Count <= 1) 
            {
                if (players.Count > 0)
                {
                    finishedPlayers.Add(players[0]);
                }

                if (!playerWon)
                    playerLost = true;

                StartGameOver();
            }
        }
        else
        {
            // Only the first arrival ends a bonus level; later ones are ignored.
            if (bonusFinished)
                return;

            bonusFinished = true;
            
            StartGameOver();
        }
    }

    public void StartGameOver()
    {
        // Calls before the countdown ends, or after game over has started, do nothing.
        if (gameState != GameState.Gameplay)
            return;
        
        CameraController.instance.SetTarget(null);
        gameState = GameState.Pause;

        if (levelType == LevelType.Race)
            StartCoroutine(GameOver());
        else
            StartCoroutine(BonusGameOver());
    }

    IEnumerator BonusGameOver()
    {
        OnGameOver?.Invoke();

        // Adds survivors × level to the coins. For example, 12 survivors at level 3 add 36. With
        // no stored level the default here is 0, so the reward is 0.
        int coins = PlayerPrefs.GetInt("coins", 0) + BonusCharacterController.instance.bonusCharacters.Count * PlayerPrefs.GetInt("playerLevel", 0);
        PlayerPrefs.SetInt("coins", coins);

        yield return new WaitForSeconds(2f);

        // The sound depends on the whole coin balance, not on this level's reward.
        if (coins > 0)
            SoundManager.instance.PlaySound(SoundManager.instance.win);
        else
            SoundManager.instance.PlaySound(SoundManager.instance.lost);

        UIManager.instance.GameOver();
    }

    IEnumerator GameOver() 
    {
        // Subscribed characters stop on this event, and in bonus levels they also dance.
        OnGameOver?.Invoke();

        if (playerWon)
            SavePlayerProgress();

        yield return new WaitForSeconds(2f);

        if (playerWon)
            SoundManager.instance.PlaySound(SoundManager.instance.win);
        else
            SoundManager.instance.PlaySound(SoundManager.instance.lost);

        UIManager.instance.GameOver();
    }
}
