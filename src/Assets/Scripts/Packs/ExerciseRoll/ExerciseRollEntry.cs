/*
 * Drives a vertical word roller with three visible labels (above, current, below) and a spare
 * fourth label that scrolls in from outside the view. Init fills the word pool, picks a random
 * starting word and calls Refresh to paint the labels. NextWord and PreviousWord then call
 * IncreaseWord or DecreaseWord, which tween all four labels by one step, rotate the label
 * references and move the current index with wrap-around. Update counts Wait down, so input is
 * ignored until the current tween has had TimetoMove seconds to run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;

public class ExerciseRollEntry : MonoBehaviour
{

	public float TimetoMove;
	/// <summary>
	/// Seconds left before another scroll is accepted; each scroll sets it to TimetoMove.
	/// </summary>
	float Wait = 0f;

	public int MovementOffset;
	public int WordTempPosition;
	


	private string[] WordsPool;

	private int ActualWord = 0;
	private int UpWord = 0;
	private int DownWord = 0;
		
	/// <summary>
	/// Slot 0 shows UpWord, slot 1 ActualWord and slot 2 DownWord. The label objects in these slots
	/// are swapped on every scroll, so a slot index does not stay tied to one child name.
	/// </summary>
	UILabel[] WordArray = new UILabel[3];
	/// <summary>
	/// Label that carries the incoming word during a scroll; after the scroll it holds whichever
	/// label left the view.
	/// </summary>
	UILabel WordTemp;

	UISprite ButtonNextRef;
	UISprite ButtonPreviousRef;
	
	void Start()
	{
		
	}
	void Update()
	{
		if(Wait > 0)
		{
			Wait -= Time.deltaTime;
		}
	}
	
	

	public void Init(List<string> Words)
	{

		ButtonNextRef = transform.FindChild("BottomButton").gameObject.GetComponent<UISprite>();
		ButtonPreviousRef = transform.FindChild("TopButton").gameObject.GetComponent<UISprite>();

		WordArray [0] = transform.FindChild("WordSup").gameObject.GetComponent<UILabel>();
		WordArray [1] = transform.FindChild("Word").gameObject.GetComponent<UILabel>();
		WordArray [2] = transform.FindChild("WordInf").gameObject.GetComponent<UILabel>();
		WordTemp = transform.FindChild("WordTemp").gameObject.GetComponent<UILabel>();

		// Every "[avatar]", matched case-insensitively, is replaced with the player name in a new
		// array, so the caller's list keeps the token.
		WordsPool = Words.ToArray();

		int WordsPoolCount = WordsPool.Length;
	
		//Aplicamos padding de nombre a las answers
	
		string username = User.GetPlayerName();
		if(username != null)
		{
			for(int i = 0; i < WordsPoolCount; i++)
			{
				WordsPool[i] = Regex.Replace(WordsPool[i], "\\[avatar\\]", User.GetPlayerName(), RegexOptions.IgnoreCase);
			}
		}

		// The int overload of Random.Range excludes the upper bound, so the start index falls in
		// 0..Length-1.
		int firstWord = UnityEngine.Random.Range(0, WordsPool.Length);
			
		ActualWord = firstWord;
		
		Refresh();
	}
	
	public int GetActualWord()
	{
		return ActualWord;
	}

	public void PreviousWord(GameObject go)
	{
		AudioManager.Instance.PlayFX("fx_button", 0.8f);
		// The click sound plays even when Wait blocks the scroll.
		if(Wait <= 0)
		{
			DecreaseWord();
		}
	}

	public void NextWord(GameObject go)
	{
		AudioManager.Instance.PlayFX("fx_button", 0.8f);
		if(Wait <= 0)
		{
			IncreaseWord ();
		}
	}

	public void Refresh()
	{

		// Neighbours wrap around the ends: with 5 words, index 0 gives Up 1 and Down 4, and index
		// 4 gives Up 0 and Down 3.
		if (ActualWord == 0)
		{
			UpWord = ActualWord + 1;
			DownWord = WordsPool.Length - 1;
		}
		else if (ActualWord == WordsPool.Length - 1)
		{
			UpWord = 0;
			DownWord = ActualWord - 1;
		}
		else
		{
			UpWord = ActualWord + 1;
			DownWord = ActualWord - 1;
		}

		WordArray [0].text = WordsPool[UpWord];
		WordArray [1].text = WordsPool[ActualWord];
		WordArray [2].text = WordsPool[DownWord];
		// The spare label's text is replaced before each scroll shows it.
		WordTemp.text = WordsPool [0];
	}

	public void DecreaseWord()
	{
		// The spare starts below the view at -WordTempPosition so it enters as every label moves
		// up by MovementOffset.
		int TempPos = -WordTempPosition;
		Vector3 move2 = new Vector3(0f, 0f, 0f);
		Vector3 move = new Vector3(0f, MovementOffset, 0f);
		Vector3 Tempposition = new Vector3(0f, TempPos, 0f);

		WordTemp.transform.localPosition = Tempposition;

		int NewWordTemp;
		// The incoming word is the one past DownWord going downward, wrapping from index 0 to the
		// last index.
		if (DownWord == 0)
		{
			NewWordTemp = WordsPool.Length - 1;
		}
		else
		{
			NewWordTemp = DownWord - 1;
		}

		WordTemp.text = WordsPool [NewWordTemp];

		move2 = WordTemp.transform.localPosition + move;
		TweenPosition.Begin(WordTemp.gameObject, TimetoMove, move2);

		for (int i=0; i<WordArray.Length; i++)
		{
			move2 = WordArray[i].transform.localPosition + move;
			TweenPosition.Begin(WordArray[i].gameObject, TimetoMove, move2);
		}

		// References rotate to match the new positions: the label that scrolled off the top
		// becomes the spare, and the old spare fills the bottom slot.
		UILabel tempWord = WordArray[0];

		WordArray[0] = WordArray[1];
		WordArray[1] = WordArray[2];
		WordArray[2] = WordTemp;

		WordTemp = tempWord;

		ActualWord = DownWord;

		// Same wrap rule as Refresh, applied to the new current index.
		if (ActualWord == 0)
		{
			UpWord = ActualWord + 1;
			DownWord = WordsPool.Length - 1;
		}
		else if (ActualWord == WordsPool.Length - 1)
		{
			UpWord = 0;
			DownWord = ActualWord - 1;
		}
		else
		{
			UpWord = ActualWord + 1;
			DownWord = ActualWord - 1;
		}

		// Blocks further input until the tween time has elapsed.
		Wait = TimetoMove;
	}

	public void IncreaseWord()
	{
		Vector3 move2 = new Vector3(0f, 0f, 0f);
		Vector3 move = new Vector3(0f, MovementOffset, 0f);
		// Mirror of DecreaseWord: the spare starts above the view at +WordTempPosition, and every
		// label moves down by MovementOffset.
		Vector3 Tempposition = new Vector3(0f, WordTempPosition, 0f);

		WordTemp.transform.localPosition = Tempposition;
		int NewWordTemp;
		// The incoming word follows UpWord, wrapping from the last index to 0.
		if (UpWord == WordsPool.Length - 1)
		{
			NewWordTemp = 0;
		}
		else
		{
			NewWordTemp = UpWord + 1;
		}
		WordTemp.text = WordsPool [NewWordTemp];
		
		move2 = WordTemp.transform.localPosition - move;
		TweenPosition.Begin(WordTemp.gameObject, TimetoMove, move2);
		
		for (int i=0; i<WordArray.Length; i++)
		{
			move2 = WordArray[i].transform.localPosition - move;
			TweenPosition.Begin(WordArray[i].gameObject, TimetoMove, move2);
		}

		// The bottom label leaves the view and becomes the new spare.
		UILabel tempWord = WordArray[2];
		
		WordArray[2] = WordArray[1];
		WordArray[1] = WordArray[0];
		WordArray[0] = WordTemp;
		
		WordTemp = tempWord;
		
		ActualWord = UpWord;
		
		if (ActualWord == 0)
		{
			UpWord = ActualWord + 1;
			DownWord = WordsPool.Length - 1;
		}
		else if (ActualWord == WordsPool.Length - 1)
		{
			UpWord = 0;
			DownWord = ActualWord - 1;
		}
		else
		{
			UpWord = ActualWord + 1;
			DownWord = ActualWord - 1;
		}

		Wait = TimetoMove;
	}


	/// <summary>
	/// Reuses the object's TweenPosition or adds one, then sets a single ease-in-out run from its
	/// current position to pos with no finish callback.
	/// </summary>
	private void MoveWord(GameObject go, float duration, Vector3 pos)
	{
		
		TweenPosition tween = go.GetComponent<TweenPosition>();
		
		if(tween == null)
		{
			tween = go.AddComponent<TweenPosition>();
		}
		
		tween.duration = duration;
		tween.from = tween.position;
		tween.to = pos;
		tween.style = UITweener.Style.Once;
		tween.eventReceiver = null;
		tween.callWhenFinished = null;
		
		tween.gameObject.GetComponent<UITweener>().method = UITweener.Method.EaseInOut;
		
		tween.enabled = true;
	}
	
}
