/*
 * Shows the dictionary by initial letter: Initialize fills the letter grid from the manager's
 * alphabet list, highlights the first letter and loads that letter's words into the word grid.
 * Pressing a letter reaches SelectLetter, which moves the highlight and rebuilds the word grid;
 * pressing a word reaches SelectWord, which fills the word and description labels. Both grids are
 * padded with invisible filler selectors up to whole pages, and a word flagged as newly practiced
 * can report its missions as complete to the server. OnListenPressed plays the selected word
 * through the base class audio helper.
 */
using System.Collections.Generic;
using UnityEngine;

public class DictionaryHUDTabAlphabet : DictionaryHUDTab
{
    /// <summary>
    /// Holds real and filler selectors in creation order, so a selector's position here equals the
    /// index its button passes back.
    /// </summary>
    private     List<DictionaryHUDLetterSelector>   letterList;
    /// <summary>
    /// Index into letterList of the highlighted letter, or -1 when the list is empty.
    /// </summary>
    private     int                                 selectedLetter;

    private     List<DictionaryHUDWordSelector>     wordList;
    /// <summary>
    /// Index into wordList of the selected word; -1 right after the word grid is rebuilt.
    /// </summary>
    private     int                                 selectedWord;
             
    public      UIGrid                              letterGrid;
    public      Object                              letterSelectorPrefab;
             
    public      UIGrid                              wordGrid;
    public      Object                              wordSelectorPrefab;

    public      UILabel                             wordLabel;
    public      UILabel                             wordDescriptionLabel;

    public      UIScrollBar                         scrollBar;
    
    public override void Clear()
    {
    }
    
    public override void Initialize(DictionaryHUDTabSelector tabSelector)
    {
        Clear();
        
        this.tabSelector    = tabSelector;

        SetLetterList(DictionaryManager.Instance.DictionaryAlphabetList);

        // We also initialize the word list with the first letter's words.
        if (DictionaryManager.Instance.DictionaryAlphabetList.Count > 0)
        {
            // SetLetterList highlights letter 0 but loads no words, so the first letter's words
            // are loaded here; with an empty alphabet the word grid is left untouched.
            SetWordList(DictionaryManager.Instance.GetDictionaryByAlphabet(DictionaryManager.Instance.DictionaryAlphabetList[0].ToString()));
        }
    }

    private void InitLetterList()
    {
        // On the first call nothing has been built yet, so the list is only created; later calls
        // destroy every grid child before clearing it.
        if (letterList == null)
        {
            letterList = new List<DictionaryHUDLetterSelector>();
            return;
        }
        
        while (letterGrid.transform.childCount > 0)
        {
            // DestroyImmediate removes the child at once, so childCount drops on each pass and the
            // loop ends; a deferred Destroy would leave the count unchanged within this frame.
            DestroyImmediate(letterGrid.transform.GetChild(0).gameObject);
        }

        letterList.Clear();

        letterGrid.Reposition();
        letterGrid.GetComponent<PageScrollView>().RefreshMe();
    }

    private void SetLetterList(List<char> dictionaryLetterList)
    {
        InitLetterList();

        for (int i = 0; i < dictionaryLetterList.Count; ++i)
        {
            GameObject newSelector = Instantiate(letterSelectorPrefab) as GameObject;
            newSelector.name = i.ToString("000")+"Letter"+dictionaryLetterList[i];
            newSelector.GetComponent<DictionaryHUDLetterSelector>().Initialize(this, dictionaryLetterList[i].ToString(), i, false);
            newSelector.transform.parent = letterGrid.transform;
            newSelector.transform.localScale = new Vector3(1, 1, 1);

            letterList.Add(newSelector.GetComponent<DictionaryHUDLetterSelector>());
        }

        // Pads the grid to whole 13-slot pages: 27 letters give ceil(27/13)*13 - 27 = 39 - 27 = 12
        // fillers, while 26 or 0 letters give none.
        int numExtraSelectors = Mathf.CeilToInt(dictionaryLetterList.Count / 13.0f) * 13 - dictionaryLetterList.Count;
        for (int extraSelectorIndex = 0; extraSelectorIndex < numExtraSelectors; ++extraSelectorIndex)
        {
            GameObject newSelector = Instantiate(letterSelectorPrefab) as GameObject;
            newSelector.name = (dictionaryLetterList.Count+extraSelectorIndex).ToString("000")+"LetterFill";
            // Fillers get an empty letter, the next index and a zero scale, so they hold grid
            // slots without being seen.
            newSelector.GetComponent<DictionaryHUDLetterSelector>().Initialize(this, string.Empty, dictionaryLetterList.Count + extraSelectorIndex, false);
            newSelector.transform.parent = letterGrid.transform;
            newSelector.transform.localScale = new Vector3(0, 0, 0);

            letterList.Add(newSelector.GetComponent<DictionaryHUDLetterSelector>());
        }

        // Fillers count too, so any non-empty alphabet starts with selector 0 highlighted.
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
    
    private void InitWordList()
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

    private void SetWordList(List<DictionaryWord> dictionaryWordList)
    {
        InitWordList();
        
        for (int i = 0; i < dictionaryWordList.Count; ++i)
        {
            // Names sort by this coordinate first: within each block of 16 it is 4 times the block
            // number plus i % 4, e.g. i = 5 gives 1 and i = 17 gives 5, so as strings 001Word0005
            // follows 001Word0001 and precedes 002Word0002, grouping indexes that share i % 4
            // within each block.
            int gridCoordinate = (4 * (i / 16)) + (i % 16) % 4;
            
            GameObject newSelector = Instantiate(wordSelectorPrefab) as GameObject;
            newSelector.name = gridCoordinate.ToString("000") + "Word" + i.ToString("0000");
            newSelector.GetComponent<DictionaryHUDWordSelector>().Initialize(this, dictionaryWordList[i], i, gridCoordinate);
            newSelector.transform.parent = wordGrid.transform;
            newSelector.transform.localScale = new Vector3(1, 1, 1);

            wordList.Add(newSelector.GetComponent<DictionaryHUDWordSelector>());
        }

        // Pads to whole 16-slot pages, e.g. 20 words give 32 - 20 = 12 fillers, each created with
        // a null word.
        int numExtraSelectors = Mathf.CeilToInt(dictionaryWordList.Count / 16.0f) * 16 - dictionaryWordList.Count;
        for (int extraSelectorIndex = 0; extraSelectorIndex < numExtraSelectors; ++extraSelectorIndex)
        {
            int gridCoordinate = (4 * ((dictionaryWordList.Count+extraSelectorIndex) / 16)) + ((dictionaryWordList.Count+extraSelectorIndex) % 16) % 4;
            
            GameObject newSelector = Instantiate(wordSelectorPrefab) as GameObject;
            newSelector.name = gridCoordinate.ToString("000") + "Word" + (dictionaryWordList.Count+extraSelectorIndex).ToString("0000");
            newSelector.GetComponent<DictionaryHUDWordSelector>().Initialize(this, null, dictionaryWordList.Count + extraSelectorIndex, gridCoordinate);
            newSelector.transform.parent = wordGrid.transform;
            newSelector.transform.localScale = new Vector3(0, 0, 0);

            wordList.Add(newSelector.GetComponent<DictionaryHUDWordSelector>());
        }

        wordGrid.hideInactive = false;
        wordGrid.Reposition();
        wordGrid.GetComponent<PageScrollView>().RefreshMe();

        // A rebuilt grid has no selected word, so the labels are emptied to match.
        selectedWord            = -1;
        wordLabel.text          = string.Empty;
        wordDescriptionLabel.text = string.Empty;
    }

    public override void SelectLetter(int letterIndex)
    {
        // Nothing can be selected before Initialize has built the list.
        if (letterList == null) return;
        
        // We deselect the previously selected letter.
        if (selectedLetter >= 0 && selectedLetter < letterList.Count)
        {
            letterList[selectedLetter].SetUnselected();
        }
        
        // We select the new letter.
        if (letterIndex >= 0 && letterIndex < letterList.Count)
        {
            selectedLetter = letterIndex;
            letterList[selectedLetter].SetSelected();
        
            // The word grid is rebuilt only for an index inside the list; an out-of-range index
            // still unhighlights the previous letter.
            SetWordList(DictionaryManager.Instance.GetDictionaryByAlphabet(letterList[selectedLetter].Letter));
        }
    }
    
    public override void SelectWord(int wordIndex, bool newlyPracticed)
    {
        if (wordList == null) return;

        // We deselect the previously selected word.
        if (selectedWord >= 0 && selectedWord < wordList.Count)
        {
            wordList[selectedWord].SetUnselected();
        }
        
        // We select the new word.
        if (wordIndex >= 0 && wordIndex < wordList.Count)
        {
            selectedWord = wordIndex;
        
            wordList[selectedWord].SetSelected();
        
            // Update the word and the word description.
            wordLabel.text = wordList[selectedWord].Word.word;

            // Locked words show their word but replace the description with a localized hint in a
            // lighter color.
            if(wordList[selectedWord].Word.locked == false){
                wordDescriptionLabel.text = wordList[selectedWord].Word.description;
                wordDescriptionLabel.color = new Color(0.5f, 0.46f, 0.36f);
            }else{
                wordDescriptionLabel.text = Localization.instance.Get("Mission_Diary_Find_Word");
                wordDescriptionLabel.color = new Color(0.83f, 0.79f, 0.65f);
            }
            
            // Scrolls the description back to its start for each newly chosen word.
            scrollBar.value           = 0;
        }

        // The mission check below runs only for a word flagged as newly practiced, and uses
        // selectedWord, which is the new word when wordIndex was in range.
        if (newlyPracticed == false) return;
        
        // Check missions this word belongs to.
        // If all practiced, flag the corresponding missions as complete.
        for (int missionIndex = 0; missionIndex < wordList[selectedWord].Word.missionList.Count; missionIndex++)
        {
            List<DictionaryWord> missionWordList = DictionaryManager.Instance.GetDictionaryByMission(wordList[selectedWord].Word.missionList[missionIndex]);
            
            // Find returns null when no word of the mission is unpracticed, so a mission counts as
            // complete when all its words are practiced, and also when it has no words.
            if (missionWordList.Find(x => x.practiced == false) == null)
            {
                // We report mission complete.
                ActivityMission selectedMission = ActivityManager.Instance.GetMissionByMissionId(wordList[selectedWord].Word.missionList[missionIndex]);
                if (selectedMission != null)
                {
                    Server.PostMissionProgress(User.GetPlayerID(), selectedMission.activityId, selectedMission.missionId, -1, 1);
                }
            }
        }
    }
    
    public void OnListenPressed(GameObject AudioButton)
    {
        // Plays audio only for a selected, unlocked word; the button passed in is the one grayed
        // out while the clip loads and plays.
        if (selectedWord >= 0 && selectedWord < wordList.Count && wordList[selectedWord].Word.locked == false)
        {
            PlayWordAudio(wordList[selectedWord].Word, AudioButton);
        }
    }
}
