/// <summary>
/// 面板类型
/// </summary>
public enum PanelType
{
    /// <summary>
    /// Names match panel objects under Canvas, which UIManager finds by name.
    /// </summary>
    MainPanel,
    TaskPanel,
    LevelUpPanel,
    ResultPanel,
    ClgResultPanel,
    MultiResultPanel,
    GamePanel
}
