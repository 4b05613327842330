/*
 * Opens and closes a tutorial panel whose pages are shown or hidden by index from UI buttons.
 */
using UnityEngine;

public class TutorialMenu : MonoBehaviour
{
    public GameObject TutorialPanel;
    public GameObject[] Pages;

    /// <summary>
    /// The index comes from the button that calls this; an index outside Pages throws.
    /// </summary>
    public void NextPage(int index)
    {
        Pages[index].SetActive(true);
    }

    public void PrevPage(int index)
    {
        Pages[index].SetActive(false);
    }

    /// <summary>
    /// Always opens on the first page.
    /// </summary>
    public void OnTutorialPanel()
    {
        TutorialPanel.SetActive(true);
        Pages[0].SetActive(true);
    }

    public void CloseTutorialPanel()
    {
        // Every page is hidden so the next opening starts only from page 0.
        for (int x = 0; x < Pages.Length; x++)
        {
            Pages[x].SetActive(false);
        }
        TutorialPanel.SetActive(false);
    }
}
