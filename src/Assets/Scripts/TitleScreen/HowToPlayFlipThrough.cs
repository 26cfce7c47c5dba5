/*
 * Steps through howToPlayPanels one click at a time by toggling each panel's Image, and shows only
 * the first panel whenever enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class HowToPlayFlipThrough : MonoBehaviour
{
    public GameObject[] howToPlayPanels;

    private int current = 0;
    private Button button;

    private void Start()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(FlipToNext);
    }

    private void OnEnable()
    {
        foreach (var panel in howToPlayPanels)
        {
            panel.GetComponent<Image>().enabled = false;
        }
        howToPlayPanels[0].GetComponent<Image>().enabled = true;
    }

    void FlipToNext()
    {
        howToPlayPanels[current].GetComponent<Image>().enabled = false;

        current++;
        
        if (current < howToPlayPanels.Length)
        {
            howToPlayPanels[current].GetComponent<Image>().enabled = true;
        }
        else
        {
            // Past the last panel, the index returns to 0 and the parent is hidden, so reopening
            // starts from the first panel again.
            current = 0;
            transform.parent.gameObject.SetActive(false);
        }
    }
}
