/*
 * Lights the new-activities icon on the HUD button when social activities are pending, or, failing
 * that, when the server's reply carries a non-empty work URL. OnEnable subscribes the reply
 * handler before Start runs, so the reply to the request sent from Start is caught. OnDisable
 * removes the handler again.
 */
using UnityEngine;
using System.Collections;

using JsonSerializer = MiniJSON.Json;
using System.Collections.Generic;
using System;

public class HUDButtonMissionDiary : MonoBehaviour
{
    public GameObject newActivitiesIcon;

    // Use this for initialization
    void Start()
    {
        if (ActivityManager.Instance.HasPendingSocialActivities)
        {
            this.ShowNotification();
        }
        else
        {
            // The server is only asked when no social activity is pending, so the icon is shown by
            // at most one of the two paths.
            Server.LTMGetUserLMSData(User.GetPlayerID(), User.GetCourseID());
        }
    }

    void OnEnable()
    {
        Server.LTMGetLMSDataSuccess += this.OnGetDataSuccess;
    }

    void OnDisable()
    {
        Server.LTMGetLMSDataSuccess -= this.OnGetDataSuccess;
    }

    private void OnGetDataSuccess(string result)
    {
        IDictionary dataDict = (IDictionary)JsonSerializer.Deserialize(result);
        var url = (string)dataDict["url_lmswork"];

        // ¿Tiene la actividad de trabajo lista para jugar?
        if (url != null && url != String.Empty)
        {
            this.ShowNotification();
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void ShowNotification()
    {
        this.newActivitiesIcon.SetActive(true);
    }
}
