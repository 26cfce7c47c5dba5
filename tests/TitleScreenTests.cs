/*
 * Checks the title screen through the shared Play helpers. This covers New Game copying the
 * button's match settings into GameGlobals and zeroing the round and overall scores, the
 * how-to-play panels, gamepads joining as players with keys and control hints following, and the
 * name fields. Hints reads which control hints are active in a fixed order. Keys lists a player's
 * up, left, down, right and fire keys. EndEdit sets a name field's text and raises its end-of-edit
 * event.
 */
using System.Linq;
using NUnit.Framework;
using SinputSystems;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The title screen: new game, how to play, controllers and keys, player names
/// </summary>
public class TitleScreenTests : Play
{
    /// <summary>
    /// The expected bool arrays below follow this order: left keyboard, left controller, right type
    /// 2 keyboard, right type 1 keyboard, right controller.
    /// </summary>
    static readonly string[] hints =
    {
        "LeftType1KeyboardControls", "LeftControllerControls", "RightType2KeyboardControls", "RightType1KeyboardControls", "RightControllerControls"
    };

    static bool[] Hints()
    {
        return hints.Select(h => Engine.Find(h).activeSelf).ToArray();
    }

    static string[] Keys(int player)
    {
        return new[]
        {
            ControllerManager.getPlayerUpKey(player), ControllerManager.getPlayerLeftKey(player), ControllerManager.getPlayerDownKey(player),
            ControllerManager.getPlayerRightKey(player), ControllerManager.getPlayerFireKey(player)
        };
    }

    static void EndEdit(string field, string text)
    {
        var input = Get<TMPro.TMP_InputField>(field);
        input.text = text;
        // Only the end-of-edit event applies the text, so the field's text is set first and the
        // event is raised after it.
        input.onEndEdit.Invoke();
    }

    [Test]
    public void NewGameSetsTheMatchAndLoadsALevel()
    {
        Load("TitleScreen");
        var button = Get<NewGameButton>("NewGameButton");
        button.LevelsPerMatch = 2;
        button.TagsPerRound = 1;
        button.MaxPointsPerRound = 9;
        // Leftover round and overall scores are set first, so the test shows New Game resetting
        // them to zero.
        RoundOverController.roundNumber = 4;
        RoundOverController.Player1OverallScore = 7;
        RoundOverController.Player2OverallScore = 8;

        Click("NewGameButton");
        Engine.Frame();

        Assert.That(new[] { GameGlobals.LevelsPerMatch, GameGlobals.TagsPerRound, GameGlobals.MaxPointsPerRound }, Is.EqualTo(new[] { 2, 1, 9 }));
        Assert.That(new[] { RoundOverController.roundNumber, RoundOverController.Player1OverallScore, RoundOverController.Player2OverallScore }, Is.All.Zero);
        Assert.That(SceneManager.GetActiveScene().name, Does.Match("^Game_[1-5]$"));
    }

    [Test]
    public void HowToPlayShowsOnePanelAtATime()
    {
        Load("TitleScreen");
        Image[] panels = Enumerable.Range(1, 3).Select(i => Get<Image>("HowToPlay/Panel" + i)).ToArray();

        // Each FlipButton click shows the next panel, and a flip past the third closes HowToPlay.
        // Opening it again starts back at panel 1.
        Click("HowToPlayButton");
        Engine.Frame();
        Assert.That(panels.Select(p => p.enabled), Is.EqualTo(new[] { true, false, false }));
        Click("HowToPlay/FlipButton");
        Assert.That(panels.Select(p => p.enabled), Is.EqualTo(new[] { false, true, false }));
        Click("HowToPlay/FlipButton");
        Click("HowToPlay/FlipButton");
        Assert.That(Engine.Find("HowToPlay").activeSelf, Is.False);

        Click("HowToPlayButton");
        Assert.That(panels.Select(p => p.enabled), Is.EqualTo(new[] { true, false, false }));
        Click("HowToPlay/FlipButton");
        Assert.That(panels.Select(p => p.enabled), Is.EqualTo(new[] { false, true, false }));
    }

    [Test]
    public void GamepadsJoinAndKeysFollowTheSides()
    {
        Load("TitleScreen");

        // The first gamepad to press Fire1 becomes player 1 and leaves the keyboard to player 2,
        // whose hint changes to right type 1. A second gamepad then takes player 2, and the
        // controller hint shows instead.
        Press(InputDeviceSlot.gamepad1, "Fire1");
        Assert.That(new[] { ControllerManager.Player1, ControllerManager.Player2 }, Is.EqualTo(new[] { InputDeviceSlot.gamepad1, InputDeviceSlot.keyboard }));
        Assert.That(Hints(), Is.EqualTo(new[] { false, true, false, true, false }));
        Assert.That(Get<AudioSource>("ControllerManager").isPlaying);

        Press(InputDeviceSlot.gamepad2, "Fire1");
        Assert.That(ControllerManager.Player2, Is.EqualTo(InputDeviceSlot.gamepad2));
        Assert.That(Hints(), Is.EqualTo(new[] { false, true, false, false, true }));

        // SwapPlayers exchanges the two players' key sets as well as their device slots.
        Assert.That(Keys(1), Is.EqualTo(new[] { "w", "a", "s", "d", "space" }));
        Assert.That(Keys(2), Is.EqualTo(new[] { "i", "j", "k", "l", "backspace" }));
        InputDeviceSlot player1 = ControllerManager.Player1;
        ControllerManager.SwapPlayers();
        Assert.That(Keys(1), Is.EqualTo(new[] { "i", "j", "k", "l", "backspace" }));
        Assert.That(Keys(2), Is.EqualTo(new[] { "w", "a", "s", "d", "space" }));
        Assert.That(ControllerManager.Player2, Is.EqualTo(player1));

        // Reloading the title screen restores player 1's default keys and lets gamepad 1 join
        // again.
        Load("TitleScreen");
        Assert.That(Keys(1), Is.EqualTo(new[] { "w", "a", "s", "d", "space" }));
        Press(InputDeviceSlot.gamepad1, "Fire1");
        Assert.That(ControllerManager.Player1, Is.EqualTo(InputDeviceSlot.gamepad1));
    }

    [Test]
    public void TheKeyboardAJoinedGamepadAndAThirdOneJoinNobody()
    {
        Load("TitleScreen");

        // Space on the keyboard joins nobody. A gamepad pressing twice joins only once, so player
        // 2 stays on the keyboard until gamepad 4 joins. Gamepad 5 then finds both places taken.
        Press("space");
        Assert.That(ControllerManager.ControllersConnected(), Is.False);
        Press(InputDeviceSlot.gamepad3, "Fire1");
        Press(InputDeviceSlot.gamepad3, "Fire1");
        Assert.That(ControllerManager.Player2, Is.EqualTo(InputDeviceSlot.keyboard));
        Press(InputDeviceSlot.gamepad4, "Fire1");
        Press(InputDeviceSlot.gamepad5, "Fire1");

        Assert.That(new[] { ControllerManager.Player1, ControllerManager.Player2 }, Is.EqualTo(new[] { InputDeviceSlot.gamepad3, InputDeviceSlot.gamepad4 }));
        Assert.That(Hints(), Is.EqualTo(new[] { false, true, false, false, true }));
    }

    [Test]
    public void NamesAreTrimmedWhenTheEditEnds()
    {
        Load("TitleScreen");

        // Leading and trailing spaces are removed when the edit ends.
        EndEdit("Player1Name", "  Ann ");
        EndEdit("Player2Name", " Bob");

        Assert.That(new[] { ControllerManager.player1Name, ControllerManager.player2Name }, Is.EqualTo(new[] { "Ann", "Bob" }));
    }

    [Test]
    public void EmptyOrBlankNamesGiveTheDefaults()
    {
        Load("TitleScreen");

        // Empty or all-blank text gives the default names "Player 1" and "Player 2".
        EndEdit("Player1Name", string.Empty);
        EndEdit("Player2Name", "   ");

        Assert.That(new[] { ControllerManager.player1Name, ControllerManager.player2Name }, Is.EqualTo(new[] { "Player 1", "Player 2" }));
    }
}
