/*
 * Places the camera at the given end position at once.
 */
using UnityEngine;

/// <summary>
/// 汽车相机
/// </summary>
public class CarCam : MonoBehaviour
{
    public void FinishCamAnim(Vector3 endPos)
    {
        transform.position = endPos;
    }
}
