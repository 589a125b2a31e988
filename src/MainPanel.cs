using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 主面板
/// </summary>
public class MainPanel : BasePanel
{
    public CanvasGroup mainCG;
    public Text speedText;   //每秒产出
    public Text levelText;   //等级
    public Text expText;     //经验

    /// <summary>
    /// Doubled while the up2 boost runs and five times while the up5 boost runs.
    /// </summary>
    public void UpdateOutputSpeed(decimal speed)
    {
        if (CarGameController.Instance.up2RateSpeed)
        {
            speed *= 2;
        }
        if (CarGameController.Instance.up5RateSpeed)
        {
            speed *= 5;
        }
        speedText.text = speed + "/秒";
    }

    public void UpdateUserInfo(int level, int exp, int levelupExp)
    {
        levelText.text = "Lv." + level;
        expText.text = exp + "/" + levelupExp;
    }
}
