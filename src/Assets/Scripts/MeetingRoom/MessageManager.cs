/*
 * Keeps a local list of board messages in step with the server through the static Server events.
 * CheckMessages requests all messages, and OnGetMessagesSuccess replaces the list with the parsed
 * JSON. SendMessage posts a message; OnPostMessageSuccess inserts the echoed message at the front
 * and removes a gifted item from the player's stored items. DeleteMessage removes the message
 * locally and then asks the server to delete it. Handlers are attached only while the component is
 * enabled, and Instance finds or creates the component that holds the list.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class MessageManager : MonoBehaviour {

	/// <summary>
	/// Created in Awake; after a full fetch it is ordered by descending messageId.
	/// </summary>
	List<Message> messageList;
	public List<Message> MessageList{
		get {return messageList;}
	}

	//Singleton
	private static MessageManager mInstance = null;
	/// <summary>
	/// Lazily resolves the singleton: it reuses the cached instance, otherwise one found in the
	/// loaded scene, otherwise a new GameObject carrying a fresh component.
	/// </summary>
	public static MessageManager Instance {
		get {
			if(MessageManager.mInstance == null) {
				MessageManager.mInstance = FindObjectOfType(typeof(MessageManager)) as MessageManager;
				if (MessageManager.mInstance == null) {
					GameObject obj = new GameObject("MessageManager"); 
					MessageManager.mInstance = obj.AddComponent<MessageManager>();
				}
			}
			return MessageManager.mInstance;
		}
	}
		
	void Awake(){
		messageList = new List<Message>();
	}

	
	void Start(){
	}
	
	
	/// <summary>
	/// Server callbacks arrive only while the component is enabled. OnDisable removes the same
	/// handlers, so a disabled manager is not called and re-enabling does not add duplicate
	/// subscriptions.
	/// </summary>
	void OnEnable() {
		Server.getMessagesSuccess += OnGetMessagesSuccess;
		Server.getMessagesFailed += OnGetMessagesFailed;
		
		Server.postMessageSuccess += OnPostMessageSuccess;
		Server.postMessageFailed += OnPostMessageFailed;
		
		Server.deleteMessageSuccess += OnDeleteMessageSuccess;
		Server.deleteMessageFailed += OnDeleteMessageFailed;
	}

	void OnDisable() {
		Server.getMessagesSuccess -= OnGetMessagesSuccess;
		Server.getMessagesFailed -= OnGetMessagesFailed;
		
		Server.postMessageSuccess -= OnPostMessageSuccess;
		Server.postMessageFailed -= OnPostMessageFailed;
		
		Server.deleteMessageSuccess -= OnDeleteMessageSuccess;
		Server.deleteMessageFailed -= OnDeleteMessageFailed;
	}
	
	void OnLevelWasLoaded(int level) {

	}

	public void CheckMessages() {
		Server.getMessages();
	}

	public void SendMessage(Message message){
		Server.postMessage(message.destIdList, message.body, message.giftId, message.category, message.giftSprite);

		// Experience is awarded as soon as the request is sent, before any server reply. It is
		// given only when the body is non-empty and there is at least one recipient.
		if (message.destIdList.Count > 0 && !message.body.Equals(String.Empty)) {
			User.AddExperience(100, true);
		}
	}

	public void DeleteMessage(Message message){
		// The local copy goes first. A failed server delete is only logged, so the message stays
		// out of the list until the next fetch rebuilds it.
		RemoveMessage(message);
		
		Server.deleteMessage(message.messageId);
	}

	public void RemoveMessage(Message message){
		// Removes at most one message: the last one whose id matches.
		for (int i = messageList.Count - 1; i >= 0; i--) {
			if (message.messageId.Equals(messageList[i].messageId)) {
				messageList.RemoveAt(i);
				break;
			}
		}
	}

	public void OnGetMessagesSuccess(string result) {
		IList messages = (IList)Json.Deserialize(result);
		
		if (messages.Count != messageList.Count) {


		}

		// The list is rebuilt from scratch on each fetch.
		messageList.Clear();
			
		foreach (IDictionary entry in messages) {
			Message msg = new Message();

			msg.messageId = (string)entry["_id"];
			
			msg.senderId = Convert.ToInt32(entry["user_from"]);

			IList destId = (IList)entry["user_to"];
			IDictionary destInfo = (IDictionary)entry["user_to_info"];

			for (int i = 0; i < destId.Count; i++) {
				msg.destIdList.Add(Convert.ToInt32(destId[i]));
				// user_to_info is keyed by the recipient id as a string, so id 42 is looked up as
				// "42". Names stay aligned with destIdList by index.
				msg.destNameList.Add((string)destInfo[string.Empty + msg.destIdList[i]]);
			}


			IDictionary senderInfo = (IDictionary)entry["user_from_info"]; 
			
			msg.senderName = (string)senderInfo["nickname"];

			IList senderAppareance = (IList)senderInfo["appareance_sets"];
			for (int i = 0; i < senderAppareance.Count; i++) {
				msg.senderAppareance.Add(Convert.ToInt32(senderAppareance[i]));
			}

			// Only gender 1 is mapped; any other value leaves the Message default.
			if (Convert.ToInt32(senderInfo["gender"]) == 1) {
				msg.senderGender = Gender.FEMALE;
			}
			
			msg.body = (string)entry["message"];

			IList read = (IList)entry["read"];
			msg.readed = false;
			// read holds the ids of users who have read the message. It is marked read for this
			// player if their id appears, and the search stops at the first match.
			for (int i = 0; i < read.Count && !msg.readed; i++) {
				if (Convert.ToInt32(read[i]) == User.GetPlayerID()) {
					msg.readed = true;
				}
			}

			int assetid = Convert.ToInt32(entry["asset_id"]);
			// asset_id -1 marks a plain message. Any other value is a gift, and its thumbnail and
			// category are also read.
			if (assetid == -1) {
				msg.giftMessage = false;
			}
			else {
				msg.giftMessage = true;
				msg.giftId = assetid;
				msg.giftSprite = (string)entry["asset_thumb"];
				msg.category = (string)entry["asset_category"];
			}

			messageList.Add(msg);
		}
		
		// Sorts ascending by messageId using string CompareTo, then reverses the list to
		// descending order. OnPostMessageSuccess inserts new messages at this front end.
		messageList.Sort(
			delegate(Message msg1, Message msg2) 
			{ return msg1.messageId.CompareTo(msg2.messageId); } );
		
		messageList.Reverse();
	}

	public void OnGetMessagesFailed (int errorCode, string result) {
		Debug.Log("GetMessages " + errorCode + " - " + result);
	}

		

	public void OnPostMessageSuccess (string result) {
		Message message = new Message();
		
		IDictionary entry = (IDictionary)Json.Deserialize(result);
		message.messageId = (string)entry["_id"];
		message.senderId = Convert.ToInt32(entry["user_from"]);
		// The local player is the sender of a posted message, so the sender fields are filled from
		// User, not from the response.
		message.senderName = User.GetPlayerName();
		message.senderAppareance = User.GetAppareanceSet();
		message.senderGender = User.GetGender();

		IList destId = (IList)entry["user_to"];
		IDictionary destInfo = (IDictionary)entry["user_to_info"];

		for (int i = 0; i < destId.Count; i++) {
			message.destIdList.Add(Convert.ToInt32(destId[i]));
			message.destNameList.Add((string)destInfo[string.Empty + message.destIdList[i]]);
		}
		message.body = (string)entry["message"];
		
		IList read = (IList)entry["read"];
		message.readed = false;
		for (int i = 0; i < read.Count && !message.readed; i++) {
			if (Convert.ToInt32(read[i]) == User.GetPlayerID()) {
				message.readed = true;
			}
		}

		int assetid = Convert.ToInt32(entry["asset_id"]);
		if (assetid == -1) {
			message.giftMessage = false;
		}
		else {
			message.giftMessage = true;
			message.giftId = assetid;
			message.giftSprite = (string)entry["asset_thumb"];
			message.category = (string)entry["asset_category"];
		}


		messageList.Insert(0, message);


		// A sent gift leaves the player's inventory: clothes and food are removed from bought
		// items and furniture from stored furniture. List.Remove drops one copy of the id, and
		// other categories change nothing.
		if (message.giftMessage) {
			switch (message.category) {
			case "clothes":
			case "food":
				List<int> boughtItems = User.GetBoughtItems();
				boughtItems.Remove(message.giftId);
				User.SetBoughtItems(boughtItems);
				break;
			case "furniture":
				List<int> furniture = User.GetStoredFurniture();
				furniture.Remove(message.giftId);
				User.SetStoredFurniture(furniture);
				break;
			}
		}
	}
	
	public void OnPostMessageFailed (int errorCode, string result) {
		Debug.Log("PostMessages " + errorCode + " - " + result);
	}

	
	public void OnDeleteMessageSuccess (string result) {
	}
	
	public void OnDeleteMessageFailed (int errorCode, string result) {
		Debug.Log("DeleteMessages " + errorCode + " - " + result);
	}
}
