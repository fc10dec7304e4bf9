/*
 * Spawns the bonus-level crowd and holds it as a single static instance. Every spawned character
 * is parented here, added to the crowd list and added to the Cinemachine target group, and it is
 * placed by the matching spawn point's local position. Input is broadcast to the whole list. The
 * list shrinks as characters fall, and the game-over reward depends on its size.
 */
using Cinemachine;
using System.Collections.Generic;
using UnityEngine;

public class BonusCharacterController : MonoBehaviour
{
    public static BonusCharacterController instance;

    public int characters = 20;
    [SerializeField] GameObject bonusCharacterPrefab;
    [SerializeField] Transform[] spawnPoints;

    public List<BonusCharacter> bonusCharacters = new List<BonusCharacter>();

    public CinemachineTargetGroup targetGroup;

    private void Awake()
    {
        // Set before spawning, because each character looks the controller up through this field
        // when it hits an obstacle.
        instance = this;
        targetGroup = FindObjectOfType<CinemachineTargetGroup>();
        SpawnCharacters();
    }

    void SpawnCharacters()
    {
        // Needs at least as many spawn points as characters, since point i places character i.
        for (int i = 0; i < characters; i++)
        {
            GameObject character = Instantiate(bonusCharacterPrefab, transform);
            bonusCharacters.Add(character.GetComponent<BonusCharacter>());
            // Weight 1 and radius 4 for each member, so the group camera frames all of the crowd
            // evenly.
            targetGroup.AddMember(character.transform, 1, 4);
            // The offset is read later when the character follows its path: z shifts the character
            // along the path and x shifts it sideways.
            character.GetComponent<CharacterController>().offset = spawnPoints[i].localPosition;
        }
    }

    public void Move(bool value)
    {
        foreach(BonusCharacter character in bonusCharacters)
            character.Move(value);
    }

    public void ChangeCameraTarget()
    {
        if (bonusCharacters.Count <= 0)
        {
            GameManager.instance.StartGameOver();
            return;
        }

        // Follows the middle survivor; for example, with 5 left it follows index 5/2 = 2.
        CameraController.instance.SetTarget(bonusCharacters[bonusCharacters.Count/2].transform);
    }
}
