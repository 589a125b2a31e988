using System;

/// <summary>
/// 汽车数据
/// </summary>
[Serializable]
public class CarItem
{
    /// <summary>
    /// Field names must match the keys in GameData.json.
    /// </summary>
    public int ID;
    public string car_path;              //汽车模型路径
    public string SpritePath;            //汽车图片路径
    public decimal OutputGold_second;    //每秒产出金币
}
