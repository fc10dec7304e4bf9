/*
 * Turns the object's forward axis toward the main camera every frame, using the camera found in
 * Awake.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
    Transform cameraTransform;

    private void Awake()
    {
        cameraTransform = Camera.main.transform;
    }

    void Update()
    {
        transform.LookAt(cameraTransform);
    }
}
