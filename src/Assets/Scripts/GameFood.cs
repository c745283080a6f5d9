/*
 * Makes a food object clickable in a mini game. Init adds a polygon collider and a bounce scale
 * tween. Each frame, a left click that is not over NGUI UI is hit-tested, and a hit replays the
 * tween and reports the object to the MiniGame.
 */
using UnityEngine;

public class GameFood : MonoBehaviour {

	private GameObject listener;
	private MiniGame mg;

	private TweenScale ts;
	// Use this for initialization
	void Start () {
		
	}

	
	// Update is called once per frame
	void Update () {

		if(UICamera.hoveredObject == null && Input.GetMouseButtonDown(0))
		{
			Vector3 mouse_click = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			Collider2D[] col = Physics2D.OverlapPointAll (new Vector2(mouse_click.x, mouse_click.y));
			
			// Only the first collider under the point counts, so among overlapping foods just one
			// reacts.
			if (col.Length > 0 && col[0].gameObject == this.gameObject) {

				ts.ResetToBeginning();
				ts.PlayForward();
				mg.ClickOnFood(this.gameObject);
				
			}
		}

	}

	public void Init(GameObject listener)
	{
		this.listener = listener;
		mg= listener.GetComponent<MiniGame>();

		gameObject.AddComponent<PolygonCollider2D>();

		ts = gameObject.AddComponent<TweenScale>();
		ts.from = new Vector3(1f,1f,1f);
		ts.to = new Vector3(1.2f,1.2f,1.2f);
		ts.duration = 0.5f;
		ts.method = UITweener.Method.BounceIn;
		
	}
}
