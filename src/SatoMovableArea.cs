/*
 * Tracks whether the Player-tagged collider is inside this trigger; Obstacle reads IsPlayerIn to
 * decide whether to chase.
 */
using UnityEngine;

public class SatoMovableArea : MonoBehaviour {

    public bool IsPlayerIn;

    void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            IsPlayerIn = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            IsPlayerIn = false;
        }
    }

}
