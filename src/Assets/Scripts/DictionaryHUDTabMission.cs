/*
 * Runs the mission tab of the dictionary HUD: a paged grid of mission-number selectors and a paged
 * grid of word selectors, both rebuilt from prefabs each time. Initialize fills the mission grid
 * from DictionaryManager's mission list and shows the first mission's words. SelectLetter rebuilds
 * the word grid for the chosen mission. SelectWord shows the chosen word and, when it was just
 * practiced, reports each mission whose words are now all practiced. Word selectors call back into
 * SelectWord with the index they were given, so that index must match their position in wordList.
 */
using UnityEngine;
using System.Collections.Generic;

public class DictionaryHUDTabMission : DictionaryHUDTab
{
    /// <summary>
    /// One selector per mission plus invisible fillers; selectedLetter indexes it and is -1 when
    /// the list is empty.
    /// </summary>
    List<DictionaryHUDLetterSelector> letterList;
    int selectedLetter;

    List<DictionaryHUDWordSelector> wordList;
    int selectedWord;

    public UIGrid letterGrid;
    public Object letterSelectorPrefab;
    public UIGrid wordGrid;
    public Object wordSelectorPrefab;
    public UILabel wordLabel;
    public UILabel wordDescriptionLabel;
    public UIScrollBar scrollBar;

    public DictionaryHUDTabMission()
    {

    }

    public override void Clear()
    {

    }

    public override void Initialize(DictionaryHUDTabSelector tabSelector)
    {
        Clear();

        this.tabSelector = tabSelector;

        SetLetterList(DictionaryManager.Instance.DictionaryMissionList);
        // With no missions SetWordList never runs, so wordList stays null and SelectWord and
        // OnListenPressed return early.
        if (DictionaryManager.Instance.DictionaryMissionList.Count > 0)
        {
            SetWordList(DictionaryManager.Instance.GetDictionaryByMission(DictionaryManager.Instance.DictionaryMissionList[0]));
        }
    }

    /// <summary>
    /// The first call only creates the list, since no selectors exist yet. Later calls destroy
    /// every grid child, fillers included. DestroyImmediate is needed because a deferred Destroy
    /// would leave childCount unchanged and the loop would never end.
    /// </summary>
    void InitLetterList()
    {
        if (letterList == null)
        {
            letterList = new List<DictionaryHUDLetterSelector>();
            return;
        }
        while (letterGrid.transform.childCount > 0)
        {
            DestroyImmediate(letterGrid.transform.GetChild(0).gameObject);
        }
        letterList.Clear();
        // Repositioning and refreshing here lets the grid and page view settle on the empty state
        // before the refill.
        letterGrid.Reposition();
        letterGrid.GetComponent<PageScrollView>().RefreshMe();
    }

    void SetLetterList(List<int> dictionaryLetterList)
    {
        InitLetterList();

        for (int i = 0; i < dictionaryLetterList.Count; i++)
        {
            GameObject letter = Instantiate(letterSelectorPrefab) as GameObject;
            // The zero-padded index prefix keeps names in creation order when sorted as text, e.g.
            // index 2 for mission 7 gives "002Letter7".
            letter.name = i.ToString("000") + "Letter" + dictionaryLetterList[i];
            // The mission id travels as the label text; SelectLetter reads it back with int.Parse.
            letter.GetComponent<DictionaryHUDLetterSelector>().Initialize (this, dictionaryLetterList[i].ToString(), i, false);
            letter.transform.parent = letterGrid.transform;
            letter.transform.localScale = new Vector3(1, 1, 1);
            letterList.Add(letter.GetComponent<DictionaryHUDLetterSelector>());
        }

        // Pads the count up to the next multiple of 13. For example, 15 missions give
        // ceil(15/13)*13 - 15 = 11 fillers, 13 give 0, and 0 give 0.
        int filler = Mathf.CeilToInt((float)dictionaryLetterList.Count / 13f) * 13 - dictionaryLetterList.Count;
        for (int i = 0; i < filler; i++)
        {
            GameObject letter = Instantiate(letterSelectorPrefab) as GameObject;
            letter.name = (dictionaryLetterList.Count + i).ToString("000") + "LetterFill";
            letter.GetComponent<DictionaryHUDLetterSelector>().Initialize(this, string.Empty , dictionaryLetterList.Count + i, false);
            letter.transform.parent = letterGrid.transform;
            // Zero scale hides a filler while it still takes a grid slot; setting hideInactive to
            // false below likewise keeps slots in place.
            letter.transform.localScale = new Vector3(0, 0, 0);
            letterList.Add(letter.GetComponent<DictionaryHUDLetterSelector>());
        }

        // The list is non-empty whenever there is at least one mission, because fillers are only
        // added to a partly filled block.
        if (letterList.Count > 0)
        {
            selectedLetter = 0;
            letterList[selectedLetter].SetSelected();
        }
        else
        {
            selectedLetter = -1;
        }

        letterGrid.hideInactive = false;
        letterGrid.Reposition();
        letterGrid.GetComponent<PageScrollView>().RefreshMe();
    }

    void InitWordList()
    {
        if (wordList == null)
        {
            wordList = new List<DictionaryHUDWordSelector>();
            return;
        }
        while (wordGrid.transform.childCount > 0)
        {
            DestroyImmediate(wordGrid.transform.GetChild(0).gameObject);
        }
        wordList.Clear();
        wordGrid.Reposition();
        wordGrid.GetComponent<PageScrollView>().RefreshMe();
    }

    void SetWordList(List<DictionaryWord> dictionaryWordList)
    {
        InitWordList();

        for (int i = 0; i < dictionaryWordList.Count; i++)
        {
            // i % 16 % 4 equals i % 4, so pos is the column within a 4-wide block and the block
            // number times 4. For example, i=5 gives 1, i=16 gives 4 and i=21 gives 5. The word
            // selector uses pos only for its mirroring.
            int pos = 4 * (i / 16) + i % 16 % 4;
            GameObject wordObject = Instantiate(wordSelectorPrefab) as GameObject;
            wordObject.name = pos.ToString("000") + "Word" + i.ToString("0000");
            wordObject.GetComponent<DictionaryHUDWordSelector>().Initialize(this, dictionaryWordList[i], i, pos);
            wordObject.transform.parent = wordGrid.transform;
            wordObject.transform.localScale = new Vector3(1,1,1);
            wordList.Add(wordObject.GetComponent<DictionaryHUDWordSelector>());
        }

        // Pads to a multiple of 16 words. For example, 20 words give 32 - 20 = 12 fillers.
        int filler = Mathf.CeilToInt((float)dictionaryWordList.Count / 16f) * 16 - dictionaryWordList.Count;
        for (int i = 0; i < filler; i++)
        {
            int pos = 4 * ((dictionaryWordList.Count + i) / 16) + (dictionaryWordList.Count + i) % 16 % 4;
            GameObject wordObject = Instantiate(wordSelectorPrefab) as GameObject;
            wordObject.name = pos.ToString("000") + "Word" + (dictionaryWordList.Count + i).ToString("0000");
            // Fillers get a null word, so the selector's Initialize stores only the index and
            // leaves the prefab visuals as they are.
            wordObject.GetComponent<DictionaryHUDWordSelector>().Initialize(this, null, dictionaryWordList.Count + i, pos);
            wordObject.transform.parent = wordGrid.transform;
            wordObject.transform.localScale = new Vector3(0, 0, 0);
            wordList.Add(wordObject.GetComponent<DictionaryHUDWordSelector>());
        }
        wordGrid.hideInactive = false;
        wordGrid.Reposition();
        wordGrid.GetComponent<PageScrollView>().RefreshMe();

        // The old selection index no longer refers to the rebuilt list, so selection and labels
        // are cleared.
        selectedWord = -1;
        wordLabel.text = string.Empty;
        wordDescriptionLabel.text = string.Empty;
    }

    /// <summary>
    /// Unselects the previous mission first. An out-of-range index leaves nothing selected and
    /// keeps the current word grid.
    /// </summary>
    public override void SelectLetter(int letterIndex)
    {
        if (letterList == null)
        {
            return;
        }
        if (selectedLetter >= 0 && selectedLetter < letterList.Count)
        {
            letterList[selectedLetter].SetUnselected();
        }
        if (letterIndex >= 0 && letterIndex < letterList.Count)
        {
            selectedLetter = letterIndex;
            letterList[selectedLetter].SetSelected();
            // The selector's label holds the mission id given in SetLetterList, parsed back to
            // fetch that mission's words.
            SetWordList(DictionaryManager.Instance.GetDictionaryByMission(int.Parse(letterList[selectedLetter].Letter)));
        }
    }

    public override void SelectWord(int wordIndex, bool newlyPracticed)
    {
        if (wordList == null)
        {
            return;
        }
        if (selectedWord >= 0 && selectedWord < wordList.Count)
        {
            wordList[selectedWord].SetUnselected();
        }
        if (wordIndex >= 0 && wordIndex < wordList.Count)
        {
            selectedWord = wordIndex;
            wordList[selectedWord].SetSelected();
            wordLabel.text = wordList[selectedWord].Word.word;
            if (!wordList[selectedWord].Word.locked)
            {
                wordDescriptionLabel.text = wordList[selectedWord].Word.description;
                // Unlocked words show their description in the same brown as a found tile's text;
                // locked words show a localized hint in the pale not-found color.
                wordDescriptionLabel.color = new Color(0.5f, 0.46f, 0.36f);
            }
            else
            {
                wordDescriptionLabel.text = Localization.instance.Get("Mission_Diary_Find_Word");
                wordDescriptionLabel.color = new Color(0.83f, 0.79f, 0.65f);
            }
            // Resets the description scroll bar to its start for the newly shown text.
            scrollBar.value = 0;
        }
        // newlyPracticed is true only on the press that first marks a word practiced, so the
        // mission check below runs once per word.
        if (!newlyPracticed)
        {
            return;
        }
        // For each mission that lists this word, Find returns null when no word of that mission is
        // unpracticed, meaning all are practiced. That mission's progress is then posted to the
        // server if ActivityManager knows it.
        for (int i = 0; i < wordList[selectedWord].Word.missionList.Count; i++)
        {
            List<DictionaryWord> listDictionary = DictionaryManager.Instance.GetDictionaryByMission(wordList[selectedWord].Word.missionList[i]);

            if (listDictionary.Find(x => !x.practiced) == null)
            {
                ActivityMission mission = ActivityManager.Instance.GetMissionByMissionId(wordList[selectedWord].Word.missionList[i]);
                if (mission != null)
                {
                    Server.PostMissionProgress(User.GetPlayerID(), mission.activityId, mission.missionId, -1, 1, -1, string.Empty, 0, 0, false);
                }
            }
        }
    }

    /// <summary>
    /// Audio plays only for a selected, in-range word that is unlocked.
    /// </summary>
    public void OnListenPressed(GameObject AudioButton)
    {
        if (wordList != null && selectedWord >= 0 && selectedWord < wordList.Count && !wordList[selectedWord].Word.locked)
        {
            PlayWordAudio(wordList[selectedWord].Word, AudioButton);
        }
    }
}
