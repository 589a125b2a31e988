/// <summary>
/// 汽车查询
/// </summary>
public class SlotManager
{
    public static readonly SlotManager Instance = new SlotManager();

    /// <summary>
    /// Searches the car table by ID; null when none matches.
    /// </summary>
    public CarItem GetCarItemById(int id)
    {
        return GameData.Instance.cars.Find(c => c.ID == id);
    }
}
