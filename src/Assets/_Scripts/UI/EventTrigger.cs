/*
 * When a collider tagged Player enters this trigger, switches the view to the chosen camera angle.
 */
using UnityEngine;

public class EventTrigger : MonoBehaviour
{
    public CameraController.CameraAngle cameraAngle;

    private void OnTriggerEnter(Collider other) 
    {
        if (other.tag == "Player") 
        {
            CameraController.instance.SwitchCamera(cameraAngle);
            this.enabled = false;
        }
    }
}
