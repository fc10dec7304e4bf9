/*
 * Places camera-switch triggers along a path. In the editor, each event without a trigger gets one
 * from the prefab. Existing triggers are moved to their event's distance and given the path's
 * rotation there. At runtime each trigger receives its event's camera angle.
 */
using PathCreation;
using UnityEngine;

public class PathEvents : MonoBehaviour
{
    [SerializeField] PathCreator path;
    [SerializeField] GameObject evenTriggerPrefab;

    public PathEvent[] pathEvents;

    [System.Serializable]
    public class PathEvent 
    {
        /// <summary>
        /// Distance along the path where the trigger is placed.
        /// </summary>
        public float distance;

        [HideInInspector] public GameObject eventTrigger;
        public CameraController.CameraAngle cameraAngle;
    }

    private void Awake() {
        foreach (PathEvent evt in pathEvents)
        {
            evt.eventTrigger.GetComponent<EventTrigger>().cameraAngle = evt.cameraAngle;
        }
    }

    private void OnValidate() {
        foreach (PathEvent evt in pathEvents)
        {
            // A trigger created in this pass is positioned only on a later validation.
            if (evt.eventTrigger == null) 
            {
                evt.eventTrigger = Instantiate(evenTriggerPrefab, transform);
                evt.eventTrigger.GetComponent<EventTrigger>().cameraAngle = evt.cameraAngle;
            }
            else
            {
                evt.eventTrigger.transform.position = path.path.GetPointAtDistance(evt.distance);
                evt.eventTrigger.transform.rotation = path.path.GetRotationAtDistance(evt.distance);
            }
        }
    }
}
