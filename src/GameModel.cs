using UnityEngine;

/// <summary>
/// 游戏模式
/// </summary>
public class GameModel : MonoBehaviour
{
}
