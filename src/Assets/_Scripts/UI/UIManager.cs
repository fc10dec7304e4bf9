/*
 * Shows race progress and the final standings. InitTracker adds one slider per runner, tinted with
 * the runner's skin colour. Update copies each runner's normalized position onto its slider, but
 * only during gameplay. GameOver reveals the panel and lists players in the order of GameManager's
 * finished list, followed by the saved coin count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public static UIManager instance;

    [Header("Progress")]
    [SerializeField] GameObject trackerPrefab;
    [SerializeField] Transform trackerParent;

    [Header("Game Over")]
    [SerializeField] GameObject gameOverPanel;
    [SerializeField] Text gameOverText;

    List<CharacterController> characters = new List<CharacterController>();
    List<Slider> trackers = new List<Slider>();

    private void Awake()
    {
        instance = this;
    }

    private void Update()
    {
        if (GameManager.instance.gameState != GameManager.GameState.Gameplay)
            return;

        // InitTracker fills characters and trackers together, so index i pairs a runner with its
        // slider.
        for (int i = 0; i < trackers.Count; i++)
            trackers[i].value = characters[i].GetCurrentPosNormilized();
    }

    public void InitTracker(CharacterController character, CharacterInfo skin, float scale)
    {
        GameObject tracker = Instantiate(trackerPrefab, trackerParent);
        tracker.GetComponent<Image>().color = skin.skinMaterial.color;
        tracker.transform.localScale = Vector3.one * scale;

        characters.Add(character);
        trackers.Add(tracker.GetComponent<Slider>());
    }

    public void GameOver()
    {
        gameOverPanel.SetActive(true);

        List<GameObject> order = new List<GameObject>();
        string text = "";

        foreach (GameObject player in GameManager.instance.finishedPlayers)
        {
            // A player listed twice keeps its first place; A, B, A prints 1. A and 2. B.
            if (order.Contains(player))
                continue;

            order.Add(player);
            text += $"{order.Count}. {player.name}\n";
        }

        gameOverText.text = text + $"Coins: {PlayerPrefs.GetInt("coins", 0)}";
    }
}
