/*
 * Sets the camera's orthographic size to baseSize times scale, so scale 2 gives 20.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    [SerializeField] float baseSize = 10f;

    public void SetOrthoSizeCamera(float scale)
    {
        GetComponent<Camera>().orthographicSize = baseSize * scale;
    }
}
