using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HowToPlayButton : MonoBehaviour
{
    public GameObject howToPlayObjects;

    void OnEnable()
    {
        GetComponent<Button>().onClick.AddListener(TransitionToLevel1);
    }

    void TransitionToLevel1()
    {
        howToPlayObjects.SetActive(true);
    }
}
