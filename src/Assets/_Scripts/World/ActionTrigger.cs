/*
 * Runs jump or ladder actions on characters that enter it, at most once per character for each
 * trigger. A jump forces top speed, locks control and plays one of five random jump animations. A
 * ladder entry slows the character to 40% and starts the climb pose, and an exit restores full
 * speed.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionTrigger : MonoBehaviour
{
    public TriggerType triggerType;

    public enum TriggerType { Jump, Ladder }

    public bool isExit;

    /// <summary>
    /// Characters already handled; a collider without a character is recorded as null and does
    /// nothing further.
    /// </summary>
    List<CharacterController> pastCharacters = new List<CharacterController>();

    private void OnTriggerEnter(Collider other) 
    {
        CharacterController character = other.GetComponent<CharacterController>();

        if (pastCharacters.Contains(character))
            return;

        pastCharacters.Add(character);

        if (character != null) 
        {            
            switch (triggerType) 
            {
                case TriggerType.Jump:
                    // Sets top speed before locking, because Move is ignored while control is
                    // locked and stops are only deferred.
                    character.Move();
                    character.SwitchControll(0);
                    // The integer upper bound is exclusive, so the jump ID is 0 to 4.
                    int id = Random.Range(0, 5);
                    character.anim.SetInteger("Jump ID", id);
                    character.anim.SetTrigger("Jump");
                    break;
                case TriggerType.Ladder:
                    if (isExit)
                    {
                        character.anim.SetBool("On Ladder", false);
                        character.SpeedLimit(1);
                    }
                    else
                    {
                        character.anim.SetBool("On Ladder", true);
                        // Ladder distance per step is 40% of normal, for example 2 instead of 5
                        // units per second at top speed.
                        character.SpeedLimit(0.4f);
                    }
                    break;
            }
        }
    }
}
