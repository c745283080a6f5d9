using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The glossary HUD (Resources "Glossary/Glossary"): the dictionary HUD (DictionaryHUD under this prefab) opened on a letter or a mission with a word selected.
public class Glossary : MonoBehaviour
{
	public const int FilterByLetter = 0;
	public const int FilterByMission = 1;

	public void OpenByThisWord(int filter, string key, string word)
	{
		StartCoroutine(Open(filter, key, word));
	}

	IEnumerator Open(int filter, string key, string word)
	{
		yield return null;	// the dictionary HUD builds its tabs in its Start

		DictionaryHUDTabSelector selector = GetComponentInChildren<DictionaryHUD>(true).selectorTab.GetComponent<DictionaryHUDTabSelector>();
		DictionaryHUDTab tab;
		int index;
		List<DictionaryWord> words;
		if (filter == FilterByMission)
		{
			int mission = int.Parse(key.Substring("mission".Length));
			tab = selector.missionTab.GetComponent<DictionaryHUDTab>();
			selector.SendMessage("OnMissionPressed");
			index = DictionaryManager.Instance.DictionaryMissionList.IndexOf(mission);
			words = DictionaryManager.Instance.GetDictionaryByMission(mission);
		}
		else
		{
			tab = selector.alphabetTab.GetComponent<DictionaryHUDTab>();
			selector.SendMessage("OnAlphabetPressed");
			index = DictionaryManager.Instance.DictionaryAlphabetList.IndexOf(char.ToUpper(key[0]));
			words = index < 0 ? null : DictionaryManager.Instance.GetDictionaryByAlphabet(DictionaryManager.Instance.DictionaryAlphabetList[index].ToString());
		}
		if (index < 0) yield break;

		tab.SelectLetter(index);
		tab.SelectWord(words.FindIndex(w => w.word == word), false);
	}
}
