/*
 * Plays a session the way players would and prints what the screens show. It loads the title
 * screen, fills both name fields from the arguments and presses New Game. In the level it holds
 * player 1's right key, then repeatedly touches the robber's bag holder to each spawned bag and
 * each bag to the dropoff until the round-over screen is active. It then prints that screen's
 * texts and presses space. Engine.Run advances 0.02 s frames, so Run(4) is about 200 frames.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: plays from the title screen through one round as the players and Unity would,
/// printing what the scripts show. Usage: [player 1 name] [player 2 name]
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        Engine.SceneLoaded += name => Console.WriteLine("Scene: " + name);
        // LoadScene only marks the scene as pending; it is built at the end of the next frame, so
        // the Run below must come before any Find.
        SceneManager.LoadScene("TitleScreen");
        Engine.Run(0.1f);
        for (int player = 1; player <= 2; player++)
        {
            var field = Engine.Find("Player" + player + "Name").GetComponent<TMP_InputField>();
            // Players are numbered from 1, so player n reads args[n - 1]; a missing argument
            // leaves that name empty.
            field.text = args.Length >= player ? args[player - 1] : string.Empty;
            field.onEndEdit.Invoke();
        }
        Engine.Find("NewGameButton").GetComponent<Button>().onClick.Invoke();
        // Gives the requested level time to load and its scripts time to start before any input is
        // sent.
        Engine.Run(4);

        string key = ControllerManager.getPlayerRightKey(1);
        Engine.Hold(key);
        Engine.Run(0.5f);
        Engine.Release(key);
        GameObject robber = Engine.Find("Robber");
        Console.WriteLine("Robber moving at " + robber.GetComponent<Rigidbody2D>().velocity);

        var holder = robber.GetComponentInChildren<BaggageHandling>().GetComponent<Collider2D>();
        var dropoff = Engine.Find("Dropoff").GetComponent<Collider2D>();
        var scoreManager = Engine.Find("ScoreManager").GetComponent<ScoreManager>();
        GameObject roundOver = Engine.Find("RoundOver");
        // Capped at 50 passes so the program ends even if the round never does.
        for (int tries = 0; tries < 50 && !roundOver.activeSelf; tries++)
        {
            foreach (BaggageSpawner spawner in Engine.Find("GameManager").GetComponent<GameManager>().baggageSpawners)
            {
                var bag = spawner.GetComponentInChildren<Baggage>();
                if (bag != null)
                {
                    // The holder and the dropoff are triggers, so both touches arrive as
                    // OnTriggerEnter2D.
                    Engine.Touch(holder, bag.GetComponent<Collider2D>());
                    Engine.Touch(bag.GetComponent<Collider2D>(), dropoff);
                    Console.WriteLine("Robber score: " + scoreManager.GetRobberScore());
                    Engine.Run(1.2f);
                }
            }
            Engine.Run(0.5f);
        }

        Transform content = roundOver.transform.Find("Background/Content");
        // Polls frame by frame until Direction has text, for at most 1000 frames (20 s of game
        // time).
        for (int frames = 0; frames < 1000 && Text(content, "Direction") == string.Empty; frames++)
        {
            Engine.Frame();
        }
        Console.WriteLine(Text(content, "Header"));
        Console.WriteLine(Text(content, "RoundOverReason"));
        for (int player = 1; player <= 2; player++)
        {
            Console.WriteLine(Text(content, "Scores/Player" + player + "Score/Header") + ": " + Text(content, "Scores/Player" + player + "Score/ScoreText"));
        }
        Console.WriteLine(Text(content, "Direction"));

        // On the keyboard slot, space is Fire1; holding it gives one down frame and then held
        // frames.
        Engine.Hold("space");
        Engine.Run(0.1f);
        Engine.Release("space");
    }

    static string Text(Transform parent, string path)
    {
        return parent.Find(path).GetComponent<TextMeshProUGUI>().text;
    }
}
