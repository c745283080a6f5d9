/*
 * Builds a selectable list of the player's friends for a new message. Initialize stores the
 * calling tab and the ids already chosen, Start asks the server for the profile of every friend
 * id, and the success handler turns each returned JSON record into an entry under the table.
 * Server handlers are attached in OnEnable and removed in OnDisable. Accept gathers the selected
 * entries into an id-to-nickname map, hands it to the tab and destroys the selector's parent
 * object.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MobileFriendSelector : MonoBehaviour
{
    public GameObject mobileFriendEntryPrefab;
    public GameObject selectAllButton;
    public GameObject acceptButton;
    public UITable friendsTable;

    public UIScrollBar scrollBar;

    private NewMessageTab newMessageTab;

    private List<MobileFriendEntry> friendEntryList;

    private List<int> startingSelectedIdList;
    
    /// <summary>
    /// Must run before the first server reply, because the reply handler reads
    /// startingSelectedIdList and appends to friendEntryList.
    /// </summary>
    public void Initialize(NewMessageTab newMessageTab, List<int> selectedIdList)
    {
        this.newMessageTab = newMessageTab;

        startingSelectedIdList = selectedIdList;

        friendEntryList = new List<MobileFriendEntry>();
    }

	// Use this for initialization
	void Start ()
    {
        List<int> friendsList = User.GetFriendList();

        // With no friends, both buttons are hidden and no request is sent, so the list stays
        // empty.
        if (friendsList.Count == 0)
        {
            selectAllButton.gameObject.SetActive(false);
            acceptButton.gameObject.SetActive(false);
            return;
        }

        // Sends the ids as one comma-separated string, e.g. [12, 7] becomes "12,7".
        Server.GetUserList(Utils.Join<int>(",", friendsList.ToArray(), (i) => { return i.ToString(); }));
	}

    void OnEnable()
    {
        Server.getUserListSuccess += OnUserListSuccess;
        Server.getUserListFailed += OnUserListFailed;
    }

    void OnDisable()
    {
        Server.getUserListSuccess -= OnUserListSuccess;
        Server.getUserListFailed -= OnUserListFailed;
    }

    private void OnUserListSuccess(string result)
    {
        // The reply may be a JSON array of records or a single object, and both forms go through
        // ProcessUserParam.
        if (result.StartsWith("["))
        {
            IList jsonRes = (IList)MiniJSON.Json.Deserialize(result);

            foreach(IDictionary param in jsonRes)
            {
                ProcessUserParam(param);
            }
            
        }
        else
        {
            IDictionary jsonRes = (IDictionary)MiniJSON.Json.Deserialize(result);

            ProcessUserParam(jsonRes);
        }

        // reposition table
        friendsTable.Reposition();

        // The value ends at 0; setting 1 first makes the final assignment a change even when the
        // bar already sat at 0.
        scrollBar.value = 1;
        scrollBar.value = 0;
    }

    /// <summary>
    /// Each record must hold user_id, nickname, gender and an appareance_sets list, because the
    /// list's Count is read without a null check.
    /// </summary>
    private void ProcessUserParam(IDictionary param)
    {
        // create object
        GameObject mobileFriendEntryGameObject = NGUITools.AddChild(friendsTable.gameObject, mobileFriendEntryPrefab);

        MobileFriendEntry friendEntry = mobileFriendEntryGameObject.GetComponent<MobileFriendEntry>();
        friendEntry.PlayerId = Convert.ToInt32(param["user_id"]);
        friendEntry.playerLabel.text = (string)param["nickname"];

        List<int> appareanceSets = new List<int>();
        IList appareanceSetsJson = (IList)param["appareance_sets"];
        if (appareanceSetsJson.Count > 0)
        {
            for (int i = 0; i < appareanceSetsJson.Count; ++i)
                appareanceSets.Add(Convert.ToInt32(appareanceSetsJson[i]));
        }

        Gender gender = Gender.MALE;
        // A gender of 1 gives FEMALE, and any other value stays MALE.
        if (Convert.ToInt32(param["gender"]) == 1)
            gender = Gender.FEMALE;

        friendEntry.portrait.SetAppareance(appareanceSets, gender, "Mask");

        // check if is selected
        if (startingSelectedIdList.Contains(friendEntry.PlayerId))
        {
            friendEntry.SetSelected(true);
        }

        friendEntryList.Add(friendEntry);
    }

    private void OnUserListFailed(int errorcode, string result)
    {
        Debug.Log("User Error " + errorcode + ": " + result);
    }

    private void OnClosePressed()
    {
        Destroy(transform.parent.gameObject);
    }

    private void OnAcceptPressed()
    {
        // Keys are player ids, and values are the nicknames shown on the entries.
        Dictionary<int, string> receiversDic = new Dictionary<int, string>();
        for (int i = 0; i < friendEntryList.Count; ++i)
        {
            if (friendEntryList[i].Selected)
            {
                receiversDic.Add(friendEntryList[i].PlayerId, friendEntryList[i].playerLabel.text);
            }
        }

        // process and store in receivers
        newMessageTab.SetReceivers(receiversDic);

        // Destroy the selector
        Destroy(transform.parent.gameObject);
    }

    /// <summary>
    /// Only selects entries and never clears a selection.
    /// </summary>
    private void OnSelectAll()
    {
        for (int i = 0; i < friendEntryList.Count; ++i)
        {
            friendEntryList[i].SetSelected(true);
        }
    }
}
