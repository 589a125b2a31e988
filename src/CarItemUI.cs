using UnityEngine;

/// <summary>
/// 储藏槽中的汽车
/// </summary>
public class CarItemUI : MonoBehaviour
{
    public CarItem item;
}
