/*
 * Switches among a fixed set of Cinemachine virtual cameras and holds a single static instance;
 * duplicates are destroyed. The active view is the camera whose object name matches the requested
 * angle. It gets priority 1 and every other camera gets 0, so Cinemachine blends to it. In bonus
 * levels the first three cameras follow the crowd's target group; otherwise targets are set one at
 * a time.
 */
using UnityEngine;
using Cinemachine;

public class CameraController : MonoBehaviour
{
    public static CameraController instance;

    [SerializeField] CinemachineVirtualCamera[] cameras;
    [SerializeField] CameraAngle cameraAngle;

    Transform currentTarget;

    private void Awake() 
    {
        if (instance == null)
            instance = this;
        else if (instance != this)
            Destroy(gameObject);
    }

    private void Start() 
    {
        SwitchCamera(cameraAngle);

        if (GameManager.instance.levelType == GameManager.LevelType.Bonus)
        {
            CinemachineTargetGroup targetGroup = FindObjectOfType<CinemachineTargetGroup>();

            // Only the first three cameras are retargeted, so at least three must be assigned.
            for (int i = 0; i < 3; i++)
            {
                cameras[i].LookAt = targetGroup.transform;
                cameras[i].Follow = targetGroup.transform;
            }
        }
    }

    public void SwitchCamera(CameraAngle angle) 
    {    
        for (int i = 0; i < cameras.Length; i++)
        {
            // Matches by name; for example, CameraAngle.Side selects the camera object named
            // "Side".
            if (cameras[i].name == angle.ToString())
                cameras[i].Priority = 1;
            else
                cameras[i].Priority = 0;
        }
    }

    public void StopTracking() 
    {
        for (int i = 0; i < cameras.Length; i++)
        {
            // Deactivates the camera objects rather than changing their priorities.
            cameras[i].gameObject.SetActive(false);
        }
    }

    public void StartTracking() 
    {
        for (int i = 0; i < cameras.Length; i++)
        {
            cameras[i].gameObject.SetActive(true);
        }
    }

    public void SetTarget(Transform target) 
    {
        for (int i = 0; i < 3; i++)
        {
            cameras[i].LookAt = target;
            cameras[i].Follow = target;
        }

        // A null target clears the follow target, as happens at game over.
        currentTarget = target;
    }

    public Transform GetTarget()
    {
        return currentTarget;
    }

    [System.Serializable] public enum CameraAngle { Back, Side, Top, Win }
}
