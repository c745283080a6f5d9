/*
 * Shows the user's messages as rows built from a prefab inside a table, and sends each row's
 * actions to the right place: reply opens the new-message tab, delete goes to the message manager,
 * and gift accept or reject becomes a server request. While enabled it listens to server events. A
 * successful message fetch or post rebuilds the list. A gift response first stores the gift in the
 * user's items, then drops the message. Only one gift answer can be pending at a time; it is held
 * in giftEntry and cleared by any response or by disabling.
 */
using UnityEngine;
using System.Collections.Generic;


public class MessagesTab : MonoBehaviour
{
    public MobileHUD mobileHUD;

    public NewMessageTab newMessageTab;

    public GameObject messageEntryPrefab;

    public UITable table;

    private List<MessageEntry> messageEntryList;
    private MessageEntry giftEntry;

    // Use this for initialization
    void Start ()
    {
        giftEntry = null;

        messageEntryList = new List<MessageEntry>();

        RefreshMessagesList();
    }

    public void RefreshMessagesList()
    {
        // The list is not rebuilt while the table is hidden, for example when a sub-panel covers
        // it. MobileHUD.CloseGiftMessageTab shows the table again before it calls this.
        if (!table.gameObject.GetActive())
            return;

        messageEntryList.Clear();

        // DestroyImmediate removes the child at once, so childCount drops on each pass. Destroy is
        // deferred to the end of the frame, so with it this loop would never end.
        while (table.transform.childCount > 0)
        {
            DestroyImmediate(table.transform.GetChild(0).gameObject);
        }

        List<Message> messageList = MessageManager.Instance.MessageList;

        for (int i = 0; i < messageList.Count; ++i)
        {
            GameObject entryGameObject = NGUITools.AddChild(table.gameObject, messageEntryPrefab);
            MessageEntry messageEntry = entryGameObject.GetComponent<MessageEntry>();
            messageEntry.Initialize(this, messageList[i]);
            messageEntryList.Add(messageEntry);
        }

        // Reposition lays out the freshly added children; without it they would stack at the
        // table's origin.
        table.Reposition();
    }

    void OnNewMessagePressed()
    {
        newMessageTab.gameObject.SetActive(true);
        // The table stays hidden until MobileHUD.CloseNewMessageTab shows it again.
        table.gameObject.SetActive(false);
    }

    public void OnReplyPressed(Message message)
    {
        newMessageTab.gameObject.SetActive(true);
        table.gameObject.SetActive(false);

        // Fills in the original sender as the receiver of the reply.
        newMessageTab.SetReceivers(message.senderId, message.senderName);
    }

    public void OnDeletePressed(MessageEntry messageEntry)
    {
        // The message leaves the manager first; then the row is removed and the remaining rows are
        // closed up with Reposition.
        MessageManager.Instance.DeleteMessage(messageEntry.Message);

        messageEntryList.Remove(messageEntry);

        // Destroy the game object
        DestroyImmediate(messageEntry.gameObject);

        table.Reposition();
    }

    public void OnRejectGiftPressed(MessageEntry messageEntry)
    {
        if (giftEntry != null) // one gift answer at a time: the pending entry is the one its response applies to
            return;
        giftEntry = messageEntry;

        // Request to server for message gift reject
        Server.putMessageGiftReject(messageEntry.Message.messageId);
    }

    public void OnAcceptGiftPressed(MessageEntry messageEntry)
    {
        if (giftEntry != null)
            return;
        giftEntry = messageEntry;

        // Request to server for message gift accept
        Server.putMessageGiftAccept(messageEntry.Message.messageId);

    }

    public void RepositionTable()
    {
        table.Reposition();
    }

    void OnEnable()
    {
        MessageManager messageManager = MessageManager.Instance;
        // Both a message fetch and a successful post rebuild the list through the same handler,
        // which ignores the result text.
        Server.getMessagesSuccess += OnPostMessageSuccess;

        Server.putMessageGiftAcceptSuccess += OnMessageGiftAcceptSuccess;
        Server.putMessageGiftAcceptFailed += OnMessageGiftAcceptFailed;

        Server.putMessageGiftRejectSuccess += OnMessageGiftRejectSuccess;
        Server.putMessageGiftRejectFailed += OnMessageGiftRejectFailed;

        Server.postMessageSuccess += OnPostMessageSuccess;

        // CheckMessages runs after all handlers are hooked, so its reply is heard.
        messageManager.CheckMessages();
    }

    void OnDisable()
    {
        giftEntry = null; // its answer, if still to come, is no longer heard
        Server.getMessagesSuccess -= OnPostMessageSuccess;

        Server.putMessageGiftAcceptSuccess -= OnMessageGiftAcceptSuccess;
        Server.putMessageGiftAcceptFailed -= OnMessageGiftAcceptFailed;

        Server.putMessageGiftRejectSuccess -= OnMessageGiftRejectSuccess;
        Server.putMessageGiftRejectFailed -= OnMessageGiftRejectFailed;

        Server.postMessageSuccess -= OnPostMessageSuccess;
    }

    public void OnPostMessageSuccess(string result)
    {
        RefreshMessagesList();
    }

    public void OnMessageGiftAcceptSuccess(string result)
    {
        Debug.Log("MessageGiftAccept success");

        if (giftEntry != null)
        {
            // Clothes and food gifts go into the bought items, skipping an id the user already
            // has. Furniture is appended to stored furniture. Any other category just removes the
            // message.
            switch (giftEntry.Message.category)
            {
                case "clothes":
                case "food":
                    List<int> boughtItems = User.GetBoughtItems();
                    if (!boughtItems.Contains(giftEntry.Message.giftId))
                    {
                        boughtItems.Add(giftEntry.Message.giftId);
                    }
                    User.SetBoughtItems(boughtItems);
                    break;
                case "furniture":
                    List<int> storedFurniture =User.GetStoredFurniture();
                    storedFurniture.Add(giftEntry.Message.giftId);
                    User.SetStoredFurniture(storedFurniture);
                    break;
            }

            MessageManager.Instance.RemoveMessage(giftEntry.Message);
            giftEntry = null;

            RefreshMessagesList();
        }
    }

    public void OnMessageGiftAcceptFailed(int errorCode, string result)
    {
        Debug.Log("MessageGiftAccept " + errorCode + " - " + result);
        // Clearing the pending entry lets the user answer again; the message stays in the list.
        giftEntry = null;
    }

    public void OnMessageGiftRejectSuccess(string result)
    {
        Debug.Log("MessageGiftReject success");

        if (giftEntry != null)
        {
            MessageManager.Instance.RemoveMessage(giftEntry.Message);
            giftEntry = null;

            RefreshMessagesList();
        }
    }

    public void OnMessageGiftRejectFailed(int errorCode, string result)
    {
        Debug.Log("MessageGiftReject " + errorCode + " - " + result);
        giftEntry = null;
    }
}
