/*
 * Carries one message's data between the UI and MessageManager: sender appearance, recipients,
 * body, read state and gift details. The constructor gives every field an empty or neutral
 * default, so lists can be appended to at once, as GiftMessageTab does with the recipient lists.
 */
using System.Collections.Generic;

public class Message {

	public string messageId;

	public int senderId;
	public string senderName;
	public List<int> senderAppareance;
	public List<int> senderSkinColor;
	public List<int> senderLipsColor;
	public Gender senderGender;
	public List<int> destIdList;
	public List<string> destNameList;

	public string body;
	public bool readed;

	public bool friendRequest;

	public bool giftMessage;
	public int giftId;
	public string category;
	public string giftSprite;

	public Message() {
		this.messageId = string.Empty;
		
		this.senderId = 0;
		this.senderName = string.Empty;
		this.senderAppareance = new List<int>();
		this.senderSkinColor = new List<int>();
		this.senderLipsColor = new List<int>();
		this.senderGender = Gender.MALE;
		this.destIdList = new List<int>();
		this.destNameList = new List<string>();
		
		this.body = string.Empty;
		this.readed = false;
		
		this.friendRequest = false;

		this.giftMessage = false;
		// -1 stands for no gift id; MessageEntry reads it only when giftMessage is set and
		// category is clothes.
		this.giftId = -1;
		this.category = string.Empty;
		this.giftSprite = string.Empty;
	}
}
