using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 任务面板: each mission of the data file with its progress saved in PlayerPrefs.
/// </summary>
public class TaskPanel : BasePanel
{
    public Text missionText;   //任务列表

    public void InitMission()
    {
        string text = "";
        foreach (MissionData mission in GameData.Instance.missions)
        {
            int progress = PlayerPrefs.GetInt("Mission" + mission.ID, 0);
            text += mission.ID + " " + mission.text + " " + (progress >= mission.target ? "已完成" : progress + "/" + mission.target) + "\n";
        }
        missionText.text = text.TrimEnd();
    }

    public void UpdateMissionState(int id)
    {
        PlayerPrefs.SetInt("Mission" + id, PlayerPrefs.GetInt("Mission" + id, 0) + 1);
        InitMission();
    }
}
