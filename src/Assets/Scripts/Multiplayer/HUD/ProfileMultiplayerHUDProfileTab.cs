/*
 * Profile tab that shows another player's server profile. SetInfo resets every label to a
 * placeholder, positions the content and fetches user info at once if the tab is active; otherwise
 * OnEnable fetches when the tab is shown. The success handler fills the labels from the first
 * record of a JSON array, and two selector buttons switch between the profile and achievements
 * content.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ProfileMultiplayerHUDProfileTab : MonoBehaviour
{
    public UILabel locationLabel;
    public UILabel ageLabel;
    public UILabel universityLabel;

    public UILabel counterVotesLabel;
    public UILabel counterFriendsLabel;
    public UILabel counterStarsLabel;
    public UILabel counterAchievementsLabel;
    public UILabel counterLevelLabel;
    public ProgressBar expecienceProgressBar;

    public GameObject backButton;
    public Transform content;

    public GameObject profileSelector;
    public GameObject profileSelectorButton;
    public GameObject profileContent;

    public GameObject achievementsSelector;
    public GameObject achievementsSelectorButton;
    public GameObject achievementsContent;

    /// <summary>
    /// -1 means no player has been set yet, so OnEnable makes no request.
    /// </summary>
    private int playerID = -1;

    void OnEnable()
    {
        Server.getUserInfoSuccess += OnUserInfoSuccess;
        Server.getUserInfoFailed += OnUserInfoFailed;

        // Covers a tab that received SetInfo while inactive: the fetch happens now that it is
        // shown.
        if (playerID != -1)
        {
            Server.GetUserInfo(playerID);
        }
    }

    void OnDisable()
    {
        Server.getUserInfoSuccess -= OnUserInfoSuccess;
        Server.getUserInfoFailed -= OnUserInfoFailed;
    }

    public void SetInfo(int playerID, int playerPunID, bool self)
    {
        this.playerID = playerID;

        this.locationLabel.text = string.Empty;
        this.ageLabel.text = string.Empty;
        this.universityLabel.text = string.Empty;

        this.counterVotesLabel.text = "000";
        this.counterFriendsLabel.text = "000";
        this.counterStarsLabel.text = "000";
        this.counterAchievementsLabel.text = "000";
        this.counterLevelLabel.text = "000";
        // Counters start at 000 and the bar at 0 until the server answers.
        this.expecienceProgressBar.SetPercentage(0f);

        if (self)
        {
            backButton.SetActive(false);
            // Self view has no back button, and the content is shifted up 84 units; other players
            // keep it at the origin.
            content.localPosition = new Vector3(0f, 84f, 0f);
        }
        else
        {
            backButton.SetActive(true);
            content.localPosition = Vector3.zero;
        }

        // Inactive tabs skip the request here, because OnEnable makes it once they open.
        if (this.gameObject.GetActive())
        {
            Server.GetUserInfo(playerID);
        }
    }

    private void OnUserInfoSuccess(string result)
    {
        // Expects a JSON array of objects; only the first element is used because of the break,
        // and an empty array leaves the placeholders in place.
        foreach (IDictionary userData in (IList)MiniJSON.Json.Deserialize(result))
        {
            locationLabel.text = (string)userData["location"];
            ageLabel.text = Convert.ToInt32(userData["age"]) + " " + Localization.instance.Get("Profile_Multiplayer_Years");
            universityLabel.text = (string)userData["center"];
            // Counters are clamped to 0..999 and zero-padded: 7 shows as 007 and 1500 as 999.
            counterVotesLabel.text = Mathf.Clamp(Convert.ToInt32(userData["votes"]), 0, 999).ToString("000");
            counterFriendsLabel.text = Mathf.Clamp(Convert.ToInt32(userData["friends"]), 0, 999).ToString("000");
            counterStarsLabel.text = Mathf.Clamp(Convert.ToInt32(userData["stars"]), 0, 999).ToString("000");
            // Level comes from User.GetLevelFromExperience and is clamped and padded the same way.
            counterLevelLabel.text = Mathf.Clamp(User.GetLevelFromExperience(Convert.ToInt32(userData["experience"])), 0, 999).ToString("000");
            // The bar shows progress within the current 1000-point block: 2350 experience gives
            // 350 / 1000 = 0.35.
            expecienceProgressBar.SetPercentage(Convert.ToInt32(userData["experience"]) % 1000 / 1000f);
            break;
        }
    }

    private void OnUserInfoFailed(int errorcode, string result)
    {
        Debug.Log("User Info Error " + errorcode + ": " + result);
    }

    /// <summary>
    /// Profile and achievements each have a selected marker and a clickable button; pressing one
    /// shows its marker and content and swaps the other back to its button.
    /// </summary>
    void OnProfilePressed()
    {
		profileSelectorButton.SetActive(false);
        profileSelector.SetActive(true);

        achievementsSelector.SetActive(false);
        achievementsSelectorButton.SetActive(true);

        achievementsContent.SetActive(false);
        profileContent.SetActive(true);
	}
	
	void OnAchievementsPressed()
    {
        profileSelector.SetActive(false);
        profileSelectorButton.SetActive(true);

        achievementsSelectorButton.SetActive(false);
        achievementsSelector.SetActive(true);

        profileContent.SetActive(false);
        achievementsContent.SetActive(true);
	}
}
