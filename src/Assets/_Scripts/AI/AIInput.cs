/*
 * Drives a bot racer from what it sees ahead. Each frame it casts rays forward from every ray
 * origin against the obstacle layer, and it stops the character while any ray hits or runs at top
 * speed otherwise. Move only acts during gameplay. Touching an obstacle ragdolls the character.
 * Three seconds later the character is put back on the track with three seconds of protection from
 * further falls.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class AIInput : MonoBehaviour
{
    [Header("Sight")]
    [SerializeField] float sightDistance = 0.4f;

    CharacterController characterController;
    [SerializeField] Transform[] rayOrigins;
    [SerializeField] LayerMask obstacleLayer;

    bool canRun;

    bool invulnerability;

    private void OnEnable()
    {
        GameManager.OnStart += StartRunning;
    }

    private void OnDisable()
    {
        GameManager.OnStart -= StartRunning;
    }


    private void Awake()
    {
        characterController = GetComponent<CharacterController>();

        // Each bot gets its own top speed, from 80% to 100% of the value set on the character, so
        // bots spread out along the track. For example, 5 × 0.9 gives 4.5.
        float randomPower = Random.Range(0.8f, 1f);
        characterController.maxSpeed *= randomPower;
    }

    public void Move(bool value)
    {
        // Outside gameplay the call does nothing, so the bot keeps whatever target speed it
        // already had; game over stops it separately through the character's own event
        // subscription.
        if (GameManager.instance.gameState == GameManager.GameState.Gameplay)
        {
            if (value)
                characterController.Move();
            else
                characterController.Stop();
        }
    }

    private void OnTriggerEnter(Collider other) {
        if (other.tag == "Obstacle") 
        {
            // Hits during the protection window that follows a revive are ignored.
            if (!invulnerability)
            {
                characterController.Fall();
                StopCoroutine(ReturnToTrack());
                StartCoroutine(ReturnToTrack());
            }
        }
    }

    /// <summary>
    /// Waits three seconds with the body ragdolled. It starts the protection window before
    /// reviving, so an obstacle overlapping the respawn point cannot knock the bot down again at
    /// once.
    /// </summary>
    IEnumerator ReturnToTrack()
    {
        yield return new WaitForSeconds(3f);
        StartCoroutine(InvulnerabilityEffect());
        characterController.Revive();
    }

    IEnumerator InvulnerabilityEffect()
    {
        invulnerability = true;
        yield return new WaitForSeconds(3f);
        invulnerability = false;
    }

    void WinActions()
    {
        print($"{gameObject.name} won!");
        characterController.Dance();
    }

    private void Update() 
    {
        // Runs every frame, so the bot starts again as soon as nothing is in sight.
        if (ObstacleInSight())
            Move(false);
        else
            Move(true);
    }

    void StartRunning()
    {
        Invoke("ActivateCanRun", Random.Range(0.1f, 0.8f));
    }

    void ActivateCanRun()
    {
        canRun = true;
    }

    /// <summary>
    /// Returns on the first ray that hits anything on the obstacle layer within sightDistance; an
    /// empty origin array always gives false.
    /// </summary>
    bool ObstacleInSight()
    {
        for (int i = 0; i < rayOrigins.Length; i++)
        {
            if (Physics.Raycast(new Ray(rayOrigins[i].position, rayOrigins[i].forward), out RaycastHit hit, sightDistance, obstacleLayer))
            {
                return true;
            }
        }

        return false;
    }

    private void OnDrawGizmosSelected() 
    {
        Gizmos.color = Color.yellow;
        for (int i = 0; i < rayOrigins.Length; i++)
        {
            Gizmos.DrawRay(rayOrigins[i].position, rayOrigins[i].forward * sightDistance);
        }
    }
}
