using UnityEngine;

public class RandomName : MonoBehaviour
{
    public TextAsset textFile;
    string[] names;

    void Awake()
    {
        if (textFile == null)
            textFile = Resources.Load("Names") as TextAsset;

        if (textFile != null)
        {
            names = textFile.text.Split('\n');
            // Picks a random line of the names file as this object's name; if no file can be
            // found, the name is left unchanged.
            gameObject.name = names[Random.Range(0, names.Length)];
        }
    }
}
