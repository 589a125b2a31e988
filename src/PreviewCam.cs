/*
 * Keeps the preview's particle effect; ClearEffect stops it and hides its object.
 */
using UnityEngine;

/// <summary>
/// 预览车辆
/// </summary>
public class PreviewCam : MonoBehaviour
{
    public ParticleSystem effect;   //预览特效

    public void ClearEffect()
    {
        effect.Stop();
        effect.gameObject.SetActive(false);
    }
}
