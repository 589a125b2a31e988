using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game keeps static state (Instance singletons, PlayerPrefs), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
    // A new game in a fresh scene, as the start builds it, after its first frame.
    public static CarGameController NewScene()
    {
        PlayerPrefs.SetString("up2RateSpeedTarget", "");
        PlayerPrefs.SetString("up5RateSpeedTarget", "");
        PlayerPrefs.SetInt("MaxCarLevel", 1);
        TJCfgHelp.canShowAD = true;
        GameController.Instance.IsChangeSkin = false;
        Host.Unload();
        Program.BuildScene();
        Host.Frame(0);
        return CarGameController.Instance;
    }

    public static T Panel<T>() where T : BasePanel => GameObject.Find("Canvas").transform.Find(typeof(T).Name).GetComponent<T>();

    public static int Boxes(string sprite) => SlotPanel.Instance.slotList.Count(s => s.IsDisplayBox() && s.transform.Find("Box").GetComponent<Image>().sprite.name == sprite);

    public static CarItem Car(int id) => SlotManager.Instance.GetCarItemById(id);

    public static void Press(KeyCode key)
    {
        Host.Press(key);
        Host.Frame(0.01f);
    }
}
