using UnityEngine;

/// <summary>
/// 颜色辅助
/// </summary>
public class ColorHelper : MonoBehaviour
{
}
