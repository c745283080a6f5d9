/*
 * Shows the dictionary by category in two sections that replace each other: the category section
 * lists every category from the manager, and choosing one hides it, shows the word section with
 * that category's words and clears any previous word choice. OnEnable and OnBackPressed both
 * switch back to the category section, leaving the last word list built until the next category is
 * chosen. Word selection, the locked-word hint, the mission completion report and audio playback
 * follow the same steps as in the alphabet tab, and both grids are padded with invisible fillers
 * to whole pages.
 */
using System.Collections.Generic;
using UnityEngine;

public class DictionaryHUDTabCategory : DictionaryHUDTab
{
    public GameObject                           categorySection;
    public GameObject                           wordSection;
    
    private     List<DictionaryHUDCategorySelector> categoryList;
    private     int                                 selectedCategory;
    
    private     List<DictionaryHUDWordSelector>     wordList;
    private     int                                 selectedWord;
             
    public      UIGrid                              categoryGrid;
    public      Object                              categorySelectorPrefab;
             
    public      UIGrid                              wordGrid;
    public      Object                              wordSelectorPrefab;

    public      UILabel                             categoryLabel;
    public      UILabel                             wordLabel;
    public      UILabel                             wordDescriptionLabel;

    public      UIScrollBar                         scrollBar;
    
    /// <summary>
    /// Runs each time the tab becomes active, so reopening it always starts at the category list.
    /// </summary>
    public void OnEnable()
    {
        categorySection.SetActive(true);
        wordSection.SetActive(false);
    }
    
    public override void Clear()
    {
    }
    
    public override void Initialize(DictionaryHUDTabSelector tabSelector)
    {
        Clear();
        
        this.tabSelector    = tabSelector;
        
        categorySection.SetActive(true);
        wordSection.SetActive(false);

        SetCategoryList(DictionaryManager.Instance.DictionaryCategoryList);
    }

    /// <summary>
    /// The first call only creates the list; later calls destroy every grid child at once with
    /// DestroyImmediate, which also lets the childCount loop end.
    /// </summary>
    private void InitCategoryList()
    {
        if (categoryList == null)
        {
            categoryList = new List<DictionaryHUDCategorySelector>();
            return;
        }
        
        while (categoryGrid.transform.childCount > 0)
        {
            DestroyImmediate(categoryGrid.transform.GetChild(0).gameObject);
        }

        categoryList.Clear();

        categoryGrid.Reposition();
        categoryGrid.GetComponent<PageScrollView>().RefreshMe();
    }

    private void SetCategoryList(List<string> dictionaryCategoryList)
    {
        InitCategoryList();

        for (int i = 0; i < dictionaryCategoryList.Count; ++i)
        {
            // Category names sort by this coordinate: each block of 24 adds 4, plus i % 4 within
            // the block, e.g. i = 30 gives 4 * 1 + 6 % 4 = 6, so its selector is named
            // 006Category0030.
            int gridCoordinate = (4 * (i / 24)) + (i % 24) % 4;

            GameObject newSelector = Instantiate(categorySelectorPrefab) as GameObject;
            newSelector.name = gridCoordinate.ToString("000") + "Category" + i.ToString("0000");
            newSelector.GetComponent<DictionaryHUDCategorySelector>().Initialize(this, dictionaryCategoryList[i], i, gridCoordinate);
            newSelector.transform.parent = categoryGrid.transform;
            newSelector.transform.localScale = new Vector3(1, 1, 1);

            categoryList.Add(newSelector.GetComponent<DictionaryHUDCategorySelector>());
        }

        // Pads to whole 24-slot pages: 25 categories give 48 - 25 = 23 fillers, each with an empty
        // category, the next index and zero scale so it takes a slot without showing.
        int numExtraSelectors = Mathf.CeilToInt(dictionaryCategoryList.Count / 24.0f) * 24 - dictionaryCategoryList.Count;
        for (int extraSelectorIndex = 0; extraSelectorIndex < numExtraSelectors; ++extraSelectorIndex)
        {
            int gridCoordinate = (4 * ((dictionaryCategoryList.Count+extraSelectorIndex) / 24)) + ((dictionaryCategoryList.Count+extraSelectorIndex) % 24) % 4;

            GameObject newSelector = Instantiate(categorySelectorPrefab) as GameObject;
            newSelector.name = gridCoordinate.ToString("000") + "Category" + (dictionaryCategoryList.Count+extraSelectorIndex).ToString("0000");
            newSelector.GetComponent<DictionaryHUDCategorySelector>().Initialize(this, string.Empty, dictionaryCategoryList.Count + extraSelectorIndex, gridCoordinate);
            newSelector.transform.parent = categoryGrid.transform;
            newSelector.transform.localScale = new Vector3(0, 0, 0);

            categoryList.Add(newSelector.GetComponent<DictionaryHUDCategorySelector>());
        }

        // Unlike the alphabet tab, no selector is highlighted here; selectedCategory only records
        // the starting index, or -1 when there are no selectors.
        if (categoryList.Count > 0)
        {
            selectedCategory = 0;
        }
        else
        {
            selectedCategory = -1;
        }
        
        // hideInactive is off so every child keeps its slot when the grid lays out again.
        categoryGrid.hideInactive = false;
        categoryGrid.Reposition();
        categoryGrid.GetComponent<PageScrollView>().RefreshMe();
    }
    
    public void SelectCategory(int categoryIndex)
    {
        if (categoryList == null) return;
        
        // We select the new category.
        if (categoryIndex >= 0 && categoryIndex < categoryList.Count)
        {
            // Sections switch only for a valid index; an out-of-range press leaves the category
            // section shown.
            selectedCategory = categoryIndex;

            categorySection.SetActive(false);
            wordSection.SetActive(true);

            // The heading reads the localized caption, then ": ", then the category name.
            categoryLabel.text = Localization.instance.Get("Dictionary_Category_Name")+": "+categoryList[selectedCategory].Category;
            
            // Clearing the selection and labels here matters because SetWordList below resets
            // selectedWord but leaves the labels as they were.
            selectedWord = -1;
            wordLabel.text = string.Empty;
            wordDescriptionLabel.text = string.Empty;
            
            SetWordList(DictionaryManager.Instance.GetDictionaryByCategory(categoryList[selectedCategory].Category));
        }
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
            // Same ordering as the alphabet tab's words: within each 16-item block the coordinate
            // is 4 * block + i % 4, e.g. i = 18 gives 4 + 2 = 6.
            int gridCoordinate = (4 * (i / 16)) + (i % 16) % 4;
            
            GameObject newSelector = Instantiate(wordSelectorPrefab) as GameObject;
            newSelector.name = gridCoordinate.ToString("000") + "Word" + i.ToString("0000");
            newSelector.GetComponent<DictionaryHUDWordSelector>().Initialize(this, dictionaryWordList[i], i, gridCoordinate);
            newSelector.transform.parent = wordGrid.transform;
            newSelector.transform.localScale = new Vector3(1, 1, 1);

            wordList.Add(newSelector.GetComponent<DictionaryHUDWordSelector>());
        }

        // Pads to whole 16-slot pages with null-word fillers, e.g. 3 words give 13 fillers.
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

        // Only the index is reset here; SelectCategory has already emptied the labels.
        selectedWord = -1;
    }
    
    public override void SelectWord(int wordIndex, bool newlyPracticed)
    {
        // Does nothing until a category has built the word list.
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

            // Locked words keep their word visible but show a localized hint in a lighter color
            // instead of the description.
            if(wordList[selectedWord].Word.locked == false){
                wordDescriptionLabel.text = wordList[selectedWord].Word.description;
                wordDescriptionLabel.color = new Color(0.5f, 0.46f, 0.36f);
            }else{
                wordDescriptionLabel.text = Localization.instance.Get("Mission_Diary_Find_Word");
                wordDescriptionLabel.color = new Color(0.83f, 0.79f, 0.65f);
            }
            
            // Each new word starts its description at the top of the scroll range.
            scrollBar.value           = 0;
        }
        
        // Mission checking runs only for newly practiced words and works on selectedWord, which is
        // the new word when wordIndex was in range.
        if (newlyPracticed == false) return;

        // Check missions this word belongs to.
        // If all practiced, flag the corresponding missions as complete.
        for (int missionIndex = 0; missionIndex < wordList[selectedWord].Word.missionList.Count; ++missionIndex)
        {
            List<DictionaryWord> missionWordList = DictionaryManager.Instance.GetDictionaryByMission(wordList[selectedWord].Word.missionList[missionIndex]);
            
            // Find returns null when no word of that mission remains unpracticed, which also holds
            // for a mission with no words, and only then is progress posted.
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
        // Plays only when a word is selected and unlocked; the base class grays out AudioButton
        // until loading fails or the clip ends.
        if (selectedWord >= 0 && selectedWord < wordList.Count && wordList[selectedWord].Word.locked == false)
        {
            PlayWordAudio(wordList[selectedWord].Word, AudioButton);
        }
    }
    
    private void OnBackPressed()
    {
        // Returns to the category list; the word grid and selection stay as they were until
        // another category is chosen.
        categorySection.SetActive(true);
        wordSection.SetActive(false);
    }
}
