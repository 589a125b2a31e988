using System;

/// <summary>
/// 任务数据
/// </summary>
[Serializable]
public class MissionData
{
    public int ID;
    public string text;
    /// <summary>
    /// Progress at or above this shows as done in TaskPanel.
    /// </summary>
    public int target;   //完成所需次数
}
