/*
 * Shows the guide panel and plays the Animation on its object.
 */
using UnityEngine;

/// <summary>
/// 指导面板
/// </summary>
public class GuidePanel : MonoBehaviour
{
    public void FirstGuideAnim()
    {
        gameObject.SetActive(true);
        GetComponent<Animation>().Play();
    }
}
