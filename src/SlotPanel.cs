/*
 * Manages the grid of storage slots that hold cars or boxes. It spawns and lays out up to 12
 * slots, fills empty ones from timers, debug keys or requests, and sums the gold output per
 * second. Each car creation dispatches "event_outputspeed" through
 * CarGameController.EventDispatcher with the total from UpdateOutputSpeed, and the controller
 * forwards it to MainPanel. Free cars counted in CarGameController.freeCarCount are drained by a
 * repeating 0.2 s timer as slots become empty. Other code reaches the panel through the static
 * Instance set in Awake and uses its search helpers to find empty, occupied, matching or lowest-ID
 * slots.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SlotPanel : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and null before it runs; when more than one panel awakes, the last one wins.
    /// </summary>
    public static SlotPanel Instance;
    /// <summary>
    /// Every search scans this list in order, and in SpawnNewSlot a slot's index decides its grid
    /// position.
    /// </summary>
    public List<Slot> slotList;       //六个储藏槽缓存
    public GameObject slotPrefab;  //储藏槽预制体
    public GameObject effObj;      //收集特效

    public CanvasGroup trashObj;     //垃圾处理站
    public Sprite[] slotBoxSprites;   //bos Slot 上面的box sprite图
    public ParticleSystem[] trashPs;       //粒子效果
    public Animation spriteAnim;

    private Image spriteLeft;
    private Image spriteRight;
    private RectTransform spriteLeftRecttrans;
    private RectTransform spriteRightRecttrans;
    /// <summary>
    /// Expects spriteAnim to have two Image children at index 0 and 1. Registers a box drop every
    /// 20 s and, only when ads may be shown, a super box whose interval comes from int.Parse of
    /// waterParkMessage.superBox.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        spriteLeft = spriteAnim.transform.GetChild(0).GetComponent<Image>();
        spriteRight = spriteAnim.transform.GetChild(1).GetComponent<Image>();
        spriteLeftRecttrans = spriteLeft.GetComponent<RectTransform>();
        spriteRightRecttrans = spriteRight.GetComponent<RectTransform>();

        // hasInited is static, so its value survives scene reloads; GameData.InitSlotPanel runs
        // here only while it is false.
        if (!hasInited)
        {
            GameData.Instance.InitSlotPanel();
        }
        TimerManager.AddTimerRepeat("RandomCreateBox", 20f,(object[] args) => {
            RandomCreateBox();
        });
        if (TJCfgHelp.TJCfgCanShowAD())
        {
            TimerManager.AddTimerRepeat("SuperSupply", int.Parse(GameData.Instance.waterParkMessage.superBox), (object[] args) => {
                SuperSupplyCreateBox();
            });
        }
    }
    /// <summary>
    /// 超级补给箱子
    /// </summary>
    private void SuperSupplyCreateBox()
    {
        // Neither kind of box drops while the highest car level is still 1.
        if (GameData.Instance.maxCarLevel == 1)
        {
            return;
        }
        List<Slot> emptySlotList = FindEmptySlot();
        if (emptySlotList.Count > 0)
        {
            // A random empty slot gets box type 5, whereas the regular 20 s drop uses type 1.
            emptySlotList[Random.Range(0, emptySlotList.Count)].AddBox(5);
        }
    }

    /// <summary>
    /// 检测产出免费车的数量
    /// </summary>
    public void StartCheckADCar(int boxType = 1)
    {
        // Each tick fills as many empty slots as it can. Example: 5 pending and 2 empty give 2
        // boxes and 3 pending; a later tick with 4 empty fills 3 slots, zeroes the count and
        // destroys the timer. With 0 pending, the first tick that finds an empty slot stops the
        // timer; with no empty slot it keeps polling.
        TimerManager.AddTimerRepeat("CheckADCar", 0.2f, (object[] args) => {
            List<Slot> emptySlotList = FindEmptySlot();
            if (emptySlotList.Count > 0)
            {
                if (emptySlotList.Count >= CarGameController.Instance.freeCarCount)
                {
                    for (int i = 0; i < CarGameController.Instance.freeCarCount; i++)
                    {
                        emptySlotList[i].AddBox(boxType);
                    }
                    CarGameController.Instance.freeCarCount = 0;
                    TimerManager.Destroy("CheckADCar");
                }
                else
                {
                    for (int i = 0; i < emptySlotList.Count; i++)
                    {
                        emptySlotList[i].AddBox(boxType);
                    }
                    CarGameController.Instance.freeCarCount -= emptySlotList.Count;
                }
            }
        });
    }

    /// <summary>
    /// 找到前两个ID相同的汽车
    /// </summary>
    /// <returns></returns>
    public List<Slot> FindSameSlot()
    {
        // Returns either no slots or exactly one matching pair. Only occupied non-box slots whose
        // car ID is below 50 are tried as the first of a pair. Example: IDs [3, 5, 3] give slots 0
        // and 2. Once two slots are collected, the next candidate ends the scan.
        List<Slot> sameCarSlotList = new List<Slot>();
        foreach (var slot in slotList)
        {
            if (!slot.isEmpty() && !slot.IsDisplayBox() && slot.carItemUI.item.ID< 50)
            {
                if (sameCarSlotList.Count < 2)
                {
                    foreach (var item in slotList)
                    {
                        if (!item.isEmpty() && !item.IsDisplayBox() && item != slot && item.GetItemId() == slot.GetItemId())
                        {
                            if (!sameCarSlotList.Contains(slot))
                            {
                                sameCarSlotList.Add(slot);
                            }
                            sameCarSlotList.Add(item);
                            break;
                        }
                    }
                }
                else
                {
                    break;
                }
            }
        }
        return sameCarSlotList;
    }

    /// <summary>
    /// K, C and B keys spawn a slot, create a random car and drop a box.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.K))
        {
            SpawnNewSlot();
        }

        if (Input.GetKeyDown(KeyCode.C))
        {
            RandomCreateCarItem();
        }

        if (Input.GetKeyDown(KeyCode.B))
        {
            RandomCreateBox();
        }
    }
    /// <summary>
    /// 随机创建箱子
    /// </summary>
    private void RandomCreateBox()
    {
        if (GameData.Instance.maxCarLevel == 1)
        {
            return;
        }
        List<Slot> emptySlotList = FindEmptySlot();
        if (emptySlotList.Count > 0)
        {
            emptySlotList[Random.Range(0, emptySlotList.Count)].AddBox(1);
        }
    }
    /// <summary>
    /// With more than one empty slot, a copy of the highest car ID present is placed, falling back
    /// to ID 1 when no car exists. With exactly one empty slot, a random existing car is copied
    /// instead. Example: cars 4 and 7 with three empty slots produce a car 7.
    /// </summary>
    private void RandomCreateCarItem()
    {
        List<Slot> emptySlotList = FindEmptySlot();
        if (emptySlotList.Count > 0)
        {

            int index = Random.Range(0, emptySlotList.Count);
            List<Slot> notEmptySlotList = FindNotEmptySlot();
            if (emptySlotList.Count > 1)
            {
                Debug.Log(notEmptySlotList.Count);
                int maxId = FindMaxIdInNotEmptySlot();
                CarItem tempCarItem = SlotManager.Instance.GetCarItemById(maxId);
                emptySlotList[index].CreateCarItem(tempCarItem);
            }
            else
            {
                // Copies a slot holding a car, not a box. Assumes at least one such slot; with none
                // (only boxes, or a single slot) this indexes an empty list.
                notEmptySlotList.RemoveAll(slot => slot.carItemUI == null);
                int index1 = Random.Range(0, notEmptySlotList.Count);
                CarItem tempCarItem = SlotManager.Instance.GetCarItemById(notEmptySlotList[index1].carItemUI.item.ID);
                emptySlotList[index].CreateCarItem(tempCarItem);
            }
            // Dispatched after creation, so the total already includes the new car.
            CarGameController.EventDispatcher.DispatchEvent("event_outputspeed", UpdateOutputSpeed());

        }
        else
        {
            TipManager.ins.ShowText("没有多余空位");
        }
    }

    /// <summary>
    /// 通过ID创建汽车
    /// </summary>
    /// <param name="id"></param>
    public bool CreateCarItemByID(int id, bool isfree=false)
    {
        List<Slot> emptySlotList = FindEmptySlot();
        if (emptySlotList.Count > 0)
        {
            int index = Random.Range(0, emptySlotList.Count);
            if (emptySlotList.Count > 0)
            {
                CarItem tempCarItem = SlotManager.Instance.GetCarItemById(id);
                emptySlotList[index].CreateCarItem(tempCarItem);
                currentCreateSlot = emptySlotList[index];
            }
            CarGameController.EventDispatcher.DispatchEvent("event_outputspeed", UpdateOutputSpeed());
            return true;
        }
        TipManager.ins.ShowText("没有多余空位");
        Debug.Log("");
        return false;
    }

    /// <summary>
    /// 通过ID创建汽车
    /// </summary>
    /// <param name="id"></param>
    public bool CreateCarItemGuide(int id)
    {
        // Unlike CreateCarItemByID, always uses the first empty slot in list order, so guide steps
        // are repeatable; it does not update currentCreateSlot.
        List<Slot> emptySlotList = FindEmptySlot();
        if (emptySlotList.Count > 0)
        {
            if (emptySlotList.Count > 0)
            {
                CarItem tempCarItem = SlotManager.Instance.GetCarItemById(id);
                emptySlotList[0].CreateCarItem(tempCarItem);
            }
            CarGameController.EventDispatcher.DispatchEvent("event_outputspeed", UpdateOutputSpeed());
            return true;
        }
        TipManager.ins.ShowText("没有多余空位");
        Debug.Log("");
        return false;
    }


    /// <summary>
    /// 找到空的储藏槽
    /// </summary>
    /// <returns></returns>
    public List<Slot> FindEmptySlot()
    {
        // A new list is built on every call, in slotList order, so callers may index into it or
        // change it freely.
        List<Slot> emptyList = new List<Slot>();
        foreach (var slot in slotList)
        {
            if (slot.isEmpty())
            {
                emptyList.Add(slot);
            }
        }
        return emptyList;
    }
    /// <summary>
    /// Starts from 50 and compares with &lt;=, so among equal IDs the last slot wins. Slots without
    /// a car are skipped, but the first occupied slot is the result when no car has an ID of 50 or
    /// less.
    /// </summary>
    public Slot FindMinCarSlot()
    {
        List<Slot> noEmptyList = FindNotEmptySlot();
        int minId = 50;
        Slot minSlot = noEmptyList[0];
        for (int i = 0; i < noEmptyList.Count; i++)
        {
            if (noEmptyList[i].carItemUI != null && noEmptyList[i].carItemUI.item.ID <= minId)
            {
                minId = noEmptyList[i].carItemUI.item.ID;
                minSlot = noEmptyList[i];
            }

        }
        return minSlot;
    }
    /// <summary>
    /// Stops at the first empty slot and builds no list, unlike FindEmptySlot.
    /// </summary>
    public bool IsHaveEmptySlot()
    {
        foreach (var slot in slotList)
        {
            if (slot.isEmpty())
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 寻找与item相同ID的slot集合
    /// </summary>
    /// <param name="item">物品</param>
    /// <returns></returns>
    public List<Slot> FindSameSlot(CarItem item)
    {
        // Treats any child under the slot transform as occupied, not isEmpty, and compares
        // GetItemId with item.ID.
        List<Slot> sameList = new List<Slot>();
        foreach (var slot in slotList)
        {
            if (slot.transform.childCount != 0 && slot.GetItemId() == item.ID)
            {
                sameList.Add(slot);
            }
        }
        return sameList;
    }
    /// <summary>
    /// 找到包括汽车的
    /// </summary>
    /// <returns></returns>
    public List<Slot> FindNotEmptySlot()
    {
        List<Slot> noEmptyList = new List<Slot>();
        foreach (var slot in slotList)
        {
            if (!slot.isEmpty())
            {
                noEmptyList.Add(slot);
            }
        }
        return noEmptyList;
    }

    /// <summary>
    /// Returns 1 when no occupied slot holds a car; cars 4 and 7 give 7.
    /// </summary>
    public int FindMaxIdInNotEmptySlot()
    {
        int maxId = 1;
        List<Slot> noEmptyList = FindNotEmptySlot();
        for (int i = 0; i < noEmptyList.Count; i++)
        {
            Debug.Log(noEmptyList[i].gameObject.name);
            if (noEmptyList[i].carItemUI != null && noEmptyList[i].carItemUI.item.ID >= maxId)
            {
                maxId = noEmptyList[i].carItemUI.item.ID;
            }
        }
        return maxId;
    }
    //寻找所有与slot中同样的而且不包含自己的slot
    List<Slot> sameNotSelfSlots = new List<Slot>();
    /// <summary>
    /// Results go into the shared sameNotSelfSlots list so StopAnimSelectSameSlot stops exactly the
    /// slots animated last; the list is cleared at the start of each search.
    /// </summary>
    public void FindSelectSameSlot(Slot slot, CarItem item)
    {
        sameNotSelfSlots.Clear();

        foreach (var s in slotList)
        {
            // This counts a slot as a match only with more than one child, a stricter test than
            // FindSameSlot's non-zero child count.
            if (s.transform.childCount > 1 && s.GetItemId() == item.ID && slot != s)
            {
                sameNotSelfSlots.Add(s);
            }
        }
        for (int i = 0; i < sameNotSelfSlots.Count; i++)
        {
            sameNotSelfSlots[i].PlaySelectAnim();
        }
    }
    public void StopAnimSelectSameSlot()
    {
        for (int i = 0; i < sameNotSelfSlots.Count; i++)
        {
            sameNotSelfSlots[i].StopSelectAnim();
        }

    }

    /// <summary>
    /// 生成一个新槽
    /// </summary>
    public void SpawnNewSlot(int CarID = 0)
    {
        // The grid holds at most 12 slots; a CarID of 0 adds the slot empty. After each add, all
        // slots are repositioned.
        if (slotList.Count >= 12)
        {
            return;
        } 
        GameObject go = GameObject.Instantiate(slotPrefab);

        go.transform.SetParent(this.transform, false);
        go.transform.localScale = Vector3.one;
        Slot slot = go.GetComponent<Slot>();
        if (CarID != 0)
        {
            CarItem caritem = SlotManager.Instance.GetCarItemById(CarID);
            slot.CreateCarItem(caritem);
        }
        slotList.Add(slot);

        #region 桌面排序

        // Columns are 263.6 apart and rows sit at y 203.3, -16.2 and -235.7. Up to 6 slots use two
        // columns, up to 9 use three, and up to 12 use four; the first two rows are filled first,
        // and any shorter last row is centred. Example: with 10 slots, slots 8 and 9 land at x
        // -131.8 and 131.8.
        int itemCount = slotList.Count;
        if (itemCount <= 6)
        {
            for (int i = 0; i < slotList.Count; i++)
            {
                if (i <= 3)
                {
                    if (i <= 1)//第一排物品
                    {
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-131.8f + i * 263.6f, 203.3f, 0);
                    }
                    else if (i <= 3)
                    {
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-131.8f + (i - 2) * 263.6f, -16.2f, 0);
                    }
                }
                else
                {
                    if (itemCount == 5)
                    {
                        // A single fifth slot is centred at x 0 under the two columns.
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, -235.7f, 0);
                    }
                    else
                    {
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-131.8f + (i - 4) * 263.6f, -235.7f, 0);
                    }
                }
            }
        }
        else if (itemCount <= 9)
        {
            for (int i = 0; i < slotList.Count; i++)
            {
                if (i <= 5)
                {
                    if (i <= 2)//第一排物品
                    {
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-263.6f + i * 263.6f, 203.3f, 0);
                    }
                    else if (i <= 5)
                    {
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-263.6f + (i - 3) * 263.6f, -16.2f, 0);
                    }
                }
                else
                {
                    if (itemCount == 7)
                    {
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, -235.7f, 0);
                    }
                    else if (itemCount == 8)
                    {
                        // Two slots in the last row of a three-column grid are centred at x -131.8
                        // and 131.8.
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-131.8f + (i - 6) * 263.6f, -235.7f, 0);
                    }
                    else
                    {
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-263.6f + (i - 6) * 263.6f, -235.7f, 0);
                    }

                }
            }
        }
        else if (itemCount <= 12)
        {
            for (int i = 0; i < slotList.Count; i++)
            {
                if (i <= 7)
                {
                    if (i <= 3)//第一排物品
                    {
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-395.4f + i * 263.6f, 203.3f, 0);
                    }
                    else if (i <= 7)
                    {
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-395.4f + (i - 4) * 263.6f, -16.2f, 0);
                    }
                }
                else
                {
                    if (itemCount == 10)
                    {
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-131.8f + (i - 8) * 263.6f, -235.7f, 0);
                    }
                    else if (itemCount == 11)
                    {
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-263.6f + (i - 8) * 263.6f, -235.7f, 0);
                    }
                    else
                    {
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-395.4f + (i - 8) * 263.6f, -235.7f, 0);
                    }
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// 播放购买汽车的聚拢光效
    /// </summary>
    /// <param name="pos"></param>
    public void playEffect(Vector3 pos)
    {
        // Skipped while MainPanel's canvas group is fully transparent. Turning the object off and
        // on again restarts it even when it is already showing.
        if (((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).mainCG.alpha == 0)
        {
            return;
        }
        effObj.transform.position = pos;
        effObj.gameObject.SetActive(false);
        effObj.gameObject.SetActive(true);
    }
    /// <summary>
    /// 播放利用小车图片生成的特效
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="carItem"></param>
    public void PlaySpriteAnim(Vector3 pos, CarItem carItem)
    {
        // Width is fixed at 187 and height follows the sprite's aspect, so a 200x100 sprite gives
        // 187x93.5. A coroutine hides the animation object 0.4 s after each play.
        playEffect(pos);
        spriteAnim.gameObject.SetActive(true);
        spriteAnim.transform.position = pos;
        Sprite tempSprite = Resources.Load<Sprite>(carItem.SpritePath);
        spriteLeft.sprite = tempSprite;
        spriteRight.sprite = tempSprite;
        float tempScaleValue = tempSprite.rect.height / tempSprite.rect.width;
        spriteLeftRecttrans.sizeDelta = new Vector2(187, 187 * tempScaleValue);
        spriteRightRecttrans.sizeDelta = new Vector2(187, 187 * tempScaleValue);
        spriteAnim.Play();
        StartCoroutine(CloseSpriteAnim());
    }

    IEnumerator CloseSpriteAnim()
    {
        yield return new WaitForSeconds(0.4f);
        spriteAnim.gameObject.SetActive(false);
    }
    //计算每秒产出
    public decimal UpdateOutputSpeed()
    {
        decimal num = 0;
        notEmptySlotList = FindNotEmptySlot();
        foreach (var slot in notEmptySlotList)
        {
            if (slot.carItemUI != null&&slot.carItemUI.item!=null)
            {
                num += slot.carItemUI.item.OutputGold_second;
            }
        }
        return num;
    }
    List<Slot> notEmptySlotList;
    //显示垃圾站点
    public void DiplayTrashImg()
    {
        // A half-transparent trash station marks the dimmed state; RevertTrashImg sets it back to
        // fully opaque.
        trashObj.alpha = 0.5f;

    }
    public static bool hasInited;
    public void RevertTrashImg()
    {
        trashObj.alpha = 1;
    }
    //播放或暂停垃圾站粒子
    public void PlayTrashPs()
    {
        // Each particle object is activated before Play; StopTrashPs stops first and then
        // deactivates, in the reverse order.
        for (int i = 0; i < trashPs.Length; i++)
        {
            trashPs[i].gameObject.SetActive(true);
            trashPs[i].Play();
        }
    }
    public void StopTrashPs()
    {
        for (int i = 0; i < trashPs.Length; i++)
        {
            trashPs[i].Stop();
            trashPs[i].gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Set only by CreateCarItemByID, to the slot that received the last car created there.
    /// </summary>
    public Slot currentCreateSlot;
}
