// The player: does Unity's part for the scripts in src/. It builds in code the scene they expect,
// runs the frame loop of the engine's stand-in (stubs/UnityEngine), feeds typed input and prints
// the scene as text, a plain stand-in for Unity's renderer.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Player
{
    public const float FrameLength = 0.1f;
    static int frame;

    public static void Main()
    {
        BuildScene();
        Frame("");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Frame(line);
        }
    }

    public static void BuildScene()
    {
        PlayerLoop.Reset();
        frame = 0;
        Make("Main Camera", null).AddComponent<Camera>();

        // Prefabs stay outside the active scene, under an inactive holder.
        GameObject prefabs = Make("Prefabs", null);
        prefabs.SetActive(false);

        // The settings sit on the panel that Config shows and hides.
        GameObject panel = Make("ConfigPanel", null);
        SongScript song = Make("SongObject", null).AddComponent<SongScript>();
        song.whiteKey = Note(prefabs, "WhiteKey", true);
        song.blackKey = Note(prefabs, "BlackKey", true);
        song.noteEffect = Make("NoteEffect", prefabs);
        song.noteEffect.AddComponent<SpriteRenderer>();
        song.laneContainer = Lanes("SongLanes", -4, false);

        InputScript input = Make("Input", null).AddComponent<InputScript>();
        input.whiteKey = Note(prefabs, "WhiteKey", false);
        input.blackKey = Note(prefabs, "BlackKey", false);
        input.scratch = Note(prefabs, "Scratch", false);
        input.laneContainer = Lanes("InputLanes", 0, true);

        song.modeToggles = Make("ModeToggles", panel);
        ToggleGroup modes = song.modeToggles.AddComponent<ToggleGroup>();
        foreach (string mode in new[] { "Simple", "EndlessStaircase", "Task" })
        {
            MakeToggle(mode, song.modeToggles, modes, mode == "Simple").onValueChanged.AddListener(song.StartTask);
        }
        input.controllerToggles = Make("ControllerToggles", panel);
        ToggleGroup controllers = input.controllerToggles.AddComponent<ToggleGroup>();
        foreach (string controller in new[] { "Premium", "Normal" })
        {
            MakeToggle(controller, input.controllerToggles, controllers, controller == "Premium").onValueChanged.AddListener(input.SetInputType);
        }

        song.endlessSetting = Make("EndlessSetting", panel);
        MakeToggle("MultipleStaircase", song.endlessSetting, null, false);
        Slider distance = Make("MultipleDistance", song.endlessSetting).AddComponent<Slider>();
        distance.minValue = 1;
        distance.maxValue = 5;
        distance.wholeNumbers = true;
        distance.value = 1;

        song.taskMessage = Make("TaskMessage", null);
        Make("TaskTitle", song.taskMessage).AddComponent<Text>();
        Make("TaskCount", song.taskMessage).AddComponent<Text>();

        GameObject config = Make("Config", null);
        config.AddComponent<Image>();
        config.AddComponent<Button>();
        config.AddComponent<ConfigScript>().configPanel = panel.AddComponent<CanvasGroup>();
    }

    static GameObject Make(string name, GameObject parent, float x = 0, float y = 0)
    {
        GameObject made = new GameObject(name);
        made.transform.parent = parent == null ? null : parent.transform;
        made.transform.localPosition = new Vector3(x, y);
        return made;
    }

    static GameObject Note(GameObject prefabs, string name, bool still)
    {
        GameObject note = Make(name, prefabs);
        note.AddComponent<SpriteRenderer>();
        note.AddComponent<NotesScript>().is_stop = still;
        return note;
    }

    static GameObject Lanes(string name, float y, bool scratch)
    {
        GameObject container = Make(name, null, 0, y);
        GameObject lanes = Make("Lanes", container);
        for (int i = 1; i <= 7; i++)
        {
            Make("Lane" + i, lanes, i - 4);
        }
        if (scratch)
        {
            Make("LaneS", lanes, -5);
        }
        return container;
    }

    static Toggle MakeToggle(string name, GameObject parent, ToggleGroup group, bool on)
    {
        Toggle toggle = Make(name, parent).AddComponent<Toggle>();
        toggle.group = group;
        toggle.isOn = on;
        return toggle;
    }

    /// <summary>
    /// One line of input, then one frame, then the scene printed.
    /// </summary>
    public static void Frame(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < words.Length; i++)
        {
            KeyCode key;
            if (words[i] == "click")
            {
                Click(GameObject.Find(words[++i]));
            }
            else if (words[i] == "enter")
            {
                GameObject.Find(words[++i])?.GetComponent<IPointerEnterHandler>()?.OnPointerEnter(new PointerEventData());
            }
            else if (words[i] == "exit")
            {
                GameObject.Find(words[++i])?.GetComponent<IPointerExitHandler>()?.OnPointerExit(new PointerEventData());
            }
            else if (words[i] == "set")
            {
                Slider slider = GameObject.Find(words[++i])?.GetComponent<Slider>();
                float value = float.Parse(words[++i], CultureInfo.InvariantCulture);
                if (slider != null && slider.interactable && Reached(slider.gameObject))
                {
                    slider.value = value;
                }
            }
            else if (words[i].Contains('='))
            {
                string[] axis = words[i].Split('=');
                Input.SetAxis(axis[0], float.Parse(axis[1], CultureInfo.InvariantCulture));
            }
            else if (Enum.TryParse(words[i], out key))
            {
                Input.Press(key);
            }
        }
        PlayerLoop.RunFrame(FrameLength);
        Console.Write(Print());
    }

    static void Click(GameObject target)
    {
        Selectable selectable = target?.GetComponent<Selectable>();
        if (selectable == null || !selectable.interactable || !Reached(target))
        {
            return;
        }
        if (selectable is Toggle toggle)
        {
            // A toggle that is on in its group stays on.
            toggle.isOn = toggle.group != null || !toggle.isOn;
        }
        else if (selectable is Button button)
        {
            button.onClick.Invoke();
        }
    }

    /// <summary>
    /// As Unity's pointer raycast: it passes through a group that doesn't block it, and so misses
    /// all below that group.
    /// </summary>
    static bool Reached(GameObject target)
    {
        for (Transform at = target.transform; at != null; at = at.parent)
        {
            if (at.GetComponent<CanvasGroup>() is CanvasGroup group && !group.blocksRaycasts)
            {
                return false;
            }
        }
        return true;
    }

    static string Print()
    {
        StringBuilder text = new StringBuilder().AppendLine("frame " + ++frame);
        foreach (Transform root in PlayerLoop.roots)
        {
            Print(root, "", text);
        }
        return text.ToString();
    }

    static void Print(Transform transform, string indent, StringBuilder text)
    {
        GameObject shown = transform.gameObject;
        if (!shown.activeSelf)
        {
            return;
        }
        text.Append(indent).Append(shown.name).Append(' ').Append(transform.position);
        if (shown.GetComponent<SpriteRenderer>() is SpriteRenderer sprite)
        {
            text.Append(" sprite ").Append(sprite.color);
        }
        if (shown.GetComponent<Text>() is Text label)
        {
            text.Append(" text \"").Append(label.text).Append('"');
        }
        if (shown.GetComponent<Image>() is Image image)
        {
            text.Append(" image ").Append(image.color);
        }
        if (shown.GetComponent<CanvasGroup>() is CanvasGroup group)
        {
            text.Append(" alpha ").Append(group.alpha.ToString(CultureInfo.InvariantCulture));
        }
        text.AppendLine();
        foreach (Transform child in transform)
        {
            Print(child, indent + "  ", text);
        }
    }
}
