// The start: plays the Unity engine's part for src/. It builds a scene (Lobby by default), then reads standard input until it
// ends, one line a frame: held keys, mouse moves, button clicks, typed text, Steam's side of other players, and `show`.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Steamworks;
using TMPro;
using Unity.Netcode;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        // The first argument names the scene, Lobby when none is given; passing TestingGrounds
        // builds the Game layout plus a ConnectionStarter set to start as host.
        Scenes.Boot(args.Length > 0 ? args[0] : "Lobby");
        for (string line; (line = Console.ReadLine()) != null;)
        {
            // Only the two errors a short or malformed line raises are caught: "wait" alone
            // indexes past the words, and "wait x" or "MouseX=abc" fails to parse. Any other
            // exception leaves Main and ends the run.
            try
            {
                Run(line);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("Cannot read \"" + line + "\"");
            }
        }
    }

    /// <summary>
    /// The first word picks the command. Every line then advances at least one frame, because
    /// frames starts at 1, so even show and click are followed by a frame; "wait 0" or a negative
    /// count runs none.
    /// </summary>
    public static void Run(string line)
    {
        // RemoveEmptyEntries drops the gaps left by repeated spaces. An empty line yields no
        // words, so FirstOrDefault gives null, the default branch finds nothing, and one frame
        // passes with nothing held.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var keys = new List<KeyCode>();
        float mouseX = 0, mouseY = 0;
        int frames = 1;
        switch (words.FirstOrDefault())
        {
            case "wait":
                frames = int.Parse(words[1]);
                break;
            case "click":
                Click(words[1], words[2]);
                break;
            case "type":
                GameObject field = GameObject.Find(words[1]);
                if (field)
                {
                    field.GetComponent<TMP_InputField>().text = string.Join(" ", words.Skip(2));
                }
                else
                {
                    Console.WriteLine("No active object named " + words[1]);
                }
                break;
            case "steam":
                Steam(words);
                break;
            case "show":
                Show(words.ElementAtOrDefault(1));
                break;
            default:
                // Each word is MouseX=, MouseY= or a KeyCode name, matched case-sensitively by
                // Enum.TryParse; unknown words are reported and skipped. For example, "W Mouse0
                // MouseX=1.5" holds W and the left button and sets the Mouse X axis to 1.5 for one
                // frame.
                foreach (string word in words)
                {
                    if (word.StartsWith("MouseX="))
                    {
                        // Substring(7) skips the seven characters of "MouseX=". The invariant
                        // culture makes the decimal mark a dot whatever the machine's locale.
                        mouseX = float.Parse(word.Substring(7), CultureInfo.InvariantCulture);
                    }
                    else if (word.StartsWith("MouseY="))
                    {
                        mouseY = float.Parse(word.Substring(7), CultureInfo.InvariantCulture);
                    }
                    else if (Enum.TryParse(word, out KeyCode key))
                    {
                        keys.Add(key);
                    }
                    else
                    {
                        Console.WriteLine("No key named " + word);
                    }
                }
                break;
        }
        // Keys and mouse moves apply to the first frame only. Each Feed replaces the held set, so
        // a key stays held only while every line names it, and GetKeyDown fires only when the
        // frame before did not hold it.
        for (int i = 0; i < frames; i++)
        {
            Input.Feed(i == 0 ? keys : new List<KeyCode>(), i == 0 ? mouseX : 0, i == 0 ? mouseY : 0);
            Engine.Frame();
        }
    }

    // As a Unity button's OnClick: the method is called on the components of the active object.
    static void Click(string objectName, string method)
    {
        // Find sees active objects only. Every MonoBehaviour that has the method is called,
        // because ToList runs all the calls before Contains looks for a true; the error prints
        // only when none of them has it.
        GameObject target = GameObject.Find(objectName);
        if (!target)
        {
            Console.WriteLine("No active object named " + objectName);
        }
        else if (!target.GetComponents<MonoBehaviour>().Select(c => Engine.Call(c, method)).ToList().Contains(true))
        {
            Console.WriteLine(objectName + " has no " + method);
        }
    }

    static void Steam(string[] words)
    {
        switch (words.ElementAtOrDefault(1))
        {
            case "joins":
                OtherPlayers.Joins(words[2]);
                break;
            case "invites":
                OtherPlayers.Invites(words[2], words.ElementAtOrDefault(3) == "started");
                break;
            case "starts":
                OtherPlayers.Starts();
                break;
            default:
                Console.WriteLine("steam joins FRIEND, steam invites FRIEND [started] or steam starts");
                break;
        }
    }

    // Without a name: each active text, and the local player's place and facing. With one: that object and its components.
    static void Show(string objectName)
    {
        if (objectName == null)
        {
            foreach (GameObject obj in Engine.Objects(true))
            {
                foreach (TMP_Text text in obj.GetComponents<TMP_Text>().Where(t => t.enabled))
                {
                    Console.WriteLine(obj.name + ": " + text.text.Replace("\n", " "));
                }
            }
            // The null-conditional covers a scene with no NetworkManager. PlayerObject stays null
            // until a host or client starts, so no player line prints before then.
            NetworkObject player = NetworkManager.Singleton?.LocalClient.PlayerObject;
            if (player)
            {
                Console.WriteLine("Player at " + player.transform.position + " facing " + player.transform.rotation * Vector3.forward
                    + ", looking " + player.GetComponentInChildren<Camera>().transform.rotation * Vector3.forward + ", cursor " + Cursor.lockState);
            }
            return;
        }
        // Unlike Find, this walks inactive objects too, so a hidden panel can be inspected.
        // Prefabs are outside the roots and are not found.
        GameObject shown = Engine.Objects(false).FirstOrDefault(o => o.name == objectName);
        if (shown == null)
        {
            Console.WriteLine("No object named " + objectName);
            return;
        }
        Console.WriteLine(shown.name + ": active " + shown.activeSelf + ", position " + shown.transform.position + ", facing "
            + shown.transform.rotation * Vector3.forward + ", scale " + shown.transform.localScale);
        foreach (Component component in shown.GetComponents<Component>())
        {
            var fields = new List<string>();
            // Walks from the component's own type up to, but not including, Component.
            // DeclaredOnly lists each field once, at the type that declares it, and leaves out
            // Component's and Object's own fields.
            for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo info in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = info.GetValue(component);
                    if (!(value is Delegate))
                    {
                        // Arrays print element by element, since an Object prints as its name; for
                        // example, the inventory's Slots prints as [Slot1, Slot2, …]. A null value
                        // prints as nothing after the field name.
                        fields.Add(info.Name + " " + (value is Array array ? "[" + string.Join(", ", array.Cast<object>()) + "]" : value));
                    }
                }
            }
            Console.WriteLine("  " + component.GetType().Name + ": " + string.Join("; ", fields));
        }
    }
}
