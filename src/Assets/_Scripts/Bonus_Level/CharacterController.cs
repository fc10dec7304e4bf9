/*
 * Moves a character along a PathCreator path by distance travelled, and it can switch the
 * character to a ragdoll and back. Move and Stop set a target speed. Each physics step eases the
 * current speed toward that target, scales it by the speed limit, adds it to the distance and
 * samples the path at that distance plus the character's offset. Update records the last frame's
 * movement, which FixedUpdate uses for facing. Stop requests that arrive while control is locked
 * are held until CheckIfHadToStop replays them.
 */
using UnityEngine;
using PathCreation;

public class CharacterController : MonoBehaviour
{
    public Transform hips;
    /// <summary>
    /// Starts as OnTrack, the first enum value, so path following is active from the first physics
    /// step.
    /// </summary>
    MovementType movementType;

    public float maxSpeed = 5f;
    public float acceleration = 0.05f;

    [HideInInspector] public Vector3 offset;

    float speed;
    float currentSpeed;
    float distanceTravelled;

    /// <summary>
    /// Multiplier on distance per step: 1 for normal running and 0.4 on ladders.
    /// </summary>
    float speedLimit;

    bool canBeControlled = true;
    /// <summary>
    /// Set when Stop arrives while control is locked.
    /// </summary>
    bool triedToStop;

    Vector3 currentPos;
    Vector3 lastPos;
    Vector3 dir;

    Rigidbody[] myRBs;

    [HideInInspector] public Animator anim;
    CharacterSkin mySkinController;

    PathCreator pathCreator;
    EndOfPathInstruction endOfPathInstruction;

    AudioSource audioSource;

    private void OnEnable()
    {
        GameManager.OnGameOver += Stop;
        // Only the bonus crowd dances at game over; race characters just stop.
        if (GameManager.instance.levelType == GameManager.LevelType.Bonus)
            GameManager.OnGameOver += Dance;
    }

    private void OnDisable()
    {
        GameManager.OnGameOver -= Stop;
        GameManager.OnGameOver -= Dance;
    }

    private void Awake()
    {
        myRBs = GetComponentsInChildren<Rigidbody>();
        anim = GetComponentInChildren<Animator>();
        mySkinController = GetComponent<CharacterSkin>();
        audioSource = GetComponent<AudioSource>();

        float trackerScale = 1f;
        speedLimit = 1f;

        canBeControlled = true;

        if (gameObject.tag == "Player")
            trackerScale = 1.3f;
        
        mySkinController.Init();

        // The player's marker on the race progress tracker is drawn 1.3 times larger than a bot's.
        if (GameManager.instance.levelType == GameManager.LevelType.Race)
            UIManager.instance.InitTracker(this, mySkinController.skin, trackerScale);
    }

    private void Start()
    {
        // In a race each call removes the returned path, so every racer gets its own path. With no
        // path left this returns null, and the character never moves.
        pathCreator = GameManager.instance.GetAPath();

        if (pathCreator != null)
        {
            endOfPathInstruction = EndOfPathInstruction.Stop;
            pathCreator.pathUpdated += OnPathChanged;
        }
    }

    private void Update()
    {
        currentPos = transform.position;
        // Displacement since the previous frame; FixedUpdate turns the character to face it.
        dir = (currentPos - lastPos);
        lastPos = transform.position;
    }

    private void FixedUpdate()
    {
        if (movementType == MovementType.OnTrack)
        {
            if (pathCreator != null)
            {
                // Eases toward the target each step. For example, with a current speed of 0, a
                // target of 5 and an acceleration of 0.05, the speed is 0.25 after one step and
                // 0.4875 after two.
                currentSpeed = Mathf.Lerp(currentSpeed, speed, acceleration);

                distanceTravelled += currentSpeed * speedLimit * Time.fixedDeltaTime;

                // With the Stop end instruction, distances past the end of the path keep returning
                // the end point. An offset of (1, 0, 2) samples 2 units further along the path and
                // moves 1 unit to the character's current right.
                transform.localPosition = pathCreator.path.GetPointAtDistance(distanceTravelled + offset.z, endOfPathInstruction) + (transform.right * offset.x);
                // Flattens the heading so the character never pitches up or down on slopes.
                dir.y = 0;
                transform.forward = Vector3.Lerp(transform.forward, dir.normalized, 0.2f);

                // The animator gets speed as a fraction of top speed, so 0 is idle and 1 is a full
                // run.
                anim.SetFloat("Speed", currentSpeed / maxSpeed);
            }
        }
    }

    void OnPathChanged()
    {
        // Re-anchors progress to the nearest point on the edited path, so the character does not
        // jump to an old distance.
        distanceTravelled = pathCreator.path.GetClosestDistanceAlongPath(transform.position);
    }

    private void OnTriggerEnter(Collider other) 
    {
        if (other.tag == "Finish") 
        {
            Dance();
        }
    }

    public void Fall()
    {
        audioSource.Play();

        // Any movement type other than OnTrack halts path following in FixedUpdate.
        movementType = MovementType.FreeFall;

        foreach (Rigidbody rb in myRBs) 
        {
            rb.useGravity = true;
            rb.isKinematic = false;
        }

        anim.enabled = false;

        // Zeroes both speeds, so after a revive the character accelerates from rest.
        currentSpeed = 0;
        speed = 0;
    }

    public void Revive()
    {
        movementType = MovementType.OnTrack;
        foreach (Rigidbody rb in myRBs) 
        {
            rb.useGravity = false;
            rb.isKinematic = true;
        }

        // Needs a path. This snaps to the stored distance without the offset and uses the path's
        // rotation there.
        transform.position = pathCreator.path.GetPointAtDistance(distanceTravelled, endOfPathInstruction);
        transform.rotation = pathCreator.path.GetRotationAtDistance(distanceTravelled, endOfPathInstruction);

        anim.enabled = true;
        // Puts back the hips bone that the ragdoll moved while the animator was off.
        hips.localPosition = Vector3.zero;
    }

    public void Move() 
    {
        if (canBeControlled) 
            speed = maxSpeed;
    }

    public void Stop() 
    {
        if (canBeControlled)
            speed = 0;
        else
            triedToStop = true;
    }

    /// <summary>
    /// Setting maxSpeed to 0 makes any later Move call set a target speed of 0, so the character
    /// stays put.
    /// </summary>
    public void Dance() 
    {
        anim.SetBool("isDancing", true);

        currentSpeed = 0;
        speed = 0;
        maxSpeed = 0;
    }

    public void SpeedLimit(float value) 
    {
        speedLimit = value;
    }

    /// <summary>
    /// Any value other than 1 locks control, which blocks Move and defers Stop.
    /// </summary>
    public void SwitchControll(int value) 
    {
        //0 = AI true, bool false
        //1 = AI false, bool true

        if (value == 1)
            canBeControlled = true;
        else
            canBeControlled = false;
    }

    public void CheckIfHadToStop() 
    {
        // Applies a stop that was requested while control was locked, then clears the flag so it
        // is applied only once.
        if (triedToStop) 
        {
            triedToStop = false;
            Stop();
        }
    }

    public float GetCurrentPosNormilized() 
    {
        // Progress as a fraction of path length, from 0 at the start to 1 at the end; it needs a
        // path.
        return distanceTravelled / pathCreator.path.length;
    }

    public enum MovementType { OnTrack, SpecialMoves, FreeFall }
}
