/*
 * Handles the race player's character. Move forwards run and stop input during gameplay and forces
 * a stop otherwise. Hitting an obstacle ragdolls the character and switches off every virtual
 * camera. Three seconds later the character is revived on its path, the cameras come back on, and
 * a three-second protection window starts.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class PlayerInput : MonoBehaviour
{
    private CharacterController characterController;

    bool invulnerability;

    SkinnedMeshRenderer meshRenderer;

    private void Awake()
    {
        characterController = GetComponent<CharacterController>();
        meshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();

        // Names the object with the name stored by the name field, falling back to "New Player".
        gameObject.name = PlayerPrefs.GetString("playerName", "New Player");
    }

    public void Move(bool value)
    {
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
                // Turns the cameras off while ragdolled, so they do not follow the falling body.
                CameraController.instance.StopTracking();
                StopCoroutine(ReturnToTrack());
                StartCoroutine(ReturnToTrack());
            }
        }
    }

    IEnumerator ReturnToTrack()
    {
        yield return new WaitForSeconds(3f);
        // Protection starts before the revive, so an obstacle at the respawn point cannot knock
        // the character down again at once.
        StartCoroutine(InvulnerabilityEffect());
        characterController.Revive();
        // Switches the cameras back on only after the character is back on its path.
        CameraController.instance.StartTracking();
    }

    IEnumerator InvulnerabilityEffect()
    {
        invulnerability = true;
        yield return new WaitForSeconds(3f);
        invulnerability = false;
    }
}
