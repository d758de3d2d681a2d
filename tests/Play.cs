using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Unity.Netcode;
using UnityEngine;
using Xunit;

// The scene, the network, Steam and the lobby manager are shared state, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test boots one of the example's scenes afresh and plays it with typed lines, as a user of the start would.
public abstract class Play
{
    readonly StringWriter log = new StringWriter();

    protected string Log => log.ToString();

    protected void Start(string scene, params string[] lines)
    {
        Console.SetOut(log);
        Scenes.Boot(scene);
        Run(lines);
    }

    protected static void Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            Program.Run(line);
        }
    }

    protected static void Hold(string key, int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Program.Run(key);
        }
    }

    protected int Count(string text) => Regex.Matches(Log, Regex.Escape(text)).Count;

    protected static T Get<T>(string objectName) => GameObject.Find(objectName).GetComponent<T>();

    protected static Transform Player => NetworkManager.Singleton.LocalClient.PlayerObject.transform;

    protected static object Field(object target, string name) => target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

    // The Game scene's BasicPot, or a GrowPot placed by the host's click; both take the same clicks.
    protected dynamic StartPot(string pot, params string[] clicks)
    {
        Start(pot == "BasicPot" ? "Game" : "TestingGrounds", "wait 2", "MouseY=-100", pot == "BasicPot" ? "wait 1" : "Mouse0");
        foreach (string click in clicks)
        {
            Run("click " + pot + " " + click);
        }
        return GameObject.Find(pot).GetComponents<MonoBehaviour>()[^1];
    }
}
