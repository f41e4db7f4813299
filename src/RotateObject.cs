/*
 * Rotates rotateObj by mySpeed degrees each frame, unscaled by frame time.
 */
using UnityEngine;

public class RotateObject : MonoBehaviour
{
    public GameObject rotateObj;
    public Vector3 mySpeed;

    void Update()
    {
        rotateObj.transform.Rotate(mySpeed);
    }
}
