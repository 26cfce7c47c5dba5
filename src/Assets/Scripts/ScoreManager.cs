/*
 * Builds the round's counters when enabled: one hidden tag icon with an X child for each allowed
 * tag, and one score icon for each possible point. It then updates them as AddPoints and
 * TriggerRobberHit are called. Points are capped at MaxPointsPerRound and tags count up to
 * TagsPerRound. Reaching either starts GameManager's round-end sequence, with robberCaught false
 * for points and true for tags. Each tag also shakes the camera and flashes the tag icons twice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages score UI and triggers round end sequences when either robber gets enough points or the max tags happen
/// </summary>
public class ScoreManager : MonoBehaviour
{
    public GameObject robberScoreIconPrefab;
    public GameObject robberScoreCanvasObject;
    public Color robberScoreColor = Color.yellow;
    public float RobberHitFlashTime = 2f;
    public GameObject RobberHitGameobjectParent;
    public GameObject robberTaggedPrefab;
    public GameManager gameManager;
    public CamShake camShake;

    private int RobberScore = 0;
    private int numTimesRobberHit = 0;

    private List<Image> robberScoreIcons = new List<Image>();
    private List<Image> robberHitIcons = new List<Image>();
    private List<Image> RobberHitXs = new List<Image>();
    private List<Color> startingColors = new List<Color>();

    void OnEnable()
    {
        for (int i = 0; i < GameGlobals.TagsPerRound; i++)
        {
            var g = Instantiate(robberTaggedPrefab);
            g.transform.SetParent(RobberHitGameobjectParent.transform);

            var image = g.GetComponent<Image>();
            // The prefab's own color is saved before the icon is made transparent, and the flash
            // fades back to these colors.
            startingColors.Add(image.color);
            image.color = Color.clear;
            robberHitIcons.Add(image);
            RobberHitXs.Add(g.transform.GetChild(0).GetComponent<Image>());
        }

        for (int i = 0; i < GameGlobals.MaxPointsPerRound; i++)
        {
            var g = Instantiate(robberScoreIconPrefab, robberScoreCanvasObject.transform);
            robberScoreIcons.Add(g.GetComponent<Image>());
        }
    }

    public void AddPoints(int player, int points)
    {
        if (player == 1)
        {
            RobberScore += points;
            // Clamps the score. With MaxPointsPerRound 15, a score of 13 plus 4 points becomes 15
            // rather than 17.
            if (RobberScore >= GameGlobals.MaxPointsPerRound)
            {
                RobberScore = GameGlobals.MaxPointsPerRound;
            }

            // Every icon up to the score is recolored on each call, not only the new ones.
            for (int i = 0; i < RobberScore; i++)
            {
                robberScoreIcons[i].color = robberScoreColor;
            }

            if (RobberScore == GameGlobals.MaxPointsPerRound)
            {
                StartCoroutine(gameManager.TriggerRoundEndSequence(false));
            }
        }
        else
        {
            Debug.Log("WRONG"); // only Robber player gets points, guard catches robber instead
        }
    }

    public void TriggerRobberHit()
    {
        numTimesRobberHit++;
        // The count is raised first, so the first tag enables the X at index 0.
        RobberHitXs[numTimesRobberHit - 1].enabled = true;
        StartCoroutine(FlashRobberHit(numTimesRobberHit));
        camShake.Shake();
        if (numTimesRobberHit == GameGlobals.TagsPerRound)
        {
            StartCoroutine(gameManager.TriggerRoundEndSequence(true));
        }
    }

    public int GetRobberScore()
    {
        return RobberScore;
    }

    IEnumerator FlashRobberHit(int numHit)
    {
        // Four phases of RobberHitFlashTime / 4 each run in the order on, off, on, off. With the
        // default 2 seconds, each phase lasts 0.5 seconds and the icons end transparent.
        yield return StartCoroutine(FlashRobberHitOn(RobberHitFlashTime / 4, startingColors, numHit));
        yield return StartCoroutine(FlashRobberHitOff(RobberHitFlashTime / 4, numHit));
        yield return StartCoroutine(FlashRobberHitOn(RobberHitFlashTime / 4, startingColors, numHit));
        yield return StartCoroutine(FlashRobberHitOff(RobberHitFlashTime / 4, numHit));
    }

    IEnumerator FlashRobberHitOff(float time, int numHit)
    {
        // This local list hides the field of the same name. It holds the icons' current colors,
        // which is where the fade starts.
        var startingColors = new List<Color>();
        foreach (var icon in robberHitIcons)
        {
            startingColors.Add(icon.color);
        }
        var endColor = Color.clear;

        var elapsedTime = 0f;
        while (elapsedTime < time)
        {
            elapsedTime += Time.deltaTime;
            for (int i = 0; i < startingColors.Count; i++)
            {
                // Color.Lerp clamps its fraction to 1, so when elapsedTime overshoots on the last
                // frame the color does not pass the end color.
                robberHitIcons[i].color = Color.Lerp(startingColors[i], endColor, elapsedTime / time);
            }
            // Only the first numHit X marks, one for each tag so far, fade from red.
            for (int i = 0; i < numHit; i++)
            {
                RobberHitXs[i].color = Color.Lerp(Color.red, endColor, elapsedTime / time);
            }
            yield return null;
        }

        for (int i = 0; i < startingColors.Count; i++)
        {
            robberHitIcons[i].color = endColor;
        }
    }

    IEnumerator FlashRobberHitOn(float time, List<Color> endingColors, int numHit)
    {
        var startingColor = Color.clear;

        var elapsedTime = 0f;
        while (elapsedTime < time)
        {
            elapsedTime += Time.deltaTime;
            for (int i = 0; i < endingColors.Count; i++)
            {
                robberHitIcons[i].color = Color.Lerp(startingColor, endingColors[i], elapsedTime / time);
            }
            for (int i = 0; i < numHit; i++)
            {
                RobberHitXs[i].color = Color.Lerp(startingColor, Color.red, elapsedTime / time);
            }
            yield return null;
        }

        for (int i = 0; i < endingColors.Count; i++)
        {
            robberHitIcons[i].color = endingColors[i];
        }
    }
}
