/*
 * Reports every collider tagged Player or Enemy that enters the finish line to the game manager;
 * both tags are handled in the same way.
 */
using UnityEngine;

public class Finish : MonoBehaviour
{
    private void OnTriggerEnter(Collider other) {
        if (other.tag == "Player") {
            GameManager.instance.PlayerArrived(other.gameObject);
        }
        else if (other.tag == "Enemy")
        {
            GameManager.instance.PlayerArrived(other.gameObject);
        }
    }
}
