using UnityEngine;

/// <summary>
/// 游戏中的车辆
/// </summary>
public class CarController : MonoBehaviour
{
    public CarItem carItem;
}
