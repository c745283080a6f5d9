/*
 * Runs an in-game chat panel on a Photon Chat client, with one public channel and at most one
 * private conversation at a time. ConnectChat creates the client, Update pumps it each frame, and
 * the listener callbacks pass incoming text through AddMessage into both a one-line preview and a
 * scrollable history. Private chats are negotiated through the PUNAvatar set with SetAvatar:
 * requests, accepts, rejects and closes travel through it, and the results come back into the
 * methods at the end of the class. AddUser must register a sender before any of that sender's
 * messages are shown, because both the ID and colour lookups are keyed by name.
 */
using UnityEngine;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;

public class ChatHUD : MonoBehaviour, IChatClientListener {

	public UIInput inputBox;
	public GameObject generalSingleMessage;
	public GameObject generalScrollMessage;
	public UIScrollBar generalScrollBar;
	public UITable generalScrollTable;
	public GameObject privateSingleMessage;
	public GameObject privateScrollMessage;
	public UIScrollBar privateScrollBar;
	public UITable privateScrollTable;
	public GameObject chatHUDMessagePrefab;
	public GameObject header;
	public UISprite headerSizeButton;
	public GameObject expressionPanel;
	public UISprite background;
	public UISprite backgroundShadow;
	public GameObject selector;
	public GameObject selectorGeneral;
	public GameObject selectorGeneralButton;
	public GameObject selectorPrivate;
	public GameObject selectorPrivateButton;
	public GameObject selectorPrivateDisabled;
	public MultiplayerManager multiplayerManager;

	public string chatAppId;
	public int historyMessages;

	private ChatClient chatClient;
	private string channelName;
	private string privateChannelName;
	private string remotePlayerName;
	private PUNAvatar punAvatar;
	private ChatHUDMessage generalSingleMessageInstance;
	private ChatHUDMessage privateSingleMessageInstance;
	private int privateChatPlayerID;
	private int privateChatPlayerPunID;
	public int PrivateChatPlayerPunID{ get { return privateChatPlayerPunID; } }
	private GameObject privateChatPopUp;
	private string requestingUserName;
	private int requestingUserID;
	private int requestingUserPunID;
	private bool selectInputBox;
	/// <summary>
	/// Player name to user ID, filled by AddUser; incoming messages from names missing here are
	/// dropped, and the ID is checked against the blocked list.
	/// </summary>
	private Dictionary<string, int> userIDList;
	private Dictionary<string, Color> userColorList;
	/// <summary>
	/// Palette handed out in turn to each new user, in Awake's order.
	/// </summary>
	private List<Color32> colorList;
	/// <summary>
	/// Running count of users added, used modulo the palette size so colours repeat: with 8
	/// colours, the ninth user gets index 8 % 8 = 0, the same as the first.
	/// </summary>
	private int nextColor;

	void Awake(){
		inputBox.GetComponent<UILabel> ().text = Localization.instance.Get ("Chat_Write_Here");

		userIDList = new Dictionary<string, int> ();
		userColorList = new Dictionary<string, Color> ();

		colorList = new List<Color32> ();
		colorList.Add (new Color32 (176, 33, 102, 255));
		colorList.Add (new Color32 (33, 64, 176, 255));
		colorList.Add (new Color32 (33, 176, 116, 255));
		colorList.Add (new Color32 (125, 176, 33, 255));
		colorList.Add (new Color32 (33, 173, 176, 255));
		colorList.Add (new Color32 (128, 33, 176, 255));
		colorList.Add (new Color32 (200, 96, 26, 255));
		colorList.Add (new Color32 (192, 23, 23, 255));

		nextColor = 0;

		privateChatPopUp = null;
	}

	public void Update(){
		if(chatClient != null){
			// Service must run regularly for the client to send and to raise the listener
			// callbacks, so chat traffic only moves while this component updates.
			chatClient.Service();
		}

		// Focus is set here in the next frame rather than in the button handler, so the input box
		// is selected again after a send click.
		if(selectInputBox){
			selectInputBox = false;
			inputBox.isSelected = true;
		}
	}

	public void OnApplicationQuit(){
		if(chatClient != null){
			chatClient.Disconnect();
		}
	}

	public void OnDestroy(){
		if(chatClient != null){
			chatClient.Disconnect();
		}
	}

	public void SetAvatar(PUNAvatar punAvatar){
		this.punAvatar = punAvatar;
	}
	
	public void OnSendPressed(){
		// Set even when the box is empty, so the input keeps focus after any press.
		selectInputBox = true;

		if(inputBox.value.Equals(string.Empty)){
			return;
		}

		if(chatClient != null){
			if(selectorPrivate.GetActive()){
				// OnPrivateMessage only adds messages whose sender equals remotePlayerName, so the
				// local player's own private text is shown by this direct AddMessage call. Public
				// text is not echoed here and appears when OnGetMessages receives it.
				chatClient.SendPrivateMessage(remotePlayerName, inputBox.value);
				AddMessage(punAvatar.AvatarName, inputBox.value, false);		
			}
			else{
				chatClient.PublishMessage(channelName, inputBox.value);	
			}
		}

		inputBox.value = string.Empty;
	}

	public void OnSizePressed()
	{
		// A background height of 500 marks the compact layout and 1536 the expanded one; every
		// other handler reads this value to decide which message view to show.
		if (background.height == 500) 
		{
			background.height = 1536;
			background.transform.localPosition = new Vector3 (378, 0, 0);
			backgroundShadow.height = 1536;
			backgroundShadow.transform.localPosition = new Vector3 (386, 0, 0);
			header.transform.localPosition = new Vector3 (378, 718, 0);
			headerSizeButton.spriteName = "chat_icon_close";
			selector.transform.localPosition = new Vector3 (378, 623, 0);

			if (selectorGeneral.GetActive ()) 
			{
				// Expanded mode swaps the one-line preview of the active tab for its scroll
				// history; the other tab's objects are left as they are.
				generalSingleMessage.SetActive (false);
				generalScrollMessage.SetActive (true);
			} 
			else 
			{
				privateSingleMessage.SetActive (false);
				privateScrollMessage.SetActive (true);						
			}
		} 
		else 
		{
			background.height = 500;
			background.transform.localPosition = new Vector3 (378, -516, 0);
			backgroundShadow.height = 500;
			backgroundShadow.transform.localPosition = new Vector3 (386, -16, 0);
			header.transform.localPosition = new Vector3 (378, -315, 0);
			headerSizeButton.spriteName = "chat_icon_open";
			selector.transform.localPosition = new Vector3 (378, -410, 0);

			if (selectorGeneral.GetActive ()) 
			{
				generalSingleMessage.SetActive (true);
				generalScrollMessage.SetActive (false);
			} 
			else 
			{
				privateSingleMessage.SetActive (true);
				privateScrollMessage.SetActive (false);						
			}
		}
	}

	public void OnGeneralPressed(){
		selectorGeneral.SetActive (true);
		selectorGeneralButton.SetActive (false);
		selectorPrivate.SetActive (false);
		selectorPrivateButton.SetActive (true);

		// Resets the tab's icon and label from the highlight colour that AddMessage sets to the
		// neutral colour, since the tab is now being viewed.
		selectorGeneralButton.transform.GetChild (0).GetComponent<UISprite> ().color = new Color (0.42f, 0.41f, 0.34f);
		selectorGeneralButton.transform.GetChild (1).GetComponent<UILabel> ().color = new Color (0.42f, 0.41f, 0.34f);

		// A value of 1 moves the history to one end of the scroll range when the tab opens.
		generalScrollBar.value = 1;

		if (background.height == 500) {		
			generalSingleMessage.SetActive (true);
			privateSingleMessage.SetActive (false);
		} else {
			generalScrollMessage.SetActive (true);
			privateScrollMessage.SetActive (false);			
		}
	}

	public void OnPrivatePressed(){
		selectorGeneral.SetActive (false);
		selectorGeneralButton.SetActive (true);
		selectorPrivate.SetActive (true);
		selectorPrivateButton.SetActive (false);
		
		selectorPrivateButton.transform.GetChild (0).GetComponent<UISprite> ().color = new Color (0.42f, 0.41f, 0.34f);
		selectorPrivateButton.transform.GetChild (1).GetComponent<UILabel> ().color = new Color (0.42f, 0.41f, 0.34f);

		privateScrollBar.value = 1;

		if (background.height == 500) {			
			generalSingleMessage.SetActive (false);
			privateSingleMessage.SetActive (true);
		} else {			
			generalScrollMessage.SetActive (false);
			privateScrollMessage.SetActive (true);			
		}
	}

	public void OnExpressionPanelPressed(){
		expressionPanel.SetActive(!expressionPanel.GetActive());
	}

	public void OnExpressionPressed(ExpresionsStatemachine expression){
		if(punAvatar != null){
			punAvatar.PlayExpression(expression);
		}

		expressionPanel.SetActive(false);
	}

	public void ConnectChat(string channelName){
		// Only the first call creates a client and stores the channel; later calls are ignored,
		// including a different channel name.
		if(chatClient == null){
			this.channelName = channelName;
			chatClient = new ChatClient(this);
			chatClient.Connect(chatAppId, "1.0", User.GetPlayerName(), null);
		}
	}

	public void DisconnectChat(){
		chatClient.Disconnect();
		// Destroying the object also runs OnDestroy, which calls Disconnect on the same client.
		Destroy(gameObject);
	}

    public void OnConnected()
    {
		string[] channels = new string[] { channelName };
		// historyMessages sets how many past messages the server replays on subscribing, which
		// then arrive through OnGetMessages.
		chatClient.Subscribe(channels, historyMessages);
		chatClient.SetOnlineStatus(ChatUserStatus.Online);
    }

    public void OnDisconnected()    
    {
       
    }

    public void OnChatStateChange(ChatState state)
    {
		Debug.Log("State: " + state);
    }

    public void OnSubscribed(string[] channels, bool[] results)
    {
    }

    public void OnUnsubscribed(string[] channels)
    {
    }

    public void OnGetMessages(string channelName, string[] senders, object[] messages)
    {
		if(channelName.Equals(channelName) && senders.Length == messages.Length){
			for(int i = 0; i < senders.Length; i ++){
				// Messages from senders not registered through AddUser, or whose user ID is on the
				// blocked list, are skipped.
				if(userIDList.ContainsKey(senders[i]) && !User.GetBlockedList().Contains(userIDList[senders[i]])){
					AddMessage(senders[i], (string)messages[i], true);	
				}
			}		
		}

		// Only the first sender in the batch is checked, so the player earns 10 experience when a
		// batch starts with their own message.
		if (senders [0].Equals (User.GetPlayerName ())) {
			User.AddExperience (10, true);		
		}
    }

    public void OnPrivateMessage(string sender, object message, string channelName)
    {
		// Only the current private partner's messages are shown; the player's own private
		// messages, which are shown on sending, still reach the experience check below.
		if(sender.Equals(remotePlayerName)){
			Debug.Log("Private message from " + sender + ": " + (string)message + " - OnChannel: " + channelName);

			if(userIDList.ContainsKey(sender) && !User.GetBlockedList().Contains(userIDList[sender])){
				AddMessage(sender, (string)message, false);
			}
		}

		if (sender.Equals (User.GetPlayerName ())) {
			User.AddExperience (100, true);		
		}
    }

    public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
    {
        
    }

	public void AddUser(string userName, int userID){
		// Dictionary.Add throws if the name is already present, so each name must be removed
		// before it is added again.
		userIDList.Add(userName, userID);
		userColorList.Add(userName, colorList[nextColor % colorList.Count]);
		nextColor++;
	}

	public void RemoveUser(string userName){
		userIDList.Remove(userName);
		userColorList.Remove(userName);

		// Shows the closed notice only while a private chat is open (the disabled tab is hidden)
		// and the leaving user is the partner.
		if(selectorPrivateDisabled != null && remotePlayerName != null){
			if(!selectorPrivateDisabled.GetActive() && remotePlayerName.Equals(userName)){
				Utils.showPopUp(gameObject, "Panel", "RejectedChat", Localization.instance.Get("Private_Chat_Closed_Title"), remotePlayerName + " " + Localization.instance.Get("Private_Chat_Closed_Text"), false, string.Empty, false, string.Empty, false, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
				ClosePrivateChat();
			}
		}
	}

	public void AddMessage(string userName, string message, bool general){
		if(general){
			// One preview instance per tab is created on first use and then rewritten in place, so
			// the preview always shows only the latest message.
			if(generalSingleMessageInstance == null){
				GameObject messageInstance = NGUITools.AddChild(generalSingleMessage, chatHUDMessagePrefab);
				generalSingleMessageInstance = messageInstance.GetComponent<ChatHUDMessage>();
			}
			
			this.generalSingleMessageInstance.SetText(userName, message, userColorList[userName], false, true, null);

			// Caps the history at 50 entries by deleting the oldest. The second child is fetched
			// first because indices shift after the delete; it then becomes the top entry and
			// loses its separator.
			if(generalScrollTable.transform.childCount >= 50){
				ChatHUDMessage generalMessage = generalScrollTable.transform.GetChild(1).GetComponent<ChatHUDMessage>();
				// DestroyImmediate is used so childCount falls at once; Destroy would leave the
				// child in place until the end of the frame and the separator check below would
				// still count it.
				DestroyImmediate(generalScrollTable.transform.GetChild(0).gameObject);
				generalMessage.SetSeparator(false);
			}

			// Every entry except the first in the table gets a separator.
			bool separator = generalScrollTable.transform.childCount == 0 ? false : true;
			GameObject generalMessageInstance = NGUITools.AddChild(generalScrollTable.gameObject, chatHUDMessagePrefab);
			ChatHUDMessage generalChatMessage = generalMessageInstance.GetComponent<ChatHUDMessage>();
			generalChatMessage.SetText(userName, message, userColorList[userName], separator, false, generalScrollBar);

			// The button is visible only while its tab is not selected, so this highlights unseen
			// activity until OnGeneralPressed resets it.
			if(selectorGeneralButton.GetActive()){
				selectorGeneralButton.transform.GetChild(0).GetComponent<UISprite>().color = new Color(0.17f, 0.62f, 0.65f);
				selectorGeneralButton.transform.GetChild(1).GetComponent<UILabel>().color = new Color(0.17f, 0.62f, 0.65f);
			}
		}
		else{
			if(privateSingleMessageInstance == null){
				GameObject messageInstance = NGUITools.AddChild(privateSingleMessage, chatHUDMessagePrefab);
				privateSingleMessageInstance = messageInstance.GetComponent<ChatHUDMessage>();
			}

			this.privateSingleMessageInstance.SetText(userName, message, userColorList[userName], false, true, null);

			if(privateScrollTable.transform.childCount >= 50){
				ChatHUDMessage privateMessage = privateScrollTable.transform.GetChild(1).GetComponent<ChatHUDMessage>();
				DestroyImmediate(privateScrollTable.transform.GetChild(0).gameObject);
				privateMessage.SetSeparator(false);
			}

			bool separator = privateScrollTable.transform.childCount == 0 ? false : true;
			GameObject privateMessageInstance = NGUITools.AddChild(privateScrollTable.gameObject, chatHUDMessagePrefab);
			ChatHUDMessage privateChatMessage = privateMessageInstance.GetComponent<ChatHUDMessage>();
			privateChatMessage.SetText(userName, message, userColorList[userName], separator, false, privateScrollBar);

			// A private message arriving while no private chat is open enables the private tab and
			// labels it with the sender's name.
			if(selectorPrivateDisabled.GetActive()){
				selectorPrivateDisabled.SetActive(false);
				selectorPrivateButton.SetActive(true);

				selectorPrivate.transform.GetChild(1).GetComponent<UILabel>().text = userName;
				selectorPrivateButton.transform.GetChild(1).GetComponent<UILabel>().text = userName;
			}

			if(selectorPrivateButton.GetActive()){
				selectorPrivateButton.transform.GetChild(0).GetComponent<UISprite>().color = new Color(0.17f, 0.62f, 0.65f);
				selectorPrivateButton.transform.GetChild(1).GetComponent<UILabel>().color = new Color(0.17f, 0.62f, 0.65f);
			}
		}
	}

	public void ShowMap(){
		AudioManager.Instance.PlayFX("fx_button", 0.8f);
		HUDManager.Instance.ShowMap();
	}

	public void StartPrivateChat(string name){
		selectorPrivateDisabled.SetActive(false);
		selectorPrivateButton.SetActive(true);

		selectorPrivate.transform.GetChild(1).GetComponent<UILabel>().text = name;
		selectorPrivateButton.transform.GetChild(1).GetComponent<UILabel>().text = name;
	}

	public void ClosePrivateChat(int remotePlayerID){
		// Does nothing unless the ID matches the current partner; on a match it also tells the
		// partner through the avatar.
		if(privateChatPlayerID == remotePlayerID){
			ClosePrivateChat();
			punAvatar.ClosePrivateChat(privateChatPlayerPunID);
		}
	}

	public void ClosePrivateChat(){
		// Loops backwards while destroying the history. Destroy is deferred, so the children stay
		// listed until the end of the frame.
		for (int i = privateScrollTable.transform.childCount - 1; i >= 0; i--) {
			Destroy(privateScrollTable.transform.GetChild(i).gameObject);
		}

		if(privateSingleMessageInstance != null){
			// After Destroy the stored reference compares equal to null in Unity, so AddMessage
			// creates a new preview for the next private chat.
			Destroy(privateSingleMessageInstance.gameObject);
		}

		// Switches the view back to the general tab before hiding the private button and showing
		// the disabled placeholder, which other methods read as "no private chat".
		OnGeneralPressed();
		selectorPrivateButton.SetActive(false);
		selectorPrivateDisabled.SetActive(true);
	}

	public void PrivateChatRequested(string remoteUserName, int remoteUserID, int remoteUserPunID){
		// A second request while a popup is open, or one from a blocked user, is rejected at once
		// without asking the player.
		if(privateChatPopUp != null || User.GetBlockedList().Contains(remoteUserID)){
			RejectPrivateChat(remoteUserPunID);
			return;
		}

		privateChatPopUp = Utils.showPopUp(gameObject, "Panel", "RequestedChat", Localization.instance.Get("Private_Chat_Requested_Title"), remoteUserName + " " + Localization.instance.Get("Private_Chat_Requested_Text"), false, string.Empty, false, string.Empty, true, true, "YES", "NO", false, true, Utils.PopUpAlign.CENTER);

		// Stored for onYes and onNo, which receive only the popup token and not the requester.
		requestingUserName = remoteUserName;
		requestingUserID = remoteUserID;
		requestingUserPunID = remoteUserPunID;
	}

	public void onYes (object token) {				
		// The token is the popup name passed to Utils.showPopUp and tells which dialog was
		// answered.
		if (((string)token).Equals("RequestedChat")) {
			privateChatPopUp = null;
			AcceptPrivateChat(requestingUserName, requestingUserID, requestingUserPunID);			
		}
		else if (((string)token).Equals("ClosePrivateChat")) {
			// The "ClosePrivateChat" dialog comes from CloseChatAndRequest: it ends the current
			// chat on both sides, then sends a request to the stored player.
			ClosePrivateChat();
			punAvatar.ClosePrivateChat(privateChatPlayerPunID);
			punAvatar.RequestPrivateChat(requestingUserPunID);
		}
	}
	
	public void onNo(object token){
		if (((string)token).Equals("RequestedChat")) {
			privateChatPopUp = null;
			RejectPrivateChat(requestingUserPunID);			
		}
	}

	public void AcceptPrivateChat(string remoteUserName, int remoteUserID, int remoteUserPunID){
		// An open private chat is ended, for both sides, before the new one replaces it.
		if(!selectorPrivateDisabled.GetActive()){
			punAvatar.ClosePrivateChat(privateChatPlayerPunID);
			ClosePrivateChat();
		}

		privateChatPlayerID = remoteUserID;
		privateChatPlayerPunID = remoteUserPunID;
		punAvatar.AcceptPrivateChat(remoteUserPunID);
		StartPrivateChat(remoteUserName);
		this.remotePlayerName = remoteUserName;
	}

	public void RejectPrivateChat(int remoteUserPunID){
		punAvatar.RejectPrivateChat(remoteUserPunID);
	}

	public void PrivateChatAccepted(string remoteUserName, int remoteUserPunID){
		// The partner's user ID comes from userIDList, so the name must already be registered with
		// AddUser or the lookup throws.
		privateChatPlayerID = userIDList[remoteUserName];
		privateChatPlayerPunID = remoteUserPunID;
		StartPrivateChat(remoteUserName);
		this.remotePlayerName = remoteUserName;
	}

	public void PrivateChatRejected(string remoteUserName){
		Utils.showPopUp(gameObject, "Panel", "RejectedChat", Localization.instance.Get("Private_Chat_Rejected_Title"), remoteUserName + " " + Localization.instance.Get("Private_Chat_Rejected_Text"), false, string.Empty, false, string.Empty, false, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
	}

	public void PrivateChatClosed(){
		// The notice uses remotePlayerName, which is read before ClosePrivateChat runs.
		Utils.showPopUp(gameObject, "Panel", "RejectedChat", Localization.instance.Get("Private_Chat_Closed_Title"), remotePlayerName + " " + Localization.instance.Get("Private_Chat_Closed_Text"), false, string.Empty, false, string.Empty, false, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
		ClosePrivateChat();		
	}

	public void CloseChatAndRequest(int remoteUserPunID){
		// Kept for onYes, which sends the new request to this player once the current chat is
		// closed.
		requestingUserPunID = remoteUserPunID;
		
		privateChatPopUp = Utils.showPopUp(gameObject, "Panel", "ClosePrivateChat", Localization.instance.Get("Close_Private_Chat_Title"), Localization.instance.Get("Close_Private_Chat_Text"), false, string.Empty, false, string.Empty, true, true, "YES", "NO", false, true, Utils.PopUpAlign.CENTER);
	}
}
