/*
 * Drives one Guess Who card: it holds the character's property values and photo, animates flipping
 * between front and back, and reports flips and selections to its manager. SetProperties only
 * stores the photo, and Refresh is what puts it on the front sprite, so Refresh must run after
 * SetProperties for the photo to appear.
 */
using UnityEngine;

public class CharInfo : MonoBehaviour 
{
	public int ID;
	public HairColour haircolour;
	public Gender gender;
	public Glasses glasses;
	public Hat hat;
	public Mood mood;
	public MiniGameGuessWho manager;

	private FlipOnY flipOnY;
	private bool isFacingFront = true;
	private Transform card;
	private Transform cardback;
	private Transform flipbutton;
	/// <summary>
	/// Length in seconds of each half of a flip; the second half is delayed by the same amount, so
	/// a full flip takes 0.2 seconds.
	/// </summary>
	private float flipDuration = 0.1f;
	private bool flipped;

	private int[] properties;
	Sprite photo;

	void Awake()
	{
		Refresh();
	}

	/// <summary>
	/// Looks the children up by name on every call; when Awake calls it before any SetProperties,
	/// the front gets a null sprite.
	/// </summary>
	public void Refresh()
	{
		card = transform.FindChild("char");
		cardback = transform.FindChild("cardBack");
		flipbutton = transform.FindChild("flipbutton");
		card.GetComponent<UI2DSprite>().sprite2D = photo;
	}

	public void FlipCard()
	{
		TweenScale cardTweenComp = card.GetComponent<TweenScale>();
		TweenScale backTweenComp = cardback.GetComponent<TweenScale>();
		cardTweenComp.ResetToBeginning();
		backTweenComp.ResetToBeginning();
		cardTweenComp.duration = flipDuration;
		backTweenComp.duration = flipDuration;
		// Squashes the visible face along X to 0, then, after the delay, stretches the other face
		// from 0 to 1; e.g. showing the back: front 1→0 over 0–0.1 s, back 0→1 over 0.1–0.2 s.
		if (!flipped)
		{
			cardTweenComp.delay = 0;
			cardTweenComp.transform.localScale = new Vector3(1, 1, 1);
			cardTweenComp.from = new Vector3(1, 1, 1);
			cardTweenComp.to = new Vector3(0, 1, 1);
			
			backTweenComp.delay = flipDuration;
			backTweenComp.transform.localScale = new Vector3(0, 1, 1);
			backTweenComp.from = new Vector3(0, 1, 1);
			backTweenComp.to = new Vector3(1, 1, 1);

			cardTweenComp.Play();
			backTweenComp.Play();

			flipped = true;
		}
		else
		{
			cardTweenComp.delay = flipDuration;
			cardTweenComp.transform.localScale = new Vector3(0, 1, 1);
			cardTweenComp.from = new Vector3(0, 1, 1);
			cardTweenComp.to = new Vector3(1, 1, 1);

			backTweenComp.delay = 0;
			backTweenComp.transform.localScale = new Vector3(1, 1, 1);
			backTweenComp.from = new Vector3(1, 1, 1);
			backTweenComp.to = new Vector3(0, 1, 1);

			cardTweenComp.Play();
			backTweenComp.Play();

			flipped = false;
		}
		// The manager receives the new flipped value while the animation is still starting.
		if(manager != null)
		{
			manager.CharacterDiscarted(gameObject, flipped);
		}
		else
		{
			Debug.LogError ("Error: MinigameGuesWho.cs (manager) is missing on charinfo");
		}
	}

	public void Interactive(bool option = true)
	{
		if(!option)
		{
			card.GetComponent<BoxCollider>().enabled = false;
			cardback.GetComponent<BoxCollider>().enabled = false;
			flipbutton.gameObject.SetActive(false);
		}
		else
		{
			card.GetComponent<BoxCollider>().enabled = true;
			cardback.GetComponent<BoxCollider>().enabled = true;
			flipbutton.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Same as Interactive, except that the flip button stays hidden when enabling.
	/// </summary>
	public void SelectionMultiplayerInteractive(bool option = true)
	{
		if(!option)
		{
			card.GetComponent<BoxCollider>().enabled = false;
			cardback.GetComponent<BoxCollider>().enabled = false;
			flipbutton.gameObject.SetActive(false);
		}
		else
		{
			card.GetComponent<BoxCollider>().enabled = true;
			cardback.GetComponent<BoxCollider>().enabled = true;
			flipbutton.gameObject.SetActive(false);
		}
	}


	public void CardSelected()
	{
		manager.SendCharacterChallenge (ID);
	}

	public void SetProperties(int[] pr, Sprite photo)
	{
		this.photo = photo;
		properties = pr;
	}

	public int[] GetProperties()
	{
		return properties;
	}
}
