/*
 * Gives a character a skin material. The first Init loads every asset under the Resources folder
 * "Skins" into this instance's list and reads the saved skin index. After that it applies either a
 * random entry or the saved one. Every asset in that folder must be a CharacterInfo, because each
 * one is cast without a check.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterSkin : MonoBehaviour
{
    [HideInInspector] public CharacterInfo skin;
    SkinnedMeshRenderer skinnedMesh;

    List<CharacterInfo> skinList = new List<CharacterInfo>();

    CharacterSkin character;

    /// <summary>
    /// Saved index into the loaded list; it must be below the number of loaded skins.
    /// </summary>
    int selected;
    public bool randomSkin = true;

    public void Init()
    {
        skinnedMesh = GetComponentInChildren<SkinnedMeshRenderer>();

        // Loads the list only once per instance.
        if (skinList.Count < 1)
            InitSkinList();

        if (randomSkin)
            RandomSkin();
        else
            SetUp(skinList[selected]);
    }

    void InitSkinList()
    {
        character = FindObjectOfType<CharacterSkin>();
        
        Object[] loadedSkins = Resources.LoadAll("Skins");
        
        for (int i = 0; i < loadedSkins.Length; i++)
            skinList.Add((CharacterInfo)loadedSkins[i]);
        
        selected = PlayerPrefs.GetInt("selectedSkin", 0);
    }

    public void SetUp(CharacterInfo newSkin)
    {
        // A null argument keeps the current skin; if there is none, nothing is applied.
        if (newSkin != null)
            skin = newSkin;

        if (skin == null)
            return;

        // Fetches the renderer again for calls that arrive before Init.
        if (skinnedMesh == null)
            skinnedMesh = GetComponentInChildren<SkinnedMeshRenderer>();

        skinnedMesh.material = skin.skinMaterial;
    }

    public void RandomSkin()
    {
        if (skinList.Count < 1)
            InitSkinList();

        // The upper bound is exclusive, so any loaded skin can be picked; at least one skin must
        // be loaded.
        int skinID = Random.Range(0, skinList.Count);
        SetUp(skinList[skinID]);
    }
}
