/*
 * One member of the bonus-level crowd. It passes run and stop input to its character, and it stops
 * the character whenever the game is not in gameplay. When it hits an obstacle it falls for good
 * and removes itself from the crowd list and from the camera target group. The last one to fall
 * ends the game.
 */
using UnityEngine;

public class BonusCharacter : MonoBehaviour
{
    private CharacterController characterController;
    private bool invulnerability;
    SkinnedMeshRenderer meshRenderer;

    private void Awake()
    {
        characterController = GetComponent<CharacterController>();
        meshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
    }

    public void Move(bool value)
    {
        // Unlike the bot input, any call outside gameplay forces a stop.
        if (GameManager.instance.gameState == GameManager.GameState.Gameplay)
        {
            if (value)
                characterController.Move();
            else
                characterController.Stop();
        }
        else
            characterController.Stop();
    }

    private void OnTriggerEnter(Collider other) 
    {
        if (other.tag == "Obstacle") 
        {
            if (!invulnerability)
            {
                characterController.Fall();
                // Leaving the list means later crowd-wide Move calls skip this character, and the
                // end-of-level coin reward counts only those still standing.
                BonusCharacterController.instance.bonusCharacters.Remove(this);
                BonusCharacterController.instance.targetGroup.RemoveMember(transform);

                // The crowd list empties only when every member has fallen, and that starts game
                // over.
                if (BonusCharacterController.instance.bonusCharacters.Count <= 0)
                {
                    GameManager.instance.StartGameOver();
                }
            }
        }
    }
}
