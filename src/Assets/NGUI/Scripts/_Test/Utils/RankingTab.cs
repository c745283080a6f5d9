/*
 * Requests the ranking once at Start and rebuilds a scrollable table of RankingEntry rows whenever
 * the server answers. Handlers are attached in OnEnable, which Unity runs before Start, so the
 * first answer is heard. A success parses the JSON array into Ranking objects and refreshes the
 * table. A failure only logs, leaving the previous rows in place.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class RankingTab : MonoBehaviour
{
    public MobileHUD mobileHUD;

    public GameObject rankingEntryPrefab;

    public UIScrollView scrollView;

    public UITable table;

    private List<RankingEntry> rankingEntryList;
    private List<Ranking> rankingList;

    // Use this for initialization
    void Start()
    {
        rankingList = new List<Ranking>();
        rankingEntryList = new List<RankingEntry>();

        Server.getRanking();
    }

    public void RefreshRankingList()
    {
        // While the table is hidden the parsed list is kept, but it is shown only when another
        // answer arrives.
        if (!table.gameObject.GetActive())
            return;

        rankingEntryList.Clear();

        while (table.transform.childCount > 0)
        {
            DestroyImmediate(table.transform.GetChild(0).gameObject);
        }

        for (int i = 0; i < rankingList.Count; ++i)
        {
            GameObject entryGameObject = NGUITools.AddChild(table.gameObject, rankingEntryPrefab);
            RankingEntry rankingEntry = entryGameObject.GetComponent<RankingEntry>();
            rankingEntry.Initialize(this, rankingList[i]);
            rankingEntryList.Add(rankingEntry);
        }

        table.Reposition();
        // After a rebuild, the scroll view returns to its start so the top ranks are visible.
        scrollView.ResetPosition();
    }

    void OnEnable()
    {
        Server.getRankingSuccess += OnGetRankingSuccess;
        Server.getRankingFailed += OnGetRankingFailed;
    }

    void OnDisable()
    {
        Server.getRankingSuccess -= OnGetRankingSuccess;
        Server.getRankingFailed -= OnGetRankingFailed;
    }

    public void OnGetRankingSuccess(string result)
    {
        Debug.Log("OnGetRankingSuccess success");

        rankingList.Clear();

        // The result is expected to be a JSON array of objects with position, score and userData.
        // MiniJSON returns numbers as boxed long or double, so Convert.ToInt32 is used rather than
        // a cast.
        IList jsonRes = (IList)MiniJSON.Json.Deserialize(result);

        foreach (IDictionary param in jsonRes)
        {
            Ranking ranking = new Ranking();
            ranking.position = Convert.ToInt32(param["position"]);
            ranking.score = Convert.ToInt32(param["score"]);

            IDictionary userData = (IDictionary)param["userData"];
            // With no userData, name, gender and appearance sets keep the Ranking defaults.
            if (userData != null)
            {
                ranking.name = (string)userData["nickname"];
                // Only gender 1 changes the value; any other number leaves the default.
                if (Convert.ToInt32(userData["gender"]) == 1)
                    ranking.gender = Gender.FEMALE;

                // Whenever userData is present, appareance_sets must be present too, because Count
                // is read on it without a null check.
                IList appareanceSetsJson = (IList)userData["appareance_sets"];
                for (int i = 0; i < appareanceSetsJson.Count; ++i)
                    ranking.appareance_sets.Add(Convert.ToInt32(appareanceSetsJson[i]));
            }

            rankingList.Add(ranking);
        }

        RefreshRankingList();
    }

    public void OnGetRankingFailed(int errorCode, string result)
    {
        Debug.Log("OnGetRankingFailed " + errorCode + " - " + result);
    }
}
