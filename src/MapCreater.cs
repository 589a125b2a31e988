using UnityEngine;

/// <summary>
/// 地图创建
/// </summary>
public class MapCreater : MonoBehaviour
{
    public CarCam carCam;   //跟随汽车的相机
}
