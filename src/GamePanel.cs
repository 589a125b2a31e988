/*
 * Shows the game panel together with the continue panel inside it.
 */
using UnityEngine;

/// <summary>
/// 游戏面板
/// </summary>
public class GamePanel : BasePanel
{
    public GameObject continuePanel;   //继续游戏面板

    public void DisplayContinuePanel()
    {
        OnEnter();
        continuePanel.SetActive(true);
    }
}
