/*
 * Composes an outgoing message. It keeps parallel lists of receiver ids and names, with the names
 * shown in toLabel. It opens a friend selector that reports back through SetReceivers, then sends
 * through MessageManager. The selector reference blocks sending while the selector is open. The
 * selector is destroyed when the tab is disabled or closed with Back.
 */
using UnityEngine;
using System.Collections.Generic;

public class NewMessageTab : MonoBehaviour
{
    public GameObject mobileFriendSelectorPrefab;

    public MobileHUD mobileHUD;

    public UILabel toLabel;

    public UIInput messageInput;
    public UILabel messageLabel;

    private List<int> receiversIdList;
    private List<string> receiversNameList;

    private MobileFriendSelector mobileFriendSelector;

    void Awake()
    {
        receiversIdList = new List<int>();
        receiversNameList = new List<string>();
        messageLabel.text = Localization.instance.Get("Mobile_Write_Here");
    }

    void OnDisable()
    {
        // Destroys the selector's root, which is the parent of the component, so the selector does
        // not outlive the tab.
        if (mobileFriendSelector != null)
        {
            Destroy(mobileFriendSelector.transform.parent.gameObject);
        }
    }

    void OnAddPressed()
    {
        // The parent is found by the object name "Panel"; without one, no selector opens.
        GameObject panel = GameObject.Find("Panel");
        if (panel == null)
        {
            Debug.LogError("Parent Panel not found!!! ");
            return;
        }
        
        GameObject go = NGUITools.AddChild(panel, mobileFriendSelectorPrefab);

        // Raises the selector's depth by 60 so it draws above the tab.
        NGUITools.AdjustDepth(go, 60);

        mobileFriendSelector = go.GetComponentInChildren<MobileFriendSelector>();
        // Passes the tab's current id list so existing receivers start selected.
        mobileFriendSelector.Initialize(this, receiversIdList);
    }

    void OnBackPressed()
    {
        messageInput.value = string.Empty;

        if (mobileFriendSelector != null)
        {
            Destroy(mobileFriendSelector.transform.parent.gameObject);
        }

        mobileHUD.CloseNewMessageTab();
    }

    void OnSendPressed()
    {
        // Sending does nothing while a selector exists. A destroyed selector compares equal to
        // null in Unity, so sending works again once it closes.
        if (mobileFriendSelector != null) return;

        Message message = new Message();
        message.senderId = User.GetPlayerID();
        message.senderName = User.GetPlayerName();
        message.destIdList = receiversIdList;
        message.destNameList = receiversNameList;
        message.body = messageInput.value;

        MessageManager.Instance.SendMessage(message);

        // Reset input
        messageInput.value = string.Empty;

        mobileHUD.CloseNewMessageTab();
    }

    /// <summary>
    /// Both lists are cleared and refilled in the same order, so index i pairs an id with its name.
    /// Names {3:"Ann", 9:"Bo"} give the label "Ann, Bo".
    /// </summary>
    public void SetReceivers(Dictionary<int, string> receivers)
    {
        receiversIdList.Clear();
        receiversNameList.Clear();

        foreach (KeyValuePair<int,string> receiver in receivers)
        {
            receiversIdList.Add(receiver.Key);
            receiversNameList.Add(receiver.Value);
        }

        toLabel.text = string.Join(", ", receiversNameList.ToArray());
    }

    public void SetReceivers(int receiverId, string receiverName)
    {
        receiversIdList.Clear();
        receiversNameList.Clear();

        receiversIdList.Add(receiverId);
        receiversNameList.Add(receiverName);

        toLabel.text = string.Join(", ", receiversNameList.ToArray());
    }

    /// <summary>
    /// Takes the caller's list objects instead of filling the existing ones, so later changes
    /// through either reference are shared.
    /// </summary>
    public void SetReceivers(List<int> receiverIdList, List<string> receiverNameList)
    {
        this.receiversIdList = receiverIdList;
        this.receiversNameList = receiverNameList;

        toLabel.text = string.Join(", ", receiversNameList.ToArray());
    }

    public void ClearTab()
    {
        messageInput.value = string.Empty;
        receiversIdList.Clear();
        receiversNameList.Clear();

        toLabel.text = string.Empty;
    }
}
