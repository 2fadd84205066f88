using UnityEngine;

public class RotateCamera : MonoBehaviour
{

    float MouseRotateSpeed = 80.0f;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        float sideways = Input.GetAxis("Mouse X") * MouseRotateSpeed / 60f;
        float up = Input.GetAxis("Mouse Y") * MouseRotateSpeed / 60f;

        // Pitch is negated so moving the mouse up tilts the view up; the rotation is frame-rate
        // independent because the mouse axes are already per-frame movement, scaled by a fixed
        // 1/60 (the frame time the speed was tuned for) rather than by Time.deltaTime.
        transform.Rotate(-up, sideways, 0);

        Vector3 WorldRotation = Camera.main.transform.eulerAngles;

        // Roll is forced to zero every frame so that combined pitch and yaw never leave the view
        // tilted sideways.
        transform.eulerAngles = new Vector3(WorldRotation.x,WorldRotation.y,0);

    }

}
