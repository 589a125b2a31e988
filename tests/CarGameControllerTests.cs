/*
 * Drives CarGameController through a freshly built scene in each test and checks what its panels,
 * saved PlayerPrefs and ad-event log show. Most tests start from Play.NewScene, which clears the
 * boost targets, sets MaxCarLevel to 1 and turns ads on, so any PlayerPrefs a test needs is set
 * before that call. Game events go through the controller's static EventDispatcher. Time passes
 * only through Host.Frame, so every timer moves by exactly the seconds each frame is given. Public
 * controller methods are also called directly and judged by the panel state they leave behind.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class CarGameControllerTests
{
    /// <summary>
    /// Each test passes the payload type its event is sent with here: double for coins, decimal for
    /// output speed, and int for exp and mission progress.
    /// </summary>
    static void Dispatch<T>(string eventName, T data) => CarGameController.EventDispatcher.DispatchEvent(eventName, data);

    [Fact]
    public void StartShowsMainPanelMissionsAndTheGuideUntilDone()
    {
        // The value is read when the scene is built, so it is set before each NewScene: 1 shows
        // the guide and 2 hides it.
        PlayerPrefs.SetInt("IsGuide", 1);
        CarGameController game = Play.NewScene();
        Assert.True(Play.Panel<MainPanel>().gameObject.activeSelf);
        Assert.Contains("合成一辆汽车", Play.Panel<TaskPanel>().missionText.text);
        Assert.True(game.guidePanel.gameObject.activeSelf);
        Assert.True(game.guidePanel.GetComponent<Animation>().isPlaying);
        PlayerPrefs.SetInt("IsGuide", 2);
        Assert.False(Play.NewScene().guidePanel.gameObject.activeSelf);
    }

    [Fact]
    public void PlayTimeIsReportedEvery30SecondsAtMost60Times()
    {
        Play.NewScene();
        // Clears the ad events logged while the scene was built, so only playtime reports from the
        // frames below are counted.
        MrAdManager.events.Clear();
        string[] Reports() => MrAdManager.events.Where(e => e.eventName == "playtime1").Select(e => e.key).ToArray();
        // Seven 10-second frames make 70 seconds, which passes the 30 and 60 marks but not 90.
        for (int i = 0; i < 7; i++) Host.Frame(10);
        Assert.Equal(new[] { "30", "60" }, Reports());
        // Another 2000 seconds bring the total to 2070, past 1800, yet the reports stop at 60 and
        // the last key is 60 × 30 = 1800.
        for (int i = 0; i < 200; i++) Host.Frame(10);
        Assert.Equal(60, Reports().Length);
        Assert.Equal("1800", Reports().Last());
    }

    [Fact]
    public void CoinsShowOnMainAndLevelUpPanelsAndOnTheResultPanelOnceGot()
    {
        Play.NewScene();
        Dispatch("event_updatecoin", 120d);
        Assert.Equal("120", Play.Panel<MainPanel>().coinText.text);
        Assert.Equal("120", Play.Panel<LevelUpPanel>().coinText.text);
        // The result panel has not been fetched yet, so nothing has written its coin text.
        Assert.Null(Play.Panel<ResultPanel>().coinText.text);
        // Fetching the panel is enough for later coin updates to reach it.
        UIManager.Instance.GetPanel(PanelType.ResultPanel);
        Dispatch("event_updatecoin", 80d);
        Assert.Equal("80", Play.Panel<ResultPanel>().coinText.text);
    }

    [Fact]
    public void OutputSpeedShowsOnTheMainPanel()
    {
        Play.NewScene();
        Dispatch("event_outputspeed", 12.5m);
        Assert.Equal("12.5/秒", Play.Panel<MainPanel>().speedText.text);
    }

    [Fact]
    public void ExpRaisesTheLevelKeepingTheRestUpToTheLastLevel()
    {
        PlayerPrefs.SetInt("UserLevel", 1);
        PlayerPrefs.SetInt("UserExp", 0);
        Play.NewScene();
        MainPanel main = Play.Panel<MainPanel>();
        // Starting from level 1 with no exp, 130 exp gives Lv.2 with 30 left over, so level 1
        // needs 100.
        Dispatch("event_getexp", 130);
        Assert.Equal(("Lv.2", "30/200"), (main.levelText.text, main.expText.text));
        // 1030 exp, minus 200 for level 2, leaves 830 at Lv.3. It is shown over 400 but not spent,
        // because Lv.3 is the last level here.
        Dispatch("event_getexp", 1000);
        Assert.Equal(("Lv.3", "830/400"), (main.levelText.text, main.expText.text));
    }

    [Fact]
    public void MissionProgressCountsUpUntilDone()
    {
        // Stored progress is 1 of 3, so one update shows 2/3 and the next completes the mission.
        PlayerPrefs.SetInt("Mission1", 1);
        Play.NewScene();
        Dispatch("event_updatemission", 1);
        Assert.Contains("1 合成一辆汽车 2/3", Play.Panel<TaskPanel>().missionText.text);
        Dispatch("event_updatemission", 1);
        Assert.Contains("1 合成一辆汽车 已完成", Play.Panel<TaskPanel>().missionText.text);
    }

    [Fact]
    public void PanelsOpenWithTheirOutcome()
    {
        CarGameController game = Play.NewScene();
        game.DiaplayLevelUpPanel();
        Assert.True(Play.Panel<LevelUpPanel>().gameObject.activeSelf);
        game.DiaplayContinuePanel();
        Assert.True(Play.Panel<GamePanel>().continuePanel.activeSelf);
        game.GameOver();
        Assert.True(Play.Panel<ResultPanel>().gameObject.activeSelf);
        Assert.Equal("挑战失败", Play.Panel<ResultPanel>().resultText.text);
        game.GameSuccess();
        Assert.Equal("挑战成功", Play.Panel<ResultPanel>().resultText.text);
        game.ChallengeGameOver();
        Assert.True(Play.Panel<ClgResultPanel>().gameObject.activeSelf);
        game.MultiplayerGameOver();
        Assert.Equal("挑战失败", Play.Panel<MultiResultPanel>().resultText.text);
        // The rank passed in appears in the result text.
        game.MultiplayerSuccess(3);
        Assert.Equal("第3名", Play.Panel<MultiResultPanel>().resultText.text);
    }

    [Fact]
    public void CarPreviewShowsTheCarClampedToMaxLevel()
    {
        CarGameController game = Play.NewScene();
        // Reports the child count and the first child's name. A count of 1 shows that each preview
        // call replaced the previous car instead of adding one.
        string Shown(Transform parent) => parent.childCount + " " + parent.GetChild(0).gameObject.name;
        game.UpdataCarPreView(Play.Car(2), false);
        // Car 6 shows as itself under newCarParent, but the preview, the game car and both
        // current-car ids are clamped to 5.
        game.UpdataCarPreView(Play.Car(6), false);
        Assert.Equal("1 Cars/car6/car61(Clone)", Shown(game.newCarParent));
        Assert.Equal("1 Cars/car5/car51(Clone)", Shown(game.previewCarParent.transform));
        Assert.Equal("1 Cars/car5/car5(Clone)", Shown(game.gameCarParent));
        Assert.False(game.previewCarParent.effect.gameObject.activeSelf);
        Assert.Equal(5, game.currentCarId);
        Assert.Equal(5, game.gameCarParent.GetComponent<CarController>().carItem.ID);
        Assert.Equal(5, GameController.Instance.currentCar.ID);
        // With IsChangeSkin on, a lower car passed with false leaves the new-car display on car 6,
        // while passing true replaces it with car 3.
        GameController.Instance.IsChangeSkin = true;
        game.UpdataCarPreView(Play.Car(3), false);
        Assert.Equal("1 Cars/car6/car61(Clone)", Shown(game.newCarParent));
        game.UpdataCarPreView(Play.Car(3), true);
        Assert.Equal("1 Cars/car3/car31(Clone)", Shown(game.newCarParent));
    }

    [Fact]
    public void BoostsStartFromNowOrExtendAndMultiplyTheSpeedShown()
    {
        CarGameController game = Play.NewScene();
        // Boost end times are stored in PlayerPrefs as DateTime ticks. This returns the seconds
        // left, and the ranges allow a second to slip while the test runs.
        double Left(string key) => (new DateTime(long.Parse(PlayerPrefs.GetString(key))) - DateTime.Now).TotalSeconds;
        // The first 2x boost runs for 150 seconds from now and shows 4/秒. A second call adds 150
        // seconds to the time left, for 300.
        game.AddupSpeedTime();
        Assert.True(game.up2RateSpeed);
        Assert.Equal("4/秒", Play.Panel<MainPanel>().speedText.text);
        Assert.InRange(Left("up2RateSpeedTarget"), 149, 150);
        game.AddupSpeedTime();
        Assert.InRange(Left("up2RateSpeedTarget"), 299, 300);
        // Both boosts multiply the same shown speed: 20/秒 is 4/秒 times 5.
        game.Addup5SpeedTime();
        Assert.True(game.up5RateSpeed);
        Assert.Equal("20/秒", Play.Panel<MainPanel>().speedText.text);
        // Moving the stored target 10 seconds into the past turns up5RateSpeed false, so the flag
        // is read from that target. The next call then starts 60 seconds from now instead of
        // extending.
        PlayerPrefs.SetString("up5RateSpeedTarget", DateTime.Now.AddSeconds(-10).Ticks.ToString());
        Assert.False(game.up5RateSpeed);
        game.Addup5SpeedTime();
        Assert.InRange(Left("up5RateSpeedTarget"), 59, 60);
    }

    [Fact]
    public void FreeCarsGoIntoEmptySlotsAsSlotsComeFree()
    {
        CarGameController game = Play.NewScene();
        // The start board has four empty slots, so four Box2 boxes go in and freeCarCount keeps
        // the one car left over. The fifth slot added later takes it.
        game.AddFreeCar(5, 2);
        // Cars are placed over frames, so a quarter second is run before counting.
        Host.Frame(0.25f);
        Assert.Equal((4, 1), (Play.Boxes("Box2"), game.freeCarCount));
        SlotPanel.Instance.SpawnNewSlot();
        Host.Frame(0.25f);
        Assert.Equal((5, 0), (Play.Boxes("Box2"), game.freeCarCount));
    }

    [Fact]
    public void FinishCamAnimPutsTheCameraThere()
    {
        CarGameController game = Play.NewScene();
        game.FinishCamAnim(new Vector3(1, 2, 3));
        Assert.Equal(new Vector3(1, 2, 3), game.mapCreater.carCam.transform.position);
    }

    [Fact]
    public void AdsFollowThePackageAndTheAdConfig()
    {
        CarGameController game = Play.NewScene();
        GameObject adObj = new GameObject("Ad");
        TJCfgHelp.canShowAD = false;
        game.AdObjActive(adObj);
        Assert.False(adObj.activeSelf || game.GetAdBtnState());
        TJCfgHelp.canShowAD = true;
        game.AdObjActive(adObj);
        Assert.True(adObj.activeSelf && game.GetAdBtnState());
        // canShowAD decides both the ad object and the button state, but the 安卓上架版 package hides
        // both even with canShowAD on.
        game.packageType = PackageType.安卓上架版;
        game.AdObjActive(adObj);
        Assert.False(adObj.activeSelf || game.GetAdBtnState());
    }

    [Fact]
    public void AnUnloadedControllerNoLongerListens()
    {
        Play.NewScene();
        // After unloading, dispatching each event the controller handled must not throw, so the
        // controller has to stop listening when it is unloaded.
        Host.Unload();
        Assert.Null(Record.Exception(() =>
        {
            Dispatch("event_updatecoin", 1d);
            Dispatch("event_outputspeed", 1m);
            Dispatch("event_getexp", 1);
            Dispatch("event_updatemission", 1);
        }));
    }
}
