/*
 * Base for panels: OnEnter shows the panel, and UpdateCoin writes a coin amount into its coin
 * text.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 面板基类
/// </summary>
public class BasePanel : MonoBehaviour
{
    public Text coinText;   //金币

    public void OnEnter()
    {
        gameObject.SetActive(true);
    }

    public void UpdateCoin(double coin)
    {
        coinText.text = coin.ToString();
    }
}
