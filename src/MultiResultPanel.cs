/// <summary>
/// 多人结算面板: a failure, or the rank reached
/// </summary>
public class MultiResultPanel : ResultPanel
{
    public void ChallengeSuccess(int rank)
    {
        ShowResult("第" + rank + "名");
    }
}
