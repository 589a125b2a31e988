using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 储藏槽: holds a car or a supply box; its first child holds the highlight animation.
/// </summary>
public class Slot : MonoBehaviour
{
    public CarItemUI carItemUI;   //槽中的汽车
    private GameObject box;       //补给箱子

    public bool isEmpty()
    {
        return carItemUI == null && box == null;
    }

    public bool IsDisplayBox()
    {
        return box != null;
    }

    public int GetItemId()
    {
        return carItemUI == null ? 0 : carItemUI.item.ID;
    }

    public void CreateCarItem(CarItem item)
    {
        GameObject car = new GameObject(item.car_path);
        car.transform.SetParent(transform, false);
        car.AddComponent<Image>().sprite = Resources.Load<Sprite>(item.SpritePath);
        carItemUI = car.AddComponent<CarItemUI>();
        carItemUI.item = item;
        // A higher car on the board raises the highest car level reached.
        if (item.ID > GameData.Instance.maxCarLevel)
        {
            GameData.Instance.maxCarLevel = item.ID;
        }
    }

    public void AddBox(int boxType)
    {
        box = new GameObject("Box");
        box.transform.SetParent(transform, false);
        box.AddComponent<Image>().sprite = SlotPanel.Instance.slotBoxSprites[boxType - 1];
    }

    public void PlaySelectAnim()
    {
        transform.GetChild(0).GetComponent<Animation>().Play();
    }

    public void StopSelectAnim()
    {
        transform.GetChild(0).GetComponent<Animation>().Stop();
    }
}
