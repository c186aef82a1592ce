/*
 * Turns the raw horizontal and vertical input axes into a flat rigidbody velocity each time
 * ManualUpdate is called.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.UI;

public class PlayerControl : MonoBehaviour
{
    public float PlayerSpeed = 0.5f;

    private Rigidbody mRigidbody;

    void Start()
    {
        mRigidbody = GetComponent<Rigidbody>();
    }

    public void ManualUpdate( )
    {
        float moveHorizontal = CrossPlatformInputManager.GetAxisRaw("Horizontal");
        float moveVertical = CrossPlatformInputManager.GetAxisRaw("Vertical");

        // Velocity is overwritten with y = 0; diagonal input gives about 1.41 times PlayerSpeed.
        Vector3 velocity = new Vector3(moveHorizontal, 0.0f, moveVertical) * PlayerSpeed;
        mRigidbody.velocity = velocity;
    }
}
