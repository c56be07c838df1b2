/*
 * Moves the player's rigidbody with the arrow keys each physics step and eases the camera toward a
 * point ahead of it.
 */
using UnityEngine;

public class DungeonPlayer : MonoBehaviour
{
    public Camera PlayerCamera;
    Vector3 TargetPos;

    void FixedUpdate()
    {
        bool MoveAnything = false;
        // Up beats Down and Left beats Right; each held axis adds 5 per step, and with both axes
        // held the horizontal rotation is written last and wins.
        if (Input.GetKey(KeyCode.UpArrow))
        {
            MoveAnything = true;
            rigidbody.rotation = Quaternion.AngleAxis(0f, Vector3.forward);
            rigidbody.velocity += Vector3.up * 5;
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            MoveAnything = true;
            rigidbody.rotation = Quaternion.AngleAxis(180f, Vector3.forward);
            rigidbody.velocity += Vector3.up * -5;
        }

        if (Input.GetKey(KeyCode.LeftArrow))
        {
            MoveAnything = true;
            rigidbody.rotation = Quaternion.AngleAxis(90f, Vector3.forward);
            rigidbody.velocity += Vector3.right * -5;
        }
        else if (Input.GetKey(KeyCode.RightArrow))
        {
            MoveAnything = true;
            rigidbody.rotation = Quaternion.AngleAxis(270f, Vector3.forward);
            rigidbody.velocity += Vector3.right * 5;
        }

        if (MoveAnything)
        {
            // Caps speed at 7.5 in any direction, diagonals included; with no key, velocity decays
            // by Time.deltaTime × 5 per step, about 10% at a 0.02 s step.
            rigidbody.velocity = Vector3.ClampMagnitude(rigidbody.velocity, 7.5f);
        }
        else
        {
            rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, Vector3.zero, Time.deltaTime * 5);
        }

        // Target sits 1.5 units along the facing direction at the camera's own z, so the view
        // leads the player.
        TargetPos = transform.position + transform.up * 1.5f;
        TargetPos.z = PlayerCamera.transform.position.z;
        PlayerCamera.transform.position = Vector3.Lerp(PlayerCamera.transform.position, TargetPos, Time.deltaTime * 5);
    }
}
