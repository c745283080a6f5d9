/*
 * Data for the hangman word list: serializable word and definition pairs kept in a
 * ScriptableObject asset that can be loaded from Resources.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MiniGameHangManWord
{
	public string word;
	public string definition;
	
	public MiniGameHangManWord(string w, string d)
	{
		word = w;
		definition = d;
	}
}

public class MiniGameHangManWords : ScriptableObject
{
	public List<MiniGameHangManWord> words = new List<MiniGameHangManWord>();
	
	public MiniGameHangManWords()
	{
		
	}
}
