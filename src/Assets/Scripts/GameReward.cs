/*
 * Fills a reward panel with a title, text and up to three stars. It plays an error sound for zero
 * stars and applause otherwise. Close asks the listener to finish the game through SendMessage.
 */
using UnityEngine;

public class GameReward : MonoBehaviour {

	GameObject listener;

	public UILabel label_title;
	public UILabel label_text;

	public UISprite star_01;
	public UISprite star_02;
	public UISprite star_03;
	// Use this for initialization
	void Start () {
		
	}

	// Update is called once per frame
	void Update () {
		
	}

	public void Init(GameObject listener, int stars, string title, string text)
	{

		this.listener = listener;

		label_title.text = title;
		label_text.text = text;

		star_01.enabled = false;
		star_02.enabled = false;
		star_03.enabled = false;

		// Negative counts match no branch, so all stars stay hidden and no sound plays. Counts
		// above three show three stars.
		if(stars == 0)
		{
			AudioManager.Instance.PlayFX("fx_error", 0.8f);
		}
		else if(stars == 1)
		{
			AudioManager.Instance.PlayFX("fx_aplausos", 0.8f);
			star_01.enabled = true;
			star_02.enabled = false;
			star_03.enabled = false;
		}
		else if(stars == 2)
		{
			AudioManager.Instance.PlayFX("fx_aplausos", 0.8f);
			star_01.enabled = true;
			star_02.enabled = true;
			star_03.enabled = false;
		}
		else if(stars >= 3)
		{
			AudioManager.Instance.PlayFX("fx_aplausos", 0.8f);
			star_01.enabled = true;
			star_02.enabled = true;
			star_03.enabled = true;
		}

	}

	void Close()
	{
		// With DontRequireReceiver, nothing fails if the listener has no such method.
		listener.SendMessage("FinishGameAndReturnToWork", SendMessageOptions.DontRequireReceiver);
	}

}
