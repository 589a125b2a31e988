using UnityEngine;

/// <summary>
/// 第二次指导面板
/// </summary>
public class GuidePanelB : MonoBehaviour
{
}
