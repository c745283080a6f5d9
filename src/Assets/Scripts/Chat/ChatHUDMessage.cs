/*
 * Fills one chat row with a coloured name and message; on its first frame it re-lays out the
 * parent table and scrolls to the end, using the scroll bar SetText stored, so SetText must come
 * first.
 */
using UnityEngine;

public class ChatHUDMessage : MonoBehaviour {

	public GameObject separator;
	public UILabel nameLabel;
	public UILabel messageLabel;

	private UIScrollBar scrollBar;

	void Start(){
		UITable table = transform.parent.GetComponent<UITable>();
		if(table != null){
			table.Reposition();	
		}

		if(scrollBar != null){
			scrollBar.value = 1;
		}
	}

	public void SetText(string name, string message, Color color, bool showSeparator, bool singleMessage, UIScrollBar scrollBar){
		this.scrollBar = scrollBar;

		// Multi-line rows grow in height to fit; single messages clamp to two lines.
		if(!singleMessage){
			messageLabel.maxLineCount = 0;
			messageLabel.overflowMethod = UILabel.Overflow.ResizeHeight;
		}
		else{
			messageLabel.maxLineCount = 2;
			messageLabel.overflowMethod = UILabel.Overflow.ClampContent;
		}

		nameLabel.text = name;
		nameLabel.color = color;

		messageLabel.height = 120;
		messageLabel.text = message;

		separator.SetActive(showSeparator);
	}

	public void SetSeparator(bool showSeparator){
		separator.SetActive(showSeparator);
	}
}
