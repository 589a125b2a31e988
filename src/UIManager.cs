using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 面板管理: each panel stands under the scene's "Canvas", named after its PanelType.
/// </summary>
public class UIManager
{
    public static readonly UIManager Instance = new UIManager();
    private readonly Dictionary<PanelType, BasePanel> panels = new Dictionary<PanelType, BasePanel>();

    /// <summary>
    /// Found when first asked for, or again once destroyed, and kept.
    /// </summary>
    public BasePanel GetPanel(PanelType type)
    {
        if (!IsGetPanel(type))
        {
            panels[type] = GameObject.Find("Canvas").transform.Find(type.ToString()).GetComponent<BasePanel>();
        }
        return panels[type];
    }

    public bool IsGetPanel(PanelType type)
    {
        return panels.TryGetValue(type, out BasePanel panel) && panel != null;
    }
}
