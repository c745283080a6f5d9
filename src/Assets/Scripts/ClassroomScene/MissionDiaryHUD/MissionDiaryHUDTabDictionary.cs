/*
 * Shows the dictionary page for one mission: its dictionary stars, a paged grid of word selectors,
 * and the selected word's text, description and audio. The mission tab calls Initialize, which
 * resets the labels, sets the stars and rebuilds the grid from DictionaryManager's words for the
 * mission. SelectWord moves the highlight between selectors by index. When the mission has no
 * dictionary star and no word is left unpracticed, SelectWord fills the first star and reports
 * through tabMission. OnListenPressed plays the selected word's audio through FileCacher.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MissionDiaryHUDTabDictionary : MissionDiaryHUDTab
{
    public UILabel subtitleLabel;
    public List<GameObject> starList;
    public GameObject labelNoContent;
    /// <summary>
    /// Real words come first, in dictionary order, then padding selectors whose Word is null.
    /// </summary>
    private List<MissionDiaryHUDWordSelector> wordList;
	/// <summary>
	/// Defaults to 0, so the first SelectWord call unselects selector 0 before highlighting the new
	/// word.
	/// </summary>
	private int selectedWord;
    public UIGrid wordGrid;
    public UnityEngine.Object wordSelectorPrefab;
    public UILabel wordLabel;
    public UILabel wordDescriptionLabel;
    public UIScrollBar scrollBar;
    private AudioClip audioClip;
    private float waitingPause = 1f;
    private string audiourl;

	public override void Clear()
	{
	}

	public override void Initialize(MissionDiaryHUDTabMission tabMission, ActivityMission mission, int index)
	{
		Clear();

        this.tabMission = tabMission;
        this.mission = mission;
        this.index = index;
        this.audiourl = audiourl;
        subtitleLabel.text = Localization.instance.Get("Mission_Diary_Dictionary_Of_Mission") + " " + (index + 1);
        wordLabel.text = string.Empty;
        wordDescriptionLabel.text = string.Empty;
        scrollBar.value = 0f;

        //desbloqueo de estrellas en  la pantalla del diccionario
        for (int i = 0; i < starList.Count; i = i + 2)
        {
            // Same pair rule as the mission selector, counting only dictionaryStars. For example,
            // 1 star with 6 objects fills pair 1 only.
            if ((i + 2) / 2 <= mission.dictionaryStars)
            {
                starList[i].SetActive(false);
                starList[i + 1].SetActive(true);
            }
            else
            {
                starList[i].SetActive(true);
                starList[i + 1].SetActive(false);
            }
        }
        SetWordList(DictionaryManager.Instance.GetDictionaryByMission(mission.missionId));
	}

    private void InitWordList()
    {
        if (wordList == null)
        {
            wordList = new List<MissionDiaryHUDWordSelector>();
        }
        else
        {
            while (wordGrid.transform.childCount > 0)
            {
                // DestroyImmediate lets childCount drop inside the loop, so the loop ends.
                DestroyImmediate(wordGrid.transform.GetChild(0).gameObject);
            }
            wordList.Clear();
            wordGrid.Reposition();
            wordGrid.GetComponent<PageScrollView>().RefreshMe();
        }
    }

    private void SetWordList(List<DictionaryWord> dictionaryWordList)
    {
        InitWordList();

        for (int i = 0; i < dictionaryWordList.Count; i++)
        {
            // Each page holds 16 cells in 4 columns, so column = 4 × page + i % 4. For example, i
            // = 21 is on page 1, in column 4 + 1 = 5.
            int columnNumber = ((4 * (i / 16)) + (i % 16) % 4);
            GameObject wordSelectorGameObject = Instantiate(wordSelectorPrefab) as GameObject;
            wordSelectorGameObject.name = columnNumber.ToString("000") + "Word" + (i).ToString("0000");
            wordSelectorGameObject.GetComponent<MissionDiaryHUDWordSelector>().Initialize(this, dictionaryWordList[i], i, columnNumber);
            wordSelectorGameObject.transform.parent = wordGrid.transform;
            wordSelectorGameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            wordList.Add(wordSelectorGameObject.GetComponent<MissionDiaryHUDWordSelector>());
        }
        // Rounds up to whole pages of 16. For example, 21 words make 32 cells with 11 padding
        // selectors, which get a null word and zero scale.
        int totalSelectorNumber = Mathf.CeilToInt((dictionaryWordList.Count / 16f)) * 16;
        int hiddenSelectorNumber = (totalSelectorNumber - dictionaryWordList.Count);
        for (int i = 0; i < hiddenSelectorNumber; i++)
        {
            int columnNumber = ((4 * ((dictionaryWordList.Count + i) / 16)) + ((dictionaryWordList.Count + i) % 16) % 4);
            GameObject wordSelectorGameObject = Instantiate(wordSelectorPrefab) as GameObject;
            wordSelectorGameObject.name = columnNumber.ToString("000") + "Word" + (dictionaryWordList.Count + i).ToString("0000");
            wordSelectorGameObject.GetComponent<MissionDiaryHUDWordSelector>().Initialize(this, null, (dictionaryWordList.Count + i), columnNumber);
            wordSelectorGameObject.transform.parent = wordGrid.transform;
            wordSelectorGameObject.transform.localScale = new Vector3(0f, 0f, 0f);
            wordList.Add(wordSelectorGameObject.GetComponent<MissionDiaryHUDWordSelector>());
        }
        wordGrid.hideInactive = false;
        wordGrid.Reposition();
        wordGrid.GetComponent<PageScrollView>().RefreshMe();
        // The count is zero only when the dictionary has no words, because zero words produce no
        // padding either.
        if (wordList.Count == 0)
        {
            labelNoContent.SetActive(true);
        }
        else
        {
            labelNoContent.SetActive(false);
        }
    }

    public void SelectWord(int wordIndex)
    {
        if (wordList == null)
        {
            return;
        }
        // Unhighlights the previous word first. An out-of-range wordIndex then only clears the
        // highlight.
        if (selectedWord >= 0 && selectedWord < wordList.Count)
        {
            wordList[selectedWord].SetUnselected();
        }
        if (wordIndex >= 0 && wordIndex < wordList.Count)
        {
            selectedWord = wordIndex;
            wordList[selectedWord].SetSelected();
            wordLabel.text = wordList[selectedWord].Word.word;
            // A locked word shows its text but replaces the description with a localized prompt in
            // a fainter colour.
            if (!wordList[selectedWord].Word.locked)
            {
                wordDescriptionLabel.text = wordList[selectedWord].Word.description;
                wordDescriptionLabel.color = new Color(0.5f, 0.46f, 0.36f);
            }
            else
            {
                wordDescriptionLabel.text = Localization.instance.Get("Mission_Diary_Find_Word");
                wordDescriptionLabel.color = new Color(0.83f, 0.79f, 0.65f);
            }
            scrollBar.value = 0f;
        }

        
        
        //desbloqueo de estrella en el HUD del diccionario
        if (mission.dictionaryStars == 0)
        {
            // Find returns null when no real word (padding excluded by the null check) is left
            // unpracticed. Only then is the first star pair filled and the mission tab told.
            if (wordList.Find(x => x.Word != null && x.Word.practiced == false) == null)
            {
                starList[0].SetActive(false);
                starList[1].SetActive(true);
                tabMission.CompletedDictionary();
            }  
        }
    }

    public void OnListenPressed()
    {
        // Plays audio only for an unlocked word at a valid index.
        if (wordList != null && selectedWord >= 0 && selectedWord < wordList.Count && !wordList[selectedWord].Word.locked)
        { 
            FileCacher.LoadFromCacheOrDownload(wordList[selectedWord].Word.audio, 1, FileCacher.CachingType.AUDIO, null, (WWW www, string filepath) =>
            {
                // A missing request, missing clip or zero-length clip only logs a message, and
                // nothing plays.
                if (www == null || www.audioClip == null || www.audioClip.length <= 0)
                {
                    Debug.Log("No hay audio");
                }
                else 
                {
                    // GetAudioClip(false, true) asks for a non-3D, streaming clip. The clip is
                    // kept in the field and played through NGUI.
                    audioClip = www.GetAudioClip(false, true);
                    NGUITools.PlaySound(audioClip);
                    Debug.Log("Si hay audio");
                }
            });
        }
    }
}
