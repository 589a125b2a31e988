/// <summary>
/// 事件数据
/// </summary>
public class GameEvent<T>
{
    public T data;
}
