/*
 * Plays whole rounds through the shared Play helpers and checks the round-over screen: its header,
 * reason and score texts, the tick-up of the robber's points, and the fire prompt. It also checks
 * what fire leads to: switching sides in the same level, loading another level, or ending the game
 * at the title screen. NewMatch sets the match length with one tag per round, so a single pulse
 * hit ends a round. PlayRound plays one such round, and WaitForDirection waits for the prompt that
 * follows the score animation.
 */
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The round-over screen, the side switch and the next level
/// </summary>
public class RoundOverTests : Play
{
    const string content = "RoundOver/Background/Content/";

    /// <summary>
    /// New Game from the title screen with one tag a round
    /// </summary>
    static void NewMatch(int levelsPerMatch)
    {
        // The button's fields are set before the click, so New Game starts the match with them.
        Load("TitleScreen");
        var button = Get<NewGameButton>("NewGameButton");
        button.LevelsPerMatch = levelsPerMatch;
        button.TagsPerRound = 1;
        Click("NewGameButton");
        Engine.Frame();
    }

    /// <summary>
    /// The robber drops off one bag, then the guard's pulse tags it; runs until the round-over screen shows. Gives the bag's points.
    /// </summary>
    static int PlayRound()
    {
        // 2.5 s lets the level start up. One delivery then scores the bag, and a pulse hit gives
        // the single tag that ends the round; after 1.1 s the round-over screen shows.
        Engine.Run(2.5f);
        Baggage bag = Bag("Spawner1");
        Deliver(bag);
        Press(ControllerManager.getPlayerFireKey(2));
        Engine.Hit(Get<ParticleSystem>("Guard/Pulse/PulseParticles"), Get<Collider2D>("Robber/BodySprite"));
        Engine.Run(1.1f);
        return bag.baggageAttributes.points;
    }

    static void WaitForDirection()
    {
        // The Direction text stays empty until the points have ticked up. The loop allows up to
        // 500 frames before the asserts go on.
        for (int frames = 0; frames < 500 && Text(content + "Direction") == string.Empty; frames++)
        {
            Engine.Frame();
        }
    }

    [Test]
    public void RoundOverTicksTheRobbersPointsThenSwitchesSidesAndLevels()
    {
        // Three levels per match gives 6 rounds, so the header reads 1/6: two rounds per level,
        // one with each player as robber.
        NewMatch(3);
        string level = SceneManager.GetActiveScene().name;

        int points = PlayRound();
        Assert.That(Text(content + "Header"), Is.EqualTo("ROUND 1/6 OVER"));
        Assert.That(Text(content + "RoundOverReason"), Is.EqualTo("Robber Tagged!"));
        Assert.That(Text(content + "Scores/Player1Score/Header"), Is.EqualTo(ControllerManager.player1Name));
        Assert.That(Text(content + "Scores/Player2Score/Header"), Is.EqualTo(ControllerManager.player2Name));
        Assert.That(Text(content + "Scores/Player1Score/ScoreText"), Is.EqualTo("0"));
        WaitForDirection();
        Assert.That(Text(content + "Scores/Player1Score/ScoreText"), Is.EqualTo(points.ToString()));
        Assert.That(Engine.Find(content + "Scores/Player1Score/ScoreGrid").transform.childCount, Is.EqualTo(points));
        Assert.That(Text(content + "Direction"), Is.EqualTo("Press Fire to switch sides."));

        // Records player 1's up key before fire is pressed. Afterwards the round restarts in the
        // same level and player 2 owns that key, which shows the sides have swapped.
        string robberUp = ControllerManager.getPlayerUpKey(1);
        GameObject roundOver = Engine.Find("RoundOver");
        Press("space");
        Assert.That(roundOver == null && SceneManager.GetActiveScene().name == level);
        Assert.That(ControllerManager.getPlayerUpKey(2), Is.EqualTo(robberUp));

        // In the second round player 2 robs, so the new bag's points show under Player2Score while
        // player 1 keeps the first score.
        int secondPoints = PlayRound();
        Assert.That(Text(content + "Header"), Is.EqualTo("ROUND 2/6 OVER"));
        WaitForDirection();
        Assert.That(Text(content + "Scores/Player1Score/ScoreText"), Is.EqualTo(points.ToString()));
        Assert.That(Text(content + "Scores/Player2Score/ScoreText"), Is.EqualTo(secondPoints.ToString()));
        Assert.That(Text(content + "Direction"), Is.EqualTo("Press Fire for next level"));
        Press("backspace");
        // After the second round of a level, fire loads a different Game_ scene and the keys swap
        // back to player 1.
        Assert.That(SceneManager.GetActiveScene().name, Does.Match("^Game_[1-5]$").And.Not.EqualTo(level));
        Assert.That(ControllerManager.getPlayerUpKey(1), Is.EqualTo(robberUp));
    }

    [Test]
    public void EachMatchPlaysEveryLevelOnce()
    {
        // The 9 recorded scenes cover the start of all 8 rounds plus the scene after the last.
        // Five distinct names mean no level repeats within a match, and the check is made for two
        // matches in a row.
        for (int match = 0; match < 2; match++)
        {
            NewMatch(5);
            var levels = new List<string>();
            for (int round = 0; round < 8; round++)
            {
                levels.Add(SceneManager.GetActiveScene().name);
                PlayRound();
                WaitForDirection();
                Press("space");
            }
            levels.Add(SceneManager.GetActiveScene().name);

            Assert.That(levels.Distinct().Count(), Is.EqualTo(5));
        }
    }

    [Test]
    public void TheLastRoundEndsTheGameAndGoesBackToTheTitleScreen()
    {
        // One level per match gives two rounds, and the second of them ends the game.
        NewMatch(1);
        PlayRound();
        WaitForDirection();
        Press("space");

        PlayRound();
        Assert.That(Text(content + "Header"), Is.EqualTo("GAME OVER"));
        WaitForDirection();
        Assert.That(Text(content + "Direction"), Is.EqualTo("Press Fire to return to menu."));
        Press("space");

        Assert.That(SceneManager.GetActiveScene().name, Is.EqualTo("TitleScreen"));
    }
}
