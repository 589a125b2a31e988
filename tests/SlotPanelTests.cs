/*
 * Checks SlotPanel, the board of car slots, on a freshly built scene. The tests cover its start
 * layout from the data file, timed box drops, keyboard shortcuts, car placement, slot queries,
 * highlight and effect animations, the trash station and the ad-car check. Slot contents are read
 * through GetItemId, with 0 for an empty slot. Boxes are counted by sprite name through
 * Play.Boxes. Time passes only through Host.Frame, so each timer moves by exactly the seconds
 * given there.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SlotPanelTests
{
    /// <summary>
    /// The first child of a slot carries its selection highlight animation.
    /// </summary>
    static Animation Highlight(Slot slot) => slot.transform.GetChild(0).GetComponent<Animation>();

    [Fact]
    public void BoardStartsFromTheDataFileAndDropsBoxesOnTimers()
    {
        Play.NewScene();
        SlotPanel panel = SlotPanel.Instance;
        // The data file gives six slots, with car 1 in the first two.
        Assert.Equal(new[] { 1, 1, 0, 0, 0, 0 }, panel.slotList.Select(s => s.GetItemId()));
        // After 61 seconds on the start board, no Box1 or Box5 box has dropped.
        Host.Frame(61);
        Assert.Equal(0, Play.Boxes("Box1") + Play.Boxes("Box5"));
        // Four more slots and a car 2 raise maxCarLevel to 2. Another 59.5 seconds then bring
        // three Box1 boxes and one Box5 box.
        for (int i = 0; i < 4; i++) panel.SpawnNewSlot();
        panel.CreateCarItemByID(2);
        Assert.Equal(2, GameData.Instance.maxCarLevel);
        Host.Frame(59.5f);
        Assert.Equal((3, 1), (Play.Boxes("Box1"), Play.Boxes("Box5")));

        TJCfgHelp.canShowAD = false;
        // The scene is rebuilt without NewScene so that canShowAD stays off, since NewScene would
        // turn it back on. With ads off, the same setup drops no Box5 box.
        Host.Unload();
        Program.BuildScene();
        for (int i = 0; i < 4; i++) SlotPanel.Instance.SpawnNewSlot();
        Host.Frame(60.5f);
        Assert.Equal((3, 0), (Play.Boxes("Box1"), Play.Boxes("Box5")));
    }

    [Fact]
    public void KeysAddSlotsCarsAndBoxes()
    {
        Play.NewScene();
        SlotPanel panel = SlotPanel.Instance;
        panel.CreateCarItemByID(3);
        // Each C press fills an empty slot with a copy of a car already on the board. Two presses
        // give three car-3 slots, and a third press fills the last slot.
        Play.Press(KeyCode.C);
        Play.Press(KeyCode.C);
        Assert.Equal(3, panel.FindSameSlot(Play.Car(3)).Count);
        Play.Press(KeyCode.C);
        Assert.All(panel.slotList, s => Assert.Contains(s.GetItemId(), new[] { 1, 3 }));
        // With no empty slot left, C shows the no-space tip instead.
        Play.Press(KeyCode.C);
        Assert.Equal("没有多余空位", TipManager.ins.tipText.text);
        Play.Press(KeyCode.K);
        // K adds an empty slot, which B fills with a Box1 box.
        Play.Press(KeyCode.B);
        Assert.Equal(1, Play.Boxes("Box1"));
        // Seven K presses starting from six slots end at 12, so not every press adds a slot.
        for (int i = 0; i < 6; i++) Play.Press(KeyCode.K);
        Assert.Equal(12, panel.slotList.Count);
        // With one slot left, C copies a car on the board, never a box.
        for (int i = 0; i < 10; i++)
        {
            // Each round rebuilds the start board, so after slots 2 to 4 are boxed, only slot 5 is
            // empty and slots 0 and 1 hold car 1.
            Play.NewScene();
            for (int s = 2; s < 5; s++) SlotPanel.Instance.slotList[s].AddBox(1);
            Play.Press(KeyCode.C);
            Assert.Equal(1, SlotPanel.Instance.slotList[5].GetItemId());
        }
    }

    [Fact]
    public void NewSlotsHoldTheirCarAndAreLaidOutInColumns()
    {
        Play.NewScene();
        SlotPanel panel = SlotPanel.Instance;
        void At(int i, float x, float y)
        {
            Vector3 p = panel.slotList[i].GetComponent<RectTransform>().anchoredPosition3D;
            // Positions are rounded to one decimal before comparing.
            Assert.Equal((x, y), ((float)System.Math.Round(p.x, 1), (float)System.Math.Round(p.y, 1)));
        }
        // Horizontal positions are multiples of 131.8: -263.6 is two steps left and 395.4 is three
        // steps right.
        At(5, 131.8f, -235.7f);
        panel.SpawnNewSlot(2);
        // A spawn given a car id places that car in the new slot.
        Assert.Equal(2, panel.slotList[6].GetItemId());
        At(6, 0, -235.7f);
        At(0, -263.6f, 203.3f);
        for (int i = 0; i < 3; i++) panel.SpawnNewSlot();
        At(8, -131.8f, -235.7f);
        At(9, 131.8f, -235.7f);
        At(7, 395.4f, -16.2f);
    }

    [Fact]
    public void CarsByIdGoIntoEmptySlotsAndSendTheSpeed()
    {
        Play.NewScene();
        SlotPanel panel = SlotPanel.Instance;
        // CreateCarItemByID reports success and records the slot it filled as currentCreateSlot.
        // The output speed sent afterwards includes the new car.
        Assert.True(panel.CreateCarItemByID(4));
        Assert.Equal(4, panel.currentCreateSlot.GetItemId());
        Assert.Equal("22/秒", Play.Panel<MainPanel>().speedText.text);
        // Taken before the call because CreateCarItemGuide fills the first empty slot. Adding car
        // 2 then raises the shown speed from 22 to 25.
        Slot first = panel.FindEmptySlot()[0];
        Assert.True(panel.CreateCarItemGuide(2));
        Assert.Equal(2, first.GetItemId());
        Assert.Equal("25/秒", Play.Panel<MainPanel>().speedText.text);
        while (panel.IsHaveEmptySlot()) panel.CreateCarItemGuide(1);
        // On a full board, both creators return false and show the no-space tip.
        Assert.False(panel.CreateCarItemByID(1) || panel.CreateCarItemGuide(1));
        Assert.Equal("没有多余空位", TipManager.ins.tipText.text);
    }

    [Fact]
    public void BoardQueriesFindSlotsByCar()
    {
        Play.NewScene();
        SlotPanel panel = SlotPanel.Instance;
        List<Slot> slots = panel.slotList;
        slots[2].CreateCarItem(Play.Car(3));
        slots[3].AddBox(1);
        // The box makes slot 3 count as not empty, so only slots 4 and 5 are empty and the first
        // four are not.
        Assert.Equal(new[] { slots[4], slots[5] }, panel.FindEmptySlot());
        Assert.Equal(slots.Take(4), panel.FindNotEmptySlot());
        Assert.True(panel.IsHaveEmptySlot());
        // FindMinCarSlot finds a car-1 slot, and the highest id among the filled slots is 3.
        Assert.Equal(1, panel.FindMinCarSlot().GetItemId());
        Assert.Equal(3, panel.FindMaxIdInNotEmptySlot());
        slots[4].CreateCarItem(Play.Car(3));
        Assert.Equal(new[] { slots[2], slots[4] }, panel.FindSameSlot(Play.Car(3)));
        // With no car given, FindSameSlot returns the car-1 pair in slots 0 and 1, not the car-3
        // pair.
        Assert.Equal(new[] { slots[0], slots[1] }, panel.FindSameSlot());
        slots[5].CreateCarItem(Play.Car(2));
        Assert.False(panel.IsHaveEmptySlot());
    }

    [Fact]
    public void SameCarsAreHighlightedAndStoppedExactly()
    {
        Play.NewScene();
        SlotPanel panel = SlotPanel.Instance;
        List<Slot> slots = panel.slotList;
        slots[2].CreateCarItem(Play.Car(1));
        // Highlights the other car-1 slots, 1 and 2, but not the selected slot 0.
        panel.FindSelectSameSlot(slots[0], Play.Car(1));
        Assert.Equal(new[] { false, true, true, false, false, false }, slots.Select(s => Highlight(s).isPlaying));
        slots[3].PlaySelectAnim();
        // The highlights started by FindSelectSameSlot stop, while slot 3's highlight, started
        // directly, keeps playing.
        panel.StopAnimSelectSameSlot();
        Assert.Equal(new[] { false, false, false, true, false, false }, slots.Select(s => Highlight(s).isPlaying));
    }

    [Fact]
    public void EffectsShowAtThePositionUnlessTheMainPanelIsHidden()
    {
        Play.NewScene();
        SlotPanel panel = SlotPanel.Instance;
        Vector3 pos = new Vector3(10, 20, 0);
        // A main canvas group at alpha 0 keeps the effect from showing.
        Play.Panel<MainPanel>().mainCG.alpha = 0;
        panel.playEffect(pos);
        Assert.False(panel.effObj.activeSelf);
        Play.Panel<MainPanel>().mainCG.alpha = 1;
        panel.PlaySpriteAnim(pos, Play.Car(2));
        Assert.True(panel.effObj.activeSelf && panel.spriteAnim.isPlaying);
        Assert.Equal(pos, panel.effObj.transform.position);
        Image right = panel.spriteAnim.transform.GetChild(1).GetComponent<Image>();
        // The right image shows car 2's sprite at 187 by 187.
        Assert.Equal("CarSprites/car2", right.sprite.name);
        Assert.Equal(new Vector2(187, 187), right.GetComponent<RectTransform>().sizeDelta);
        // The sprite animation is still on after 0.3 seconds and off by 0.5.
        Host.Frame(0.3f);
        Assert.True(panel.spriteAnim.gameObject.activeSelf);
        Host.Frame(0.2f);
        Assert.False(panel.spriteAnim.gameObject.activeSelf);
    }

    [Fact]
    public void TrashStationDimsAndPlaysItsParticles()
    {
        Play.NewScene();
        SlotPanel panel = SlotPanel.Instance;
        ParticleSystem ps = panel.trashPs[0];
        panel.DiplayTrashImg();
        // Dimming sets the trash station to half alpha, and reverting restores full alpha.
        Assert.Equal(0.5f, panel.trashObj.alpha);
        panel.RevertTrashImg();
        Assert.Equal(1f, panel.trashObj.alpha);
        panel.PlayTrashPs();
        Assert.True(ps.gameObject.activeSelf && ps.isPlaying);
        panel.StopTrashPs();
        Assert.False(ps.gameObject.activeSelf || ps.isPlaying);
    }

    [Fact]
    public void CheckADCarIsReplacedAndStopsWhenAllCarsAreIn()
    {
        CarGameController game = Play.NewScene();
        SlotPanel panel = SlotPanel.Instance;
        game.freeCarCount = 2;
        // The second check replaces the first: no Box3 box appears, two Box4 boxes go into the
        // slots, and both free cars are used.
        panel.StartCheckADCar(3);
        panel.StartCheckADCar(4);
        Host.Frame(0.25f);
        Assert.Equal((0, 2, 0), (Play.Boxes("Box3"), Play.Boxes("Box4"), game.freeCarCount));
        // The check stopped once every car was placed, so a free car added after that is not
        // placed.
        game.freeCarCount = 1;
        Host.Frame(0.25f);
        Assert.Equal((2, 1), (Play.Boxes("Box4"), game.freeCarCount));
    }
}
