/*
 * Holds one material per skin; UIManager tints each tracker with its colour.
 */
using UnityEngine;

public class CharacterInfo : ScriptableObject
{
    public Material skinMaterial;
}
