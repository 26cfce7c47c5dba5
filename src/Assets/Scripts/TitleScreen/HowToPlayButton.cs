/*
 * Makes the attached Button activate howToPlayObjects on click. The listener is added on each
 * enable.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HowToPlayButton : MonoBehaviour
{
    public GameObject howToPlayObjects;

    void OnEnable()
    {
        GetComponent<Button>().onClick.AddListener(ShowHowToPlay);
    }

    void ShowHowToPlay()
    {
        howToPlayObjects.SetActive(true);
    }
}
