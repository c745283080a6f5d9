/*
 * Drives one exercise button in the diary's exercise tab. Initialize stores the button's id and
 * state, then picks a locked, selected or unlocked look. Each look sets the background sprite and
 * button colours, the tag colour, the label colour and which of the three icons shows, while
 * SetCompleted only sets the flag and swaps two icons. A press on an unlocked button asks the
 * owning tab to select this exercise by id.
 */
using UnityEngine;

public class MissionDiaryHUDExerciseSelector : MonoBehaviour {

	public GameObject background;
	public GameObject tag;
	public GameObject completedIcon;
	public GameObject unlockedIcon;
	public GameObject lockedIcon;
	public UILabel exerciseCounterLabel;

	private MissionDiaryHUDTabExercises tabExercises;
	private int exerciseId;
	private bool completed;
	private bool locked;

	public bool Completed {
		get {
			return this.completed;
		}
	}

	public void Initialize(MissionDiaryHUDTabExercises tabExercises, int exerciseId, bool completed, bool locked, bool selected, int column)
	{
		this.tabExercises = tabExercises;
		this.exerciseId = exerciseId;
		this.completed = completed;
		this.locked = locked;
		// Locked takes priority, so a locked button gets the locked look even when selected is
		// true.
		if (locked)
		{
			this.SetLocked();
		}
		else if (selected)
		{
			this.SetSelected();
		}
		else
		{
			this.SetUnlocked();
		}

		// Shown 1-based and padded to two digits: id 0 shows "01" and id 11 shows "12".
		this.exerciseCounterLabel.text = (exerciseId + 1).ToString("00");

		// Odd columns such as 1 or 3 get an x scale of -1, which mirrors the background, tag and
		// label; columns 0 and 2 keep their scale.
		if (column % 2 == 1)
		{
			this.background.transform.localScale = new Vector3(-1, 1, 1);
	        this.tag.transform.localScale = new Vector3(-1, 1, 1);
	        this.exerciseCounterLabel.transform.localScale = new Vector3(-1, 1, 1);
		}
	}

	public void SetCompleted()
	{
		this.completed = true;
		this.completedIcon.SetActive(true);
		this.unlockedIcon.SetActive(false);
	}

	public void SetSelected()
	{
		this.background.GetComponent<UISprite>().color = new Color(0.17f, 0.62f, 0.65f);
        var bgButton = this.background.GetComponent<UIButtonColor>();
        bgButton.defaultColor = new Color(0.17f, 0.62f, 0.65f);
        bgButton.hover = new Color(0.12f, 0.5f, 0.49f);
        bgButton.pressed = new Color(0.08f, 0.31f, 0.32f);
        // Calling OnHover(false) moves the button to its not-hovered state, so the new default
        // colour takes effect now rather than on the next hover change.
        bgButton.OnHover(false);
        this.tag.GetComponent<UISprite>().color = new Color(0.10f, 0.47f, 0.50f);
        this.exerciseCounterLabel.color = new Color(1.0f, 1.0f, 1.0f);
        this.completedIcon.SetActive(this.completed);
        this.unlockedIcon.SetActive(!this.completed);
        this.lockedIcon.SetActive(false);
	}

    public void SetUnlocked()
    {
        // Clearing the flag lets presses reach the tab again; SetSelected leaves the flag as it
        // is.
        this.locked = false;
        this.background.GetComponent<UISprite>().color = new Color(0.94f, 0.94f, 0.89f);
        var bgButton = this.background.GetComponent<UIButtonColor>();
        bgButton.defaultColor = new Color(0.94f, 0.94f, 0.89f);
        bgButton.hover = new Color(0.70f, 0.70f, 0.67f);
        bgButton.pressed = new Color(0.47f, 0.47f, 0.44f);
        bgButton.OnHover(false);
        this.tag.GetComponent<UISprite>().color = new Color(0.82f, 0.80f, 0.66f);
        this.exerciseCounterLabel.color = new Color(0.37f, 0.39f, 0.37f);
        this.completedIcon.SetActive(this.completed);
        this.unlockedIcon.SetActive(!this.completed);
        this.lockedIcon.SetActive(false);
    }

    public void SetLocked()
    {
        this.background.GetComponent<UISprite>().color = new Color(0.83f, 0.82f, 0.68f);
        var bgButton = this.background.GetComponent<UIButtonColor>();
        bgButton.defaultColor = new Color(0.83f, 0.82f, 0.68f);
        // Hover and pressed match the default, so a locked button shows no colour feedback.
        bgButton.hover = new Color(0.83f, 0.82f, 0.68f);
        bgButton.pressed = new Color(0.83f, 0.82f, 0.68f);
        bgButton.OnHover(false);
        this.tag.GetComponent<UISprite>().color = new Color(0.70f, 0.67f, 0.43f);
        this.exerciseCounterLabel.color = new Color(0.37f, 0.39f, 0.37f);
        this.completedIcon.SetActive(false);
        this.unlockedIcon.SetActive(false);
        this.lockedIcon.SetActive(true);
    }

    public void OnButtonPressed()
    {
        // The flag is set only by Initialize and cleared by SetUnlocked; calling SetLocked does
        // not set it.
        if (this.locked)
        {
            return;
        }

        this.tabExercises.SelectExercise(this.exerciseId);
    }
}
