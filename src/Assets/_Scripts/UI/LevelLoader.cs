/*
 * Loads scenes by build index after playing the animator's "Load" transition for half a second.
 * LoadGame chooses the next scene from saved progress. When the stored player level is above the
 * level of the last bonus played, it picks a random bonus scene and records that level; otherwise
 * it picks a random race scene. Each scene range includes both ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelLoader : MonoBehaviour
{
    public static LevelLoader instance;
    Animator anim;

    /// <summary>
    /// Inclusive range of build indices; for example, 2 to 5 allows 2, 3, 4 and 5.
    /// </summary>
    public Range raceScenes;
    public Range bonusScenes;

    [System.Serializable]
    public class Range
    {
        public int first;
        public int last;
    }

    [HideInInspector] public int selectedLevelID;

    private void Awake() 
    {
        instance = this;
        
        if (anim == null)
            anim = GetComponent<Animator>();
    }

    public void LoadLevel(int index) 
    {
        StartCoroutine(LoadWithTransition(index));
    }

    public void LoadGame()
    {
        int lastBonusLevel = PlayerPrefs.GetInt("lastBonusLevel", 0);
        int playerLevel = PlayerPrefs.GetInt("playerLevel", 0);
        
        // Gives one bonus level per level gained: after it loads, lastBonusLevel matches the
        // player level until the level rises again.
        if (playerLevel > lastBonusLevel)
        {
            // The integer upper bound is exclusive, so adding 1 makes the last scene selectable.
            int levelToLoad = Random.Range(bonusScenes.first, bonusScenes.last + 1);
            StartCoroutine(LoadWithTransition(levelToLoad));
            PlayerPrefs.SetInt("lastBonusLevel", playerLevel);
        }
        else
        {
            int levelToLoad = Random.Range(raceScenes.first, raceScenes.last + 1);
            StartCoroutine(LoadWithTransition(levelToLoad));
        }
    }

    IEnumerator LoadWithTransition(int index) 
    {
        anim.SetTrigger("Load");
        
        // Gives the transition animation time to cover the screen before the scene changes.
        yield return new WaitForSeconds(.5f);

        SceneManager.LoadScene(index);
    }

    public void PlaySelectedLevel() 
    {
        StartCoroutine(LoadWithTransition(selectedLevelID));
    }
}
