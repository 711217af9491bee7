using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: builds a scene in code, as the editor would, plays it from typed lines
/// in frames of 1/60 s and prints what is on screen.
/// </summary>
public class Host
{
    private const float frame = 1f / 60f;
    public QTEManager qteManager;
    public ObjectiveGameWithQTE game;
    public KeyHoldQTE keyHold;
    public QTETrigger trigger;
    private List<Component> screen = new List<Component>();
    private static Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode>
    {
        { "E", KeyCode.E }, { "T", KeyCode.T }, { "Up", KeyCode.UpArrow },
        { "Down", KeyCode.DownArrow }, { "Left", KeyCode.LeftArrow }, { "Right", KeyCode.RightArrow }
    };

    /// <summary>Builds the scene "objective" or "keyhold" and runs its first frame.</summary>
    public Host(string scene)
    {
        Engine.NewScene();
        qteManager = new GameObject("QTEManager").AddComponent<QTEManager>();
        qteManager.qteText = Add<Text>("qteText");
        if (scene == "keyhold")
        {
            keyHold = new GameObject("KeyHoldQTE").AddComponent<KeyHoldQTE>();
            keyHold.progressBar = Add<Image>("progressBar");
            keyHold.buttonObject = Add<Image>("button").gameObject;
        }
        else
        {
            game = new GameObject("ObjectiveGame").AddComponent<ObjectiveGameWithQTE>();
            game.countdownText = Add<Text>("countdownText");
            game.delayFillerImage = Add<Image>("delayFiller");
            game.holdFillerImage = Add<Image>("holdFiller");
            game.Ebutton = Add<Image>("Ebutton");
            game.win = Add<Image>("win");
            game.naga = Add<Image>("naga");
            game.win.gameObject.SetActive(false);
            game.naga.gameObject.SetActive(false);
            game.qteManager = qteManager;
        }
        trigger = new GameObject("QTETrigger").AddComponent<QTETrigger>();
        trigger.qteManager = qteManager;
        Engine.Frame(frame);
    }

    private T Add<T>(string name) where T : Component, new()
    {
        T component = new GameObject(name).AddComponent<T>();
        screen.Add(component);
        return component;
    }

    /// <summary>Runs frames for the given game time with the keys held.</summary>
    public void Run(float seconds, params KeyCode[] held)
    {
        for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds / frame)); i++)
        {
            Engine.Frame(frame, held);
        }
    }

    /// <summary>
    /// Plays one line: "E 1.6" holds E for 1.6 s and releases it, a bare key is pressed and
    /// released, "wait 2" lets 2 s pass.
    /// </summary>
    public void Play(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float seconds = frame;
        if (words.Length == 0 || words.Length > 2
            || (words.Length == 2 && !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)))
        {
            Console.WriteLine("Type a key (E, T, Up, Down, Left, Right), a key and seconds to hold it, or wait and seconds.");
        }
        else if (words[0] == "wait")
        {
            Run(seconds);
        }
        else if (keys.TryGetValue(words[0], out KeyCode key))
        {
            Run(seconds, key);
            Run(frame);
        }
        else
        {
            Console.WriteLine($"Unknown key: {words[0]}");
        }
    }

    /// <summary>Prints each active game object that holds a Text or an Image.</summary>
    public void Print()
    {
        Console.WriteLine("--");
        foreach (Component component in screen)
        {
            if (component.gameObject.activeSelf)
            {
                string shown = component is Text text ? text.text : ((Image)component).fillAmount.ToString("0.00", CultureInfo.InvariantCulture);
                Console.WriteLine($"{component.gameObject.name}: {shown}");
            }
        }
    }

    public static int Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "objective";
        if (scene != "objective" && scene != "keyhold")
        {
            Console.Error.WriteLine("Scenes: objective, keyhold");
            return 1;
        }
        Host host = new Host(scene);
        host.Print();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            host.Play(line);
            host.Print();
        }
        return 0;
    }
}
