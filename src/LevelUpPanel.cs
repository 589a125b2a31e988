/// <summary>
/// 升级面板
/// </summary>
public class LevelUpPanel : BasePanel
{
}
