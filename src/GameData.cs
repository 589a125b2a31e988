using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 游戏数据: read once from Resources/GameData.json; the player's progress is kept in PlayerPrefs.
/// </summary>
public class GameData
{
    private static GameData _instance;
    public static GameData Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = JsonUtility.FromJson<GameData>(Resources.Load<TextAsset>("GameData").text);
            }
            return _instance;
        }
    }
    public WaterParkMessage waterParkMessage;
    public int MaxLevel;                  //最高汽车ID
    public List<LevelData> levels;        //等级表
    public List<CarItem> cars;            //汽车表
    public int[] slots;                   //开局的储藏槽, 0 为空槽
    public List<MissionData> missions;    //任务表

    private int userLevel
    {
        get { return PlayerPrefs.GetInt("UserLevel", 1); }
        set { PlayerPrefs.SetInt("UserLevel", value); }
    }
    public int currentUserHadExp
    {
        get { return PlayerPrefs.GetInt("UserExp", 0); }
        set { PlayerPrefs.SetInt("UserExp", value); }
    }
    public int diamondsNum
    {
        get { return PlayerPrefs.GetInt("DiamondsNum", 0); }
    }
    /// <summary>
    /// 达到过的最高汽车等级, 新游戏为 1
    /// </summary>
    public int maxCarLevel
    {
        get { return PlayerPrefs.GetInt("MaxCarLevel", 1); }
        set { PlayerPrefs.SetInt("MaxCarLevel", value); }
    }

    public LevelData GetUserData()
    {
        return levels.Find(l => l.user_level == userLevel);
    }
    /// <summary>
    /// At levelup_exp the player goes up a level and keeps the rest, while a next level exists.
    /// </summary>
    public void GetExp(int exp)
    {
        currentUserHadExp += exp;
        while (currentUserHadExp >= GetUserData().levelup_exp && levels.Exists(l => l.user_level == userLevel + 1))
        {
            currentUserHadExp -= GetUserData().levelup_exp;
            userLevel++;
        }
    }
    /// <summary>
    /// 摆放开局的储藏槽
    /// </summary>
    public void InitSlotPanel()
    {
        foreach (int id in slots)
        {
            SlotPanel.Instance.SpawnNewSlot(id);
        }
    }
}
