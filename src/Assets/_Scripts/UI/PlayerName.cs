using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the saved player name in the input field and saves it again whenever editing ends. The
/// player character reads the same key to name itself.
/// </summary>
public class PlayerName : MonoBehaviour
{
    InputField field;

    private void Awake() 
    {
        field = GetComponent<InputField>();
        field.text = PlayerPrefs.GetString("playerName", "New Player");
        field.onEndEdit.AddListener((string a) => {SaveName();});
    }

    void SaveName() 
    {
        PlayerPrefs.SetString("playerName", field.text);
    }
}
