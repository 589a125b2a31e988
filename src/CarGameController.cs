/*
 * Acts as the scene controller that links a static event dispatcher to the UI panels, swaps the
 * displayed car models and stores timed speed boosts in PlayerPrefs. Awake subscribes four
 * handlers to the shared EventDispatcher and OnDestroy removes the same four, so events raised
 * elsewhere, such as SlotPanel's output-speed event, reach MainPanel, TaskPanel, LevelUpPanel and
 * ResultPanel through this object. Each boost is kept only as expiry ticks under its own
 * PlayerPrefs key. The Add methods push that expiry forward and the up2RateSpeed/up5RateSpeed
 * properties compare it with the current clock. Panel access goes through the lazily cached UIMng
 * property.
 */
using System;
using UnityEngine;

/// <summary>
/// 游戏控制类
/// </summary>
public  class CarGameController : MonoBehaviour
{
    /// <summary>
    /// Static, so it outlives this component; that is why OnDestroy removes every handler Awake
    /// added, otherwise the dispatcher would keep calling into a destroyed controller.
    /// </summary>
    public static readonly GameEventDispatcher EventDispatcher = new GameEventDispatcher();
    private static CarGameController _instance;
    private UIManager uiManager;
    public MapCreater mapCreater;  //地图创建
    public ColorHelper colorHelper;

    public PreviewCam previewCarParent;  //预览车辆
    public Transform newCarParent;      //解锁车辆展示
	public Transform gameCarParent;      //游戏中的车辆
	public GameModel gameModel;
    [HideInInspector]
    public int isGuide;//  0 未指导完毕 1 第二次指导  2 指导完毕
    public GuidePanel guidePanel; //指导面板
    public GuidePanelB guidePanelB;
    ///<summary>
    ///当前汽车ID
    /// </summary>
    public int currentCarId;
    /// <summary>
    /// 免费的汽车数目
    /// </summary>
    public int freeCarCount;
    /// <summary>
    /// 总进度
    /// </summary>
    public float GameTimer;
    /// <summary>
    /// 主面板进度
    /// </summary>
    public float MainTimer;
    /// <summary>
    /// 总时间
    /// </summary>
    public float TotalTimer;
    [Header("失败皮肤适用 ")]
    public int TryTurn;  
    /// <summary>
    /// Built from Time.deltaTime, which follows timeScale, while TotalTimer uses real time since
    /// startup; the 30 s report thresholds therefore count scaled game time.
    /// </summary>
    private float calTimer;                 //计时器
    public static CarGameController Instance
    {
        get
        {
            // Found on the object named "Scripts" at first use, and again after a new scene;
            // nothing else assigns it.
            if (_instance == null)
            {
                _instance = GameObject.Find("Scripts").GetComponent<CarGameController>();
            }
            return _instance;
        }
    }
    /// <summary>
    /// The value checked in AdObjActive and GetAdBtnState hides ads regardless of what TJCfgHelp
    /// reports.
    /// </summary>
    public PackageType packageType = PackageType.正常包;
    /// <summary>
    /// Caches UIManager.Instance on first read and fetches it again if the cached object has been
    /// destroyed, since Unity's null check is true for destroyed objects.
    /// </summary>
    public UIManager UIMng
    {
        get
        {
            if (uiManager == null)
            {
                uiManager = UIManager.Instance;
            }
            return uiManager;
        }
    }
    private void Awake()
    {
        // MainPanel is entered at once; TaskPanel is only fetched here, and Start later casts that
        // same panel to call InitMission.
        UIMng.GetPanel(PanelType.MainPanel).OnEnter();
        UIMng.GetPanel(PanelType.TaskPanel);
        EventDispatcher.AddEventListener<GameEvent<double>>("event_updatecoin", UpdateCoin);
        EventDispatcher.AddEventListener<GameEvent<decimal>>("event_outputspeed", UpdateOutputSpeed);
        EventDispatcher.AddEventListener<GameEvent<int>>("event_getexp", GetExp);
        EventDispatcher.AddEventListener<GameEvent<int>>("event_updatemission", UpdataMission);
        isGuide = PlayerPrefs.GetInt("IsGuide", 0);
    }
    private void Start()
    {
        // The guide animation needs both the saved progress below 2 and the config field Guide
        // equal to "1".
        if(isGuide<2&& GameData.Instance.waterParkMessage.Guide == "1")
        {
            guidePanel.FirstGuideAnim();
        }
        ((TaskPanel)UIMng.GetPanel(PanelType.TaskPanel)).InitMission();
    }
    private void Update() {
        UpGamePercentTime();
    }
    /// <summary>
    /// Index of the next play-time report; report n fires once calTimer passes 30*n seconds.
    /// Example: at calTimer 30.02 with n = 1, the event sends "30", n becomes 2 and the next report
    /// waits for 60 s.
    /// </summary>
    private int thirtySecondTimes=1;
    //播放总时长统计
    private void UpGamePercentTime() {
        TotalTimer = Time.realtimeSinceStartup;
     
        calTimer += Time.deltaTime;
        // Reports play time every 30 s, capped at 60 reports.
        if (calTimer > 30*thirtySecondTimes&&thirtySecondTimes<=60)
        {
            // The ratio is formatted with one decimal, e.g. GameTimer 45 and TotalTimer 90 give
            // "0.5". Only one report is sent per frame, so a long stall catches up one report per
            // frame.
            MrAdManager.Event("playtime1", (30 * thirtySecondTimes).ToString(), (GameTimer / TotalTimer).ToString("f1"));
            thirtySecondTimes++;
        }
    }

    /// <summary>
    /// MainPanel and LevelUpPanel always receive the new coin amount; ResultPanel receives it only
    /// when UIMng.IsGetPanel reports true for it.
    /// </summary>
    private void UpdateCoin(GameEvent<double> evt)
    {
        UIMng.GetPanel(PanelType.MainPanel).UpdateCoin(evt.data);
        UIMng.GetPanel(PanelType.LevelUpPanel).UpdateCoin(evt.data);
        if (UIMng.IsGetPanel(PanelType.ResultPanel))
        {
            UIMng.GetPanel(PanelType.ResultPanel).UpdateCoin(evt.data);
        }
    }
    private void UpdateOutputSpeed(GameEvent<decimal> evt)
    {
        
        ((MainPanel)UIMng.GetPanel(PanelType.MainPanel)).UpdateOutputSpeed(evt.data);
    }

    private void UpdataMission(GameEvent<int> evt)
    {
        ((TaskPanel)UIMng.GetPanel(PanelType.TaskPanel)).UpdateMissionState(evt.data);
    }
    /// <summary>
    /// GameData applies the experience first, so the level data read afterwards already reflects
    /// any level-up when MainPanel is refreshed.
    /// </summary>
    private void GetExp(GameEvent<int> evt)
    {
        GameData.Instance.GetExp(evt.data);
        LevelData curUserLevelData = GameData.Instance.GetUserData();
        Debug.Log("钻石："+ GameData.Instance.diamondsNum);
        ((MainPanel)UIMng.GetPanel(PanelType.MainPanel)).UpdateUserInfo(curUserLevelData.user_level, GameData.Instance.currentUserHadExp, curUserLevelData.levelup_exp);
    }

    public void DiaplayLevelUpPanel()
    {
        UIManager.Instance.GetPanel(PanelType.LevelUpPanel).OnEnter();
    }
    /// <summary>
    /// These game-over and success methods only route the outcome to the result panel that matches
    /// the mode: single, challenge or multiplayer.
    /// </summary>
    public void GameOver()
    {
        ((ResultPanel)UIMng.GetPanel(PanelType.ResultPanel)).ChallengeFail();
    }

    public void ChallengeGameOver() 
    {
        ((ClgResultPanel)UIMng.GetPanel(PanelType.ClgResultPanel)).ChallengeEnd();
    }
    public void MultiplayerGameOver() {
        ((MultiResultPanel)UIMng.GetPanel(PanelType.MultiResultPanel)).ChallengeFail();
    }
    public void MultiplayerSuccess(int rankresult=2) {
        ((MultiResultPanel)UIMng.GetPanel(PanelType.MultiResultPanel)).ChallengeSuccess(rankresult);
    }
    public void GameSuccess()
    {
        ((ResultPanel)UIMng.GetPanel(PanelType.ResultPanel)).ChallengeSuccess();
    }
    /// <summary>
    /// Builds a Resources path from car_path. For a car_path of "A", the display model is
    /// "Cars/A/A1" and the in-game model is "Cars/A/A". The prefab asset is returned, and callers
    /// instantiate it.
    /// </summary>
    public GameObject LoadCarItem(CarItem carItem ,bool IsShow) {
        if (IsShow)
        {
            return Resources.Load<GameObject>("Cars/"+carItem.car_path+"/"+carItem.car_path+"1");

        }
        else
        {
            return Resources.Load<GameObject>("Cars/" + carItem.car_path + "/" + carItem.car_path);
        }


    }
    /// <summary>
    /// 切换预览车辆
    /// </summary>
    /// <param name="caritem"></param>
    public void UpdataCarPreView(CarItem caritem,bool Try)
    {
        // The unlock showcase is replaced only when GameController is not in skin-change mode or
        // Try is set; the preview and game cars below are always replaced.
        if (!GameController.Instance.IsChangeSkin||Try)
        {
            if (newCarParent.childCount > 0)
            {
                // Destroy is deferred to the end of the frame, so the old child still sits at
                // index 0 while the new one is added after it.
                Destroy(newCarParent.GetChild(0).gameObject);
            }
            GameObject temp = GameObject.Instantiate(LoadCarItem(caritem, true));
            temp.transform.SetParent(newCarParent.transform, false);
            temp.transform.localPosition = Vector3.zero;
        }
        currentCarId = caritem.ID;
        // Preview and game car are capped at the highest unlocked level. Example: MaxLevel 20 and
        // ID 23 show car 23 in the showcase, but the preview, the game car and currentCarId use
        // car 20.
        if (caritem.ID>GameData.Instance.MaxLevel)
        {
            caritem = SlotManager.Instance.GetCarItemById(GameData.Instance.MaxLevel);
            currentCarId = caritem.ID;
        }
		if (previewCarParent.transform.childCount > 0)
		{
			Destroy(previewCarParent.transform.GetChild(0).gameObject);
			// The preview camera's effects are cleared together with the old preview model, so
			// they do not linger on the new car.
			previewCarParent.ClearEffect();
        }
        GameObject tempCar = GameObject.Instantiate(LoadCarItem(caritem, true));
        tempCar.transform.SetParent(previewCarParent.transform, false);
        tempCar.transform.localPosition = Vector3.zero;
        if (gameCarParent.childCount>0)
        {
            Destroy(gameCarParent.GetChild(0).gameObject);
        }
        GameObject gameCar = GameObject.Instantiate(LoadCarItem(caritem, false));
        // The CarController on the game parent and GameController.currentCar both get the possibly
        // capped item, so gameplay matches the car shown.
        gameCarParent.GetComponent<CarController>().carItem= caritem;
        gameCar.transform.SetParent(gameCarParent, false);
        gameCar.transform.localPosition = Vector3.zero;
        GameController.Instance.currentCar = caritem;
	}

    public void UpdateGameCar() {
    }
    private void OnDestroy()
    {
        EventDispatcher.RemoveEventListener<GameEvent<double>>("event_updatecoin", UpdateCoin);
        EventDispatcher.RemoveEventListener<GameEvent<decimal>>("event_outputspeed", UpdateOutputSpeed);
        EventDispatcher.RemoveEventListener<GameEvent<int>>("event_getexp", GetExp);
        EventDispatcher.RemoveEventListener<GameEvent<int>>("event_updatemission", UpdataMission);
    }
    /// <summary>
    /// True while the stored expiry ticks are later than now. An empty key gives false; an
    /// unparsable value falls back to 0 ticks, which is always in the past.
    /// </summary>
    public bool up2RateSpeed {
        get
        {
            string up2RateSpeedTargetStr = PlayerPrefs.GetString("up2RateSpeedTarget");
            if (string.IsNullOrEmpty(up2RateSpeedTargetStr)) { return false; }
            long up2RateSpeedTargetLong = UtilTools.LongParse(up2RateSpeedTargetStr, 0);
            DateTime up2RateSpeedTarget = new DateTime(up2RateSpeedTargetLong);
            TimeSpan ts = up2RateSpeedTarget - DateTime.Now;
            return ts.TotalSeconds > 0;
        }
    }
    /// <summary>
    /// Each call grants 150 s. With no stored expiry, or an expired one, the new expiry is now plus
    /// 150 s; a running boost is extended from its old expiry, so 40 s left becomes 190 s.
    /// BuyCarManager is synced afterwards so the rate it uses follows the new state.
    /// </summary>
    public void AddupSpeedTime()
    {
        string up2RateSpeedTargetStr = PlayerPrefs.GetString("up2RateSpeedTarget");
        if (string.IsNullOrEmpty(up2RateSpeedTargetStr))
        {
            PlayerPrefs.SetString("up2RateSpeedTarget", DateTime.Now.AddSeconds(2 * 60 + 30).Ticks.ToString());
            BuyCarManager.Instance.SyncSpeed();
            return;
        }
        long up2RateSpeedTargetLong = UtilTools.LongParse(up2RateSpeedTargetStr, 0);
        DateTime up2RateSpeedTarget = new DateTime(up2RateSpeedTargetLong);
        TimeSpan ts = up2RateSpeedTarget - DateTime.Now;
        if (ts.TotalSeconds < 0)
        {
            up2RateSpeedTarget = DateTime.Now.AddSeconds(2 * 60 + 30);
        }
        else
        {
            up2RateSpeedTarget = up2RateSpeedTarget.AddSeconds(2 * 60 + 30);
        }
        PlayerPrefs.SetString("up2RateSpeedTarget", up2RateSpeedTarget.Ticks.ToString());
        BuyCarManager.Instance.SyncSpeed();
    }

    public bool up5RateSpeed {
        get
        {
            string up5RateSpeedTargetStr = PlayerPrefs.GetString("up5RateSpeedTarget");
            if (string.IsNullOrEmpty(up5RateSpeedTargetStr)) { return false; }
            long up5RateSpeedTargetLong = UtilTools.LongParse(up5RateSpeedTargetStr, 0);
            DateTime up5RateSpeedTarget = new DateTime(up5RateSpeedTargetLong);
            TimeSpan ts = up5RateSpeedTarget - DateTime.Now;
            return ts.TotalSeconds > 0;
        }
    }


    public GuidePanelB GuidePanelB
    {
        get
        {
            return guidePanelB;
        }

        set
        {
            guidePanelB = value;
        }
    }

    /// <summary>
    /// Same scheme as AddupSpeedTime, but each call grants 60 s under the up5RateSpeedTarget key.
    /// </summary>
    public void Addup5SpeedTime()
    {
        string up5RateSpeedTargetStr = PlayerPrefs.GetString("up5RateSpeedTarget");
        if (string.IsNullOrEmpty(up5RateSpeedTargetStr))
        {
            PlayerPrefs.SetString("up5RateSpeedTarget", DateTime.Now.AddSeconds(1 * 60).Ticks.ToString());
            BuyCarManager.Instance.SyncSpeed();
            return;
        }
        long up5RateSpeedTargetLong = UtilTools.LongParse(up5RateSpeedTargetStr, 0);
        DateTime up5RateSpeedTarget = new DateTime(up5RateSpeedTargetLong);
        TimeSpan ts = up5RateSpeedTarget - DateTime.Now;
        if (ts.TotalSeconds < 0)
        {
            up5RateSpeedTarget = DateTime.Now.AddSeconds(1 * 60);
        }
        else
        {
            up5RateSpeedTarget = up5RateSpeedTarget.AddSeconds(1 * 60);
        }
        PlayerPrefs.SetString("up5RateSpeedTarget", up5RateSpeedTarget.Ticks.ToString());
        BuyCarManager.Instance.SyncSpeed();
    }

    /// <summary>
    /// Adds to the pending free-car count; SlotPanel then polls and places that many boxes of
    /// boxType into empty slots, lowering the count as it goes.
    /// </summary>
    public void AddFreeCar(int count,int boxType=1)
    {
        freeCarCount += count;
        SlotPanel.Instance.StartCheckADCar(boxType);
    }

    public void FinishCamAnim(Vector3 endPos) {
        mapCreater.carCam.FinishCamAnim(endPos);
    }

    public void DiaplayContinuePanel()
    {
        ((GamePanel)UIMng.GetPanel(PanelType.GamePanel)).DisplayContinuePanel();
    }
    /// <summary>
    /// Hidden for the store package type; otherwise shown only when TJCfgHelp allows ads.
    /// GetAdBtnState returns the same decision as a bool.
    /// </summary>
    public void AdObjActive(GameObject adObj) {
        if (packageType == PackageType.安卓上架版)
        {
            adObj.SetActive(false);
        } 
        else {
            adObj.SetActive(TJCfgHelp.TJCfgCanShowAD());
        }
    }
    public bool GetAdBtnState() {
        if (packageType == PackageType.安卓上架版)
        {
            return false;
        }
        else
        {
            return TJCfgHelp.TJCfgCanShowAD();
        }
    }
}
