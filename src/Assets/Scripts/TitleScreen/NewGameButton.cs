/*
 * On click, starts a new match: resets RoundOverController's match statics, copies this button's
 * settings into GameGlobals, then loads a random level.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NewGameButton : MonoBehaviour
{
    public int LevelsPerMatch = 3;
    public int TagsPerRound = 3;
    public int MaxPointsPerRound = 15;

    void OnEnable()
    {
        GetComponent<Button>().onClick.AddListener(TransitionToLevel1);
    }

    void TransitionToLevel1()
    {
        RoundOverController.Player1OverallScore = 0;
        RoundOverController.Player2OverallScore = 0;
        RoundOverController.roundNumber = 0;
        RoundOverController.levelsPlayed.Clear();
        GameGlobals.LevelsPerMatch = LevelsPerMatch;
        GameGlobals.TagsPerRound = TagsPerRound;
        GameGlobals.MaxPointsPerRound = MaxPointsPerRound;
        // The int Random.Range excludes 6, so this loads one of Game_1 to Game_5.
        var i = Random.Range(1, 6);
        SceneManager.LoadScene("Game_" + i);
    }
}
