// The start: does Unity's part for the game's scripts and no more. It builds the scene that they
// expect, runs frames in real time, presses the keys and clicks the buttons of the lines typed, and
// prints what the screen shows after each line.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// The roots that Print walks and that a click searches; the Prefabs root is left out, so the
    /// slot prefab is neither printed nor a click target.
    /// </summary>
    private static Transform[] roots = new Transform[0];
    /// <summary>
    /// Measures the real time between frames; Tick reads and restarts it, so each frame gets only
    /// the time since the one before.
    /// </summary>
    private static readonly Stopwatch clock = new Stopwatch();

    /// <summary>
    /// Builds the scene as the Unity scene holds it, then activates it, so Awake runs.
    /// </summary>
    public static void BuildScene()
    {
        // All three roots start inactive, so no Awake runs while fields are still being wired;
        // Canvas and Scripts are switched on at the end.
        Transform canvas = Add<Transform>(null, "Canvas", false);
        Transform scripts = Add<Transform>(null, "Scripts", false);
        Transform prefabs = Add<Transform>(null, "Prefabs", false);
        roots = new[] { canvas, scripts };

        // Each panel's object name matches a PanelType name, since UIManager.GetPanel finds a
        // panel by that name among the direct children of Canvas; panels added with false stay
        // hidden until their own code activates them.
        MainPanel main = Add<MainPanel>(canvas, "MainPanel", false);
        main.mainCG = main.gameObject.AddComponent<CanvasGroup>();
        main.coinText = Add<Text>(main.transform, "Coin");
        main.speedText = Add<Text>(main.transform, "Speed");
        main.levelText = Add<Text>(main.transform, "Level");
        main.expText = Add<Text>(main.transform, "Exp");
        TaskPanel task = Add<TaskPanel>(canvas, "TaskPanel");
        task.missionText = Add<Text>(task.transform, "Missions");
        LevelUpPanel levelUp = Add<LevelUpPanel>(canvas, "LevelUpPanel", false);
        levelUp.coinText = Add<Text>(levelUp.transform, "Coin");
        ResultPanel result = Add<ResultPanel>(canvas, "ResultPanel", false);
        result.coinText = Add<Text>(result.transform, "Coin");
        result.resultText = Add<Text>(result.transform, "Result");
        // The panel keeps no reference to its title; the text only shows once ChallengeEnd
        // activates the panel.
        Add<Text>(Add<ClgResultPanel>(canvas, "ClgResultPanel", false).transform, "Title").text = "挑战结束";
        MultiResultPanel multi = Add<MultiResultPanel>(canvas, "MultiResultPanel", false);
        multi.resultText = Add<Text>(multi.transform, "Result");
        GamePanel game = Add<GamePanel>(canvas, "GamePanel", false);
        // The continue text starts hidden inside the hidden game panel; DisplayContinuePanel turns
        // on both.
        Text continueText = Add<Text>(game.transform, "ContinuePanel", false);
        continueText.text = "继续游戏";
        game.continuePanel = continueText.gameObject;

        SlotPanel slotPanel = Add<SlotPanel>(canvas, "SlotPanel");
        slotPanel.slotList = new List<Slot>();
        // The prefab sits under the inactive Prefabs root, so it never wakes or updates; a copy
        // made by Instantiate starts as a root of its own and wakes at once.
        slotPanel.slotPrefab = Add<Slot>(prefabs, "Slot").gameObject;
        slotPanel.slotPrefab.AddComponent<Image>().sprite = new Sprite { name = "SlotBackground" };
        // Highlight is the prefab's first child, so it is child 0, which Slot.PlaySelectAnim and
        // StopSelectAnim read; a car added later by CreateCarItem comes after it.
        Add<Animation>(slotPanel.slotPrefab.transform, "Highlight");
        slotPanel.effObj = Add<Transform>(canvas, "Effect", false).gameObject;
        slotPanel.trashObj = Add<CanvasGroup>(canvas, "Trash");
        slotPanel.trashPs = new[] { Add<ParticleSystem>(slotPanel.trashObj.transform, "TrashPs", false) };
        // Slot.AddBox picks index boxType - 1, so box types 1 to 5 are valid; type 3, for example,
        // gives Box3.
        slotPanel.slotBoxSprites = Enumerable.Range(1, 5).Select(i => new Sprite { name = "Box" + i, rect = new Rect(0, 0, 100, 100) }).ToArray();
        slotPanel.spriteAnim = Add<Animation>(canvas, "SpriteAnim", false);
        Add<Image>(slotPanel.spriteAnim.transform, "Left");
        Add<Image>(slotPanel.spriteAnim.transform, "Right");
        // Tip is active under Canvas, so its Awake runs when Canvas is switched on and sets
        // TipManager.ins.
        TipManager tip = Add<TipManager>(canvas, "Tip");
        // The text sits on the Tip object itself, so Print shows it under the path Canvas/Tip.
        tip.tipText = tip.gameObject.AddComponent<Text>();
        GuidePanel guide = Add<GuidePanel>(canvas, "GuidePanel", false);
        // FirstGuideAnim plays GetComponent<Animation>() on the panel's own object, so the
        // Animation must be here and not on a child.
        guide.gameObject.AddComponent<Animation>();
        Add<Text>(guide.transform, "Hint").text = "拖动两辆相同的汽车合成";

        // The controller's fields are all filled while Scripts is still inactive, so they are in
        // place before any Awake under Scripts runs.
        CarGameController controller = scripts.gameObject.AddComponent<CarGameController>();
        controller.mapCreater = Add<MapCreater>(scripts, "Map");
        controller.mapCreater.carCam = Add<CarCam>(controller.mapCreater.transform, "CarCam");
        controller.previewCarParent = Add<PreviewCam>(scripts, "PreviewCar");
        controller.previewCarParent.effect = Add<ParticleSystem>(scripts, "PreviewEffect");
        controller.newCarParent = Add<Transform>(scripts, "NewCar");
        controller.gameCarParent = Add<CarController>(scripts, "GameCar").transform;
        controller.guidePanel = guide;
        controller.guidePanelB = Add<GuidePanelB>(canvas, "GuidePanelB", false);

        // Canvas is activated before Scripts, so every Awake under Canvas, TipManager's included,
        // runs before any behaviour under Scripts wakes.
        canvas.gameObject.SetActive(true);
        scripts.gameObject.SetActive(true);
    }

    /// <summary>
    /// Creates a named child and returns the T on it, reusing one that already exists, so
    /// Add&lt;Transform&gt; gives the object's own transform; a T added under an inactive parent,
    /// or with active false, gets no Awake yet.
    /// </summary>
    private static T Add<T>(Transform parent, string name, bool active = true) where T : Component, new()
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    public static void Main()
    {
        BuildScene();
        // Started only after the scene is built, so the first frame's deltaTime leaves out the
        // building time.
        clock.Start();
        // One frame runs before the first print, so every Start has run and the screen shows the
        // opening state.
        Tick();
        Print();
        // The line is read on a worker task, so frames keep running in real time while the console
        // waits.
        Task<string> input = Task.Run(Console.ReadLine);
        while (true)
        {
            Tick();
            // Until a line arrives the loop only runs frames, about 30 a second.
            if (!input.IsCompleted) continue;
            // ReadLine gives null at the end of input, which ends the loop.
            if (input.Result == null) break;
            Run(input.Result);
            // The frame after Run is the one in which a pressed key shows in GetKeyDown, and it
            // lets a clicked method's effects settle before the print.
            Tick();
            Print();
            input = Task.Run(Console.ReadLine);
        }
        // Quit writes PlayerPrefs back to its file, so progress carries over to the next run.
        Host.Quit();
    }

    // One frame of about 1/30 s, with the time that really passed.
    private static void Tick()
    {
        // Sleep sets the pace; the frame's deltaTime is the measured time, at least the 33 ms
        // slept and more when a frame or a command took longer.
        Thread.Sleep(33);
        Host.Frame((float)clock.Elapsed.TotalSeconds);
        // Restarting after the frame charges each frame's own run time to the next frame.
        clock.Restart();
    }

    // A key (K, C, B) for the next frame, or "click Type.Method [arg]" as a Unity button's On Click.
    private static void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            // The letter test keeps text such as 1 out, since Enum.TryParse also accepts numbers,
            // and IsDefined rejects anything else; case is ignored, so k presses K.
            if (words.Length == 1 && char.IsLetter(words[0][0]) && Enum.TryParse(words[0], true, out KeyCode key) && Enum.IsDefined(key))
            {
                Host.Press(key);
            }
            else if (words.Length >= 2 && words.Length <= 3 && words[0] == "click")
            {
                // The type is the text before the first dot and the method the text after the last
                // dot.
                string[] target = words[1].Split('.');
                // Depth first over all objects, inactive ones included, so a hidden panel can be
                // clicked; only an object's first MonoBehaviour is checked, and its class name
                // must match exactly, so a subclass doesn't answer to its base's name.
                MonoBehaviour component = roots.SelectMany(All).Select(t => t.GetComponent<MonoBehaviour>())
                    .FirstOrDefault(b => b != null && b.GetType().Name == target[0]);
                // Only public methods are found; an unknown type or method becomes an
                // ArgumentException, reported below.
                var method = component?.GetType().GetMethod(target.Last()) ?? throw new ArgumentException("the scene has no " + words[1]);
                // Only the first parameter can be given, converted from text with the invariant
                // culture, so click TaskPanel.UpdateMissionState 3 passes the int 3; other
                // parameters get their declared default, or DBNull.Value when they have none,
                // which Invoke rejects.
                object[] args = method.GetParameters().Select((p, i) => i == 0 && words.Length == 3
                    ? Convert.ChangeType(words[2], p.ParameterType, CultureInfo.InvariantCulture) : p.DefaultValue).ToArray();
                method.Invoke(component, args);
            }
            else
            {
                Console.WriteLine("Type K, C, B or click Type.Method [arg].");
            }
        }
        catch (Exception e)
        {
            // Invoke wraps the method's own exception in a TargetInvocationException, so the inner
            // message is shown when there is one; the loop goes on after any failure.
            Console.WriteLine("Can't do '" + line + "': " + (e.InnerException ?? e).Message);
        }
    }

    /// <summary>
    /// Parent before its children, depth first, inactive objects included.
    /// </summary>
    private static IEnumerable<Transform> All(Transform t)
    {
        return Enumerable.Range(0, t.childCount).SelectMany(i => All(t.GetChild(i))).Prepend(t);
    }

    // Each active object with a Text or an Image: its path, and the text or the sprite's name.
    private static void Print()
    {
        Console.WriteLine("----");
        foreach (Transform root in roots) Print(root, "", 0);
    }

    private static void Print(Transform t, string path, int index)
    {
        // An object switched off hides its whole subtree, as on screen.
        if (!t.gameObject.activeSelf) return;
        path += t.gameObject.name;
        // An index is added only where siblings share a name, and it is the position among all
        // siblings, so children Coin, Slot, Slot print as Slot[1] and Slot[2].
        if (t.parent != null && Enumerable.Range(0, t.parent.childCount).Count(i => t.parent.GetChild(i).gameObject.name == t.gameObject.name) > 1)
        {
            path += "[" + index + "]";
        }
        Text text = t.GetComponent<Text>();
        Image image = t.GetComponent<Image>();
        if (text != null) Console.WriteLine(path + ": " + text.text);
        // A missing sprite prints as empty brackets.
        if (image != null) Console.WriteLine(path + ": [" + image.sprite?.name + "]");
        for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), path + "/", i);
    }
}
