/*
 * Shows a timed speech bubble above an object during a mini game. Init anchors the panel and hides
 * it, and UpdateSpeech sets the text and restarts the timer. While the MiniGame is running, Update
 * drains the progress bar and calls FailNPC once the time is used up.
 */
using UnityEngine;

public class GameNPC : MonoBehaviour {

	private GameObject listener;

	public GameObject mainGO;
	public UILabel messageText;

	private float current_time = 0.0f;
	private float control_time = 2.0f;
	private bool state = false;

	public UIProgressBar progressBar;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

		if(state && listener.GetComponent<MiniGame>().gamestate == MiniGame.GameState.RUN)
		{
			current_time += Time.deltaTime;

			// This is the fraction of the answer time already used. With control_time 2 and 0.5 s
			// elapsed, a is 0.25 and the bar shows 0.75.
			float a = current_time/control_time;
			
			if(a >= 1){

				progressBar.value = 0;
				listener.GetComponent<MiniGame>().FailNPC(this);
			}

			progressBar.value = 1-a;
		}


	
	}

	public void Init(GameObject listener, GameObject obj, float time_to_answer)
	{
		this.listener = listener;
		control_time = time_to_answer;

		GetComponent<AttachPanelToObject>().Init(obj.transform,AttachPanelToObject.AnchorPointOptions.top,new Vector3(0,0.14f,0));
		NGUITools.SetActive(mainGO, false);
		GameObject root = GameObject.Find("Panel");
		transform.parent = root.transform;

		transform.localScale = Vector3.one;

	}

	public void UpdateSpeech(string name)
	{
		messageText.text = name;

		current_time = 0.0f;

		SetState(true);
	}

	public void SetState(bool state)
	{
		NGUITools.SetActive(mainGO, state);


		this.state =state;

	}

}
