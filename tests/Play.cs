using System.Linq;
using NUnit.Framework;
using SinputSystems;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// What the tests share: the example's scenes, loaded and driven as the players and Unity would
/// </summary>
public abstract class Play
{
    [SetUp]
    public void RegisterScenes()
    {
        // Runs before every test, so each test can load the scenes by name.
        Scenes.Register();
    }

    /// <summary>
    /// Loads a scene; it is built at the end of the frame
    /// </summary>
    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        // The scene is built at the end of the frame, so one frame must pass before it can be
        // found.
        Engine.Frame();
    }

    /// <summary>
    /// Clicks New Game on the title screen and runs the level that loads for this long
    /// </summary>
    protected static void NewGame(float seconds = 2.5f)
    {
        Load("TitleScreen");
        Click("NewGameButton");
        // One frame for the level to load before its time runs.
        Engine.Frame();
        Engine.Run(seconds);
    }

    protected static T Get<T>(string path)
    {
        return Engine.Find(path).GetComponent<T>();
    }

    protected static void Click(string path)
    {
        Get<Button>(path).onClick.Invoke();
    }

    /// <summary>
    /// Presses a key for one frame
    /// </summary>
    protected static void Press(string key)
    {
        // Held for exactly one frame, so the key goes down once.
        Engine.Hold(key);
        Engine.Frame();
        Engine.Release(key);
    }

    protected static void Press(InputDeviceSlot gamepad, string control)
    {
        Engine.Hold(gamepad, control);
        Engine.Frame();
        Engine.Release(gamepad, control);
    }

    /// <summary>
    /// The bag waiting at a spawner
    /// </summary>
    protected static Baggage Bag(string spawner)
    {
        return Engine.Find(spawner).GetComponentInChildren<Baggage>();
    }

    /// <summary>
    /// The robber's bag holder touches the bag
    /// </summary>
    protected static void PickUp(Baggage bag)
    {
        Engine.Touch(Get<Collider2D>("Robber/BagHolder"), bag.GetComponent<Collider2D>());
    }

    /// <summary>
    /// The robber picks the bag up, then the carried bag touches the drop-off
    /// </summary>
    protected static void Deliver(Baggage bag)
    {
        PickUp(bag);
        // The bag must be carried already, so it touches the drop-off from the holder.
        Engine.Touch(bag.GetComponent<Collider2D>(), Get<Collider2D>("Dropoff"));
    }

    protected static string Text(string path)
    {
        return Get<TMPro.TextMeshProUGUI>(path).text;
    }

    protected static T[] Children<T>(string path)
    {
        Transform parent = Engine.Find(path).transform;
        // An entry is null for a child without a T.
        return Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i).GetComponent<T>()).ToArray();
    }
}
