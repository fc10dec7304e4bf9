/*
 * Routes the on-screen run control to whatever receives input in the current level. In a race that
 * is the single player input; otherwise it is the crowd controller. Each is found on first use and
 * cached, because players are spawned at runtime.
 */
using UnityEngine;
#pragma warning disable

public class PlayerInputUI : MonoBehaviour
{
    PlayerInput playerInput;
    BonusCharacterController bonusController;

    public void Move(bool value)
    {
        if (GameManager.instance.levelType == GameManager.LevelType.Race)
        {
            if (playerInput == null)
                playerInput = FindObjectOfType<PlayerInput>();

            playerInput.Move(value);
        }
        else
        {
            if (bonusController == null)
                bonusController = FindObjectOfType<BonusCharacterController>();

            bonusController.Move(value);
        }
    }
}
