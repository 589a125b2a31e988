/*
 * Activates the result panel and writes the outcome text; subclasses give other texts through
 * ShowResult.
 */
using UnityEngine.UI;

/// <summary>
/// 结算面板
/// </summary>
public class ResultPanel : BasePanel
{
    public Text resultText;   //挑战结果

    public void ChallengeFail()
    {
        ShowResult("挑战失败");
    }

    public void ChallengeSuccess()
    {
        ShowResult("挑战成功");
    }

    protected void ShowResult(string result)
    {
        OnEnter();
        resultText.text = result;
    }
}
