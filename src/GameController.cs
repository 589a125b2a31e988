/// <summary>
/// 游戏状态: skin change and the car in play
/// </summary>
public class GameController
{
    public static readonly GameController Instance = new GameController();
    public bool IsChangeSkin;   //正在换皮肤
    public CarItem currentCar;  //当前汽车
}
