/// <summary>
/// 挑战结算面板
/// </summary>
public class ClgResultPanel : BasePanel
{
    public void ChallengeEnd()
    {
        OnEnter();
    }
}
