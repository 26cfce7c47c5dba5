/*
 * Plays the tutorial scene end to end, starting from the title screen, and checks the scene state
 * after each step. It moves the tutorial forward with key presses, a gamepad slot and one direct
 * button click. Each tutorial text shown is added to a set, so the final count of eight proves
 * that all eight recorded steps showed different texts. Pressing return on the last step must make
 * the title screen active again.
 */
using System.Collections.Generic;
using NUnit.Framework;
using SinputSystems;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The tutorial
/// </summary>
public class TutorialTests : Play
{
    [Test]
    public void TheTutorialStepsThroughItsTextsToTheTitleScreen()
    {
        Load("TitleScreen");
        Press(InputDeviceSlot.gamepad6, "Fire1");
        Load("Tutorial");
        var tutorial = Get<TutorialController>("TutorialController");
        GameObject robber = Engine.Find("Robber");
        GameObject guard = Engine.Find("Guard");
        var texts = new HashSet<string>();
        Assert.That(Text("Canvas/NextButton/Text"), Is.EqualTo("Press B For Next"));

        Press("return");
        texts.Add(tutorial.tutorialText.text);
        // The second step is reached by invoking the button's click handler rather than by a key
        // press.
        tutorial.nextButton.onClick.Invoke();
        texts.Add(tutorial.tutorialText.text);
        Assert.That(robber.GetComponent<PlayerCloaking>().enabled && Engine.Find("BoxSpawner").activeSelf);
        Engine.Run(2.1f);
        Assert.That(Get<SpriteRenderer>("Robber/BodySprite").color, Is.EqualTo(Color.clear));

        Press(InputDeviceSlot.gamepad6, "Cancel");
        texts.Add(tutorial.tutorialText.text);
        Assert.That(Bag("BoxSpawner"), Is.Not.Null);

        // Player 1's up key is captured before the three steps, so the later check can show that
        // player 2 now uses that same key.
        string robberUp = ControllerManager.getPlayerUpKey(1);
        for (int step = 3; step <= 5; step++)
        {
            Press("return");
            texts.Add(tutorial.tutorialText.text);
        }
        Assert.That(guard.activeSelf && !robber.activeSelf);
        Assert.That(guard.transform.position, Is.EqualTo(robber.transform.position));
        Assert.That(ControllerManager.getPlayerUpKey(2), Is.EqualTo(robberUp));

        Press("return");
        texts.Add(tutorial.tutorialText.text);
        Engine.Run(2);
        Assert.That(robber.activeSelf && !robber.GetComponent<PlayerControl>().enabled);
        Assert.That(Get<SpriteRenderer>("Robber/BodySprite").color.a, Is.EqualTo(1));

        Press("return");
        texts.Add(tutorial.tutorialText.text);
        Assert.That(Text("Canvas/NextButton/Text"), Is.EqualTo("Main Menu"));
        Assert.That(texts, Has.Count.EqualTo(8));
        Press("return");
        Assert.That(SceneManager.GetActiveScene().name, Is.EqualTo("TitleScreen"));
    }
}
