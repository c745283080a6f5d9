/*
 * Switches the dictionary HUD among three tabs, alphabet, mission and category. Each tab has a
 * content object and a pair of buttons, one normal and one selected. Initialize hands this
 * selector to every tab's DictionaryHUDTab. Each press handler shows its own tab and selected
 * button and shows the normal buttons of the other two.
 */
using UnityEngine;

public class DictionaryHUDTabSelector : MonoBehaviour
{
    public GameObject alphabetTab;
    public GameObject missionTab;
    public GameObject categoryTab;

    /// <summary>
    /// The handlers keep exactly one of each normal/selected pair active.
    /// </summary>
    public GameObject alphabetButton;
    public GameObject alphabetButtonSelected;
    public GameObject missionButton;
    public GameObject missionButtonSelected;
    public GameObject categoryButton;
    public GameObject categoryButtonSelected;

    public DictionaryHUDTabSelector()
    {

    }

    public void Clear()
    {

    }

    /// <summary>
    /// The tabs are initialized in the order alphabet, category, mission.
    /// </summary>
    public void Initialize()
    {
        Clear();

        alphabetTab.GetComponent<DictionaryHUDTab>().Initialize(this);
        categoryTab.GetComponent<DictionaryHUDTab>().Initialize(this);
        missionTab.GetComponent<DictionaryHUDTab>().Initialize(this);
    }

    /// <summary>
    /// Every handler sets all nine objects, so the result does not depend on which tab was shown
    /// before.
    /// </summary>
    void OnAlphabetPressed()
    {
        missionTab.SetActive(false);
        missionButton.SetActive(true);
        missionButtonSelected.SetActive(false);
        alphabetTab.SetActive(true);
        categoryTab.SetActive(false);
        alphabetButton.SetActive(false);
        alphabetButtonSelected.SetActive(true);
        categoryButton.SetActive(true);
        categoryButtonSelected.SetActive(false);
    }

    void OnMissionPressed()
    {
        missionTab.SetActive(true);
        alphabetTab.SetActive(false);
        categoryTab.SetActive(false);
        alphabetButton.SetActive(true);
        alphabetButtonSelected.SetActive(false);
        missionButton.SetActive(false);
        missionButtonSelected.SetActive(true);
        categoryButton.SetActive(true);
        categoryButtonSelected.SetActive(false);
    }

    void OnCategoryPressed()
    {
        missionTab.SetActive(false);
        missionButton.SetActive(true);
        missionButtonSelected.SetActive(false);
        alphabetTab.SetActive(false);
        categoryTab.SetActive(true);
        alphabetButton.SetActive(true);
        alphabetButtonSelected.SetActive(false);
        categoryButton.SetActive(false);
        categoryButtonSelected.SetActive(true);
    }
}
