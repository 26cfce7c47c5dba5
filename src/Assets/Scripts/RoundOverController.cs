/*
 * Runs the end-of-round screen. Start caches the text and grid children and hides the panel.
 * RunRoundOverSequence shows the headers, counts the robber's points into the robber's grid one
 * tick at a time, then waits for fire and loads the next scene. Match progress is kept in static
 * fields, which survive scene loads, so each reloaded scene rebuilds both grids from the overall
 * totals. Odd rounds credit player 1 and even rounds credit player 2. After an odd round the
 * players swap and the same level reloads. After an even round a new level is picked. After round
 * LevelsPerMatch * 2 the title screen loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class RoundOverController : MonoBehaviour
{
    public GameObject robberPointPrefab;
    public AudioClip pointTickSound;
    public AudioClip sequenceDoneSound;

    private AudioSource audioSource;
    private TextMeshProUGUI headerText;
    private TextMeshProUGUI reasonText;
    private TextMeshProUGUI directionText;
    private TextMeshProUGUI player1NameText;
    private TextMeshProUGUI player2NameText;
    private GameObject player1PointsGrid;
    private GameObject player2PointsGrid;
    private TextMeshProUGUI player1ScoreText;
    private TextMeshProUGUI player2ScoreText;
    /// <summary>
    /// Counts finished rounds across scene loads. NewGameButton resets this and the other statics
    /// when a match starts.
    /// </summary>
    public static int roundNumber = 0;
    public static int Player1OverallScore = 0;
    public static int Player2OverallScore = 0;

    /// <summary>
    /// Level numbers already finished in this match, parsed from scene names of the form Game_N.
    /// </summary>
    public static List<int> levelsPlayed = new List<int>();

    private void Start()
    {
        headerText = transform.Find("Background/Content/Header").GetComponent<TextMeshProUGUI>();
        reasonText = transform.Find("Background/Content/RoundOverReason").GetComponent<TextMeshProUGUI>();
        directionText = transform.Find("Background/Content/Direction").GetComponent<TextMeshProUGUI>();
        player1ScoreText = transform.Find("Background/Content/Scores/Player1Score/ScoreText").GetComponent<TextMeshProUGUI>();
        player2ScoreText = transform.Find("Background/Content/Scores/Player2Score/ScoreText").GetComponent<TextMeshProUGUI>();
        player1PointsGrid = transform.Find("Background/Content/Scores/Player1Score/ScoreGrid").gameObject;
        player2PointsGrid = transform.Find("Background/Content/Scores/Player2Score/ScoreGrid").gameObject;
        player1NameText = transform.Find("Background/Content/Scores/Player1Score/Header").GetComponent<TextMeshProUGUI>();
        player2NameText = transform.Find("Background/Content/Scores/Player2Score/Header").GetComponent<TextMeshProUGUI>();

        // The panel is hidden only after its children are cached, and it stays hidden until
        // something activates it.
        gameObject.SetActive(false);
        audioSource = GetComponent<AudioSource>();
    }

    public IEnumerator RunRoundOverSequence(bool robberCaught, int robberScore)
    {
        // The counter is raised first, so the first round ends as round 1, an odd round credited
        // to player 1.
        roundNumber++;

        SetText(robberCaught, (roundNumber % 2) == 1, robberScore);

        yield return new WaitForSeconds(1);

        Transform gridToAddTo;
        TextMeshProUGUI textToAddTo;

        if ((roundNumber % 2) == 1)
        {
            gridToAddTo = player1PointsGrid.transform;
            textToAddTo = player1ScoreText;
        }
        else
        {
            gridToAddTo = player2PointsGrid.transform;
            textToAddTo = player2ScoreText;
        }

        float eachTickDurationSeconds = 0.2f;

        audioSource.clip = pointTickSound;

        // Each tick adds one icon and raises the on-screen score by one. With robberScore 4 this
        // takes four ticks, about 0.8 seconds.
        for (int i = 0; i < robberScore; i++)
        {
            AddPointIconToGrid(gridToAddTo, textToAddTo);
            audioSource.Play();

            yield return new WaitForSeconds(eachTickDurationSeconds);
        }

        // The static total is raised only after the ticks, because SetText already drew the
        // earlier totals and the ticks added this round's points on top.
        if ((roundNumber % 2) == 1)
        {
            Player1OverallScore += robberScore;
        }
        else
        {
            Player2OverallScore += robberScore;
        }

        audioSource.clip = sequenceDoneSound;
        audioSource.Play();

        // With LevelsPerMatch 3, the match ends on round 6.
        if (roundNumber == GameGlobals.LevelsPerMatch * 2)
        {
            directionText.text = "Press Fire to return to menu.";
        }
        else if ((roundNumber % 2) == 1)
        {
            directionText.text = "Press Fire to switch sides.";
        }
        else
        {
            directionText.text = "Press Fire for next level";
        }

        yield return StartCoroutine(waitForFireInput());
        if (roundNumber == GameGlobals.LevelsPerMatch * 2)
        {
            SceneManager.LoadScene("TitleScreen");
        }
        else if ((roundNumber % 2) == 1)
        {
            // After an odd round the sides swap and the same level replays, so both players take
            // each role on it.
            ControllerManager.SwapPlayers();
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
        else
        {
            ControllerManager.SwapPlayers();
            string lastLevelName = SceneManager.GetActiveScene().name;
            // This strips the Game_ prefix. int.Parse throws if the rest of the scene name is not
            // a number.
            lastLevelName = lastLevelName.Replace("Game_", string.Empty);
            var lastLevelNumber = int.Parse(lastLevelName);
            levelsPlayed.Add(lastLevelNumber);

            int next = -1;
            while (next == -1)
            {
                // Random.Range with ints excludes its upper bound, so candidates are levels 1 to
                // 5. It keeps redrawing until the pick is not in levelsPlayed.
                var i = Random.Range(1, 6);
                if (!levelsPlayed.Contains(i))
                    next = i;
            }
            SceneManager.LoadScene("Game_" + next);
        }
    }

    IEnumerator waitForFireInput()
    {
        while (true)
        {
            var fired = false;
            if (ControllerManager.ControllersConnected())
            {
                // Either fire button on player 1's controller advances, or space or backspace on
                // the keyboard.
                fired = Sinput.GetButton("Fire1", ControllerManager.Player1) || Sinput.GetButton("Fire2", ControllerManager.Player1);
            }
            else
            {
                fired = Input.GetKeyDown("space") || Input.GetKeyDown("backspace");
            }

            if (fired)
            {
                break;
            }
            yield return null;
        }
    }

    private void SetText(bool robberCaught, bool player1IsRobber, int robberScore)
    {
        player1NameText.text = ControllerManager.player1Name;
        player2NameText.text = ControllerManager.player2Name;
        var TOTAL_ROUNDS_IN_MATCH = GameGlobals.LevelsPerMatch * 2;
        if (roundNumber != TOTAL_ROUNDS_IN_MATCH)
        {
            headerText.text = "ROUND " + roundNumber + "/" + TOTAL_ROUNDS_IN_MATCH + " OVER";
        }
        else
        {
            headerText.text = "GAME OVER";
        }

        if (robberCaught)
        {
            var s = "Robber Tagged " + GameGlobals.TagsPerRound + " times!";
            if (GameGlobals.TagsPerRound == 1)
            {
                s = "Robber Tagged!";
            }
            reasonText.text = s;
        }
        else
        {
            reasonText.text = "Robber Stole " + GameGlobals.MaxPointsPerRound + " Points!";
        }

        // This rebuilds both grids from the overall totals, because a reloaded scene starts with
        // empty grids. Each icon also raises the matching score text by one.
        for (int i = 0; i < Player1OverallScore; i++)
        {
            AddPointIconToGrid(player1PointsGrid.transform,player1ScoreText);
        }
        for (int i = 0; i < Player2OverallScore; i++)
        {
            AddPointIconToGrid(player2PointsGrid.transform,player2ScoreText);
        }
        directionText.text = string.Empty;
    }

    private void AddPointIconToGrid(Transform gridTransform, TextMeshProUGUI scoreText)
    {
        GameObject g = Instantiate(robberPointPrefab);
        g.GetComponent<Image>().color = Color.yellow;
        g.transform.SetParent(gridTransform);
        // The count on screen is kept only in the text, so the text must hold an integer before
        // the first icon is added.
        var score = int.Parse(scoreText.text);
        score++;
        scoreText.text = score.ToString();
    }
}
