/*
 * Writes tip text; ins holds the last instance to wake and is null before that.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 提示
/// </summary>
public class TipManager : MonoBehaviour
{
    public static TipManager ins;
    public Text tipText;

    private void Awake()
    {
        ins = this;
    }

    public void ShowText(string text)
    {
        tipText.text = text;
    }
}
