/// <summary>
/// 购买汽车
/// </summary>
public class BuyCarManager
{
    public static readonly BuyCarManager Instance = new BuyCarManager();

    /// <summary>
    /// Sends the board's earnings per second again, so the main panel shows the current boost.
    /// </summary>
    public void SyncSpeed()
    {
        CarGameController.EventDispatcher.DispatchEvent("event_outputspeed", SlotPanel.Instance.UpdateOutputSpeed());
    }
}
