using System;

/// <summary>
/// 等级数据
/// </summary>
[Serializable]
public class LevelData
{
    public int user_level;
    public int levelup_exp;   //升级所需经验
}
