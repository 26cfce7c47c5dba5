using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialController : MonoBehaviour
{
    public Button nextButton;
    public TextMeshProUGUI tutorialText;
    public GameObject BoxSpawner;
    public GameObject RobberPlayer;
    public GameObject GuardPlayer;

    /// <summary>
    /// Indexed by currentState. States 0 to 7 show a text, and state 8 leaves the scene.
    /// </summary>
    private string[] TutorialTexts =
    {
        "Control the robber with the WASD keys or control pad.",
        "The robber is invisible, but still casts shadows. Press 'space' or 'A' to temporarily reveal your position.",
        "The robber's goal is to retrieve the cashboxes and bring them to the return area.",
        "The boxes slow your movement: more if the cashbox is bigger and worth more.",
        "Press 'space' or 'A' on a controller while carrying a box to drop it.",
        "Control the guard with the WASD keys or the control pad.",
        "The guard's goal is to tag the robber 3 times before cashboxes can be stolen. Press 'space' or 'A' to tag the robber.",
        "The robber is not permitted to enter the orange 'robber safe area'."
    };

    /// <summary>
    /// Starts before the first text; the first advance shows index 0.
    /// </summary>
    private int currentState = -1;

    void Update()
    {
        // The return key, the Cancel button and the on-screen button each advance one step.
        if (Input.GetKeyDown("return"))
        {
            GoToNextState();
        }
        else if (Sinput.GetButtonDown("Cancel"))
        {
            GoToNextState();
        }
    }

    private void OnEnable()
    {
        nextButton.onClick.AddListener(GoToNextState);
        if (ControllerManager.ControllersConnected())
        {
            // Wider button to fit the controller label.
            nextButton.GetComponent<RectTransform>().sizeDelta = new Vector2(250, 100);
            nextButton.GetComponentInChildren<TextMeshProUGUI>().text = "Press B For Next";
        }
    }

    void GoToNextState()
    {
        currentState++;

        // Only states that change the scene have branches; the others only change the text.
        if (currentState == 1)
        { // cloak explanation
            RobberPlayer.GetComponentInChildren<PlayerCloaking>().enabled = true;
            BoxSpawner.SetActive(true);
            BoxSpawner.GetComponent<BaggageSpawner>().enabled = false;
        }
        else if (currentState == 2)
        {
            BoxSpawner.GetComponent<BaggageSpawner>().enabled = true;
            BoxSpawner.GetComponent<BaggageSpawner>().spawnBagImmediately();
        }
        else if (currentState == 5)
        {
            // The robber is hidden before the guard appears. Players are swapped as between real
            // rounds.
            RobberPlayer.SetActive(false);
            RobberPlayer.GetComponent<PlayerCloaking>().RevealImmediatePermanant();
            GuardPlayer.SetActive(true);
            ControllerManager.SwapPlayers();
        }
        else if (currentState == 6)
        {
            RobberPlayer.SetActive(true);
            // The robber stays visible, with movement and cloaking off, as a still target for the
            // guard to tag.
            RobberPlayer.transform.position = Vector3.left * 2; // move robber away from walls
            RobberPlayer.GetComponent<PlayerControl>().enabled = false;
            RobberPlayer.GetComponent<PlayerCloaking>().RevealImmediatePermanant();
            RobberPlayer.GetComponent<PlayerCloaking>().enabled = false;
        }
        else if (currentState == 7)
        {
            nextButton.GetComponentInChildren<TextMeshProUGUI>().text = "Main Menu";
        }
        else if (currentState == 8)
        {
            SceneManager.LoadScene("TitleScreen");
            // Returns before TutorialTexts[8], which is past the end of the array.
            return;
        }

        tutorialText.text = TutorialTexts[currentState];
    }
}
