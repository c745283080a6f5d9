/*
 * Shows a reward tab that totals the stars earned across all activity missions and asks the server
 * for the current course's rewards. When the server replies, each reward button shows its star
 * price and is styled as unlocked if the price is no more than the owned stars. Initialize must
 * run first, because it stores the star total the reply handler compares against and the parent
 * tab used to go back.
 */
using System; 
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public class MissionDiaryHUDTabReward : MonoBehaviour{
	public List<UILabel> starCounterLabelList;
	public List<GameObject> buttonsList;
	private MissionDiaryHUDTabBase baseTab;
	private int ownedStars;
	
	public MissionDiaryHUDTabReward() {}
	
	/// <summary>
	/// Removing each handler before adding it keeps one subscription per event, even when
	/// Initialize calls this again while the component is already enabled.
	/// </summary>
	private void OnEnable(){
		Server.getRewardsSuccess -= OnGetRewardsSuccess;
		Server.getRewardsFailed -= OnGetRewardsFailed;
		Server.getRewardsSuccess += OnGetRewardsSuccess;
		Server.getRewardsFailed += OnGetRewardsFailed;
	}
	
	private void OnDisable(){
		Server.getRewardsSuccess -= OnGetRewardsSuccess;
		Server.getRewardsFailed -= OnGetRewardsFailed;
	}
	
	private void OnGetRewardsSuccess(string result){
		IList rewardsList = (IList)Json.Deserialize(result);
		
		// Reward i fills button i, in list order.
		for(int i = 0; i < rewardsList.Count; i++){
			IDictionary individualReward = (IDictionary)rewardsList[i];
			buttonsList[i].transform.Find("starsNumber").GetComponent<UILabel>().text = individualReward["stars_price"].ToString();			
			
			// With 5 owned stars, a price of 3 gets the check mark and lighter backgrounds. A
			// price of 8 only gets the dimmer description color.
			if(System.Convert.ToInt32(individualReward["stars_price"]) <= ownedStars){
				buttonsList[i].transform.Find("description").GetComponent<UILabel>().color = new Color32(105, 102, 84, 255);
				buttonsList[i].transform.Find("check").gameObject.SetActive(true);
				buttonsList[i].transform.Find("bg").GetComponent<UISprite>().color = new Color32(227, 224, 201, 255);
				buttonsList[i].transform.Find("reward_bg").GetComponent<UISprite>().color = new Color32(200, 193, 147, 255);
			}else{
				buttonsList[i].transform.Find("description").GetComponent<UILabel>().color = new Color32(163, 160, 129, 255);	
			}	
		}
	}
	
	private void OnGetRewardsFailed(int errorcode, string error){
		Debug.Log("GET REWARDS FAILED: " + errorcode + ":" + error);
	}
	public void Clear()
	{
	}
	
	public void Initialize(MissionDiaryHUDTabBase baseTab)
	{
		Clear();
		OnEnable();
		this.baseTab = baseTab;		
		ownedStars = SetTotalStars();
		Server.GetRewardsByLevel(User.GetCourseID());
		
		// The first button is marked unlocked from the local star total alone, without waiting for
		// the server reply.
		if(ownedStars >= 3){
			buttonsList[0].transform.Find("check").gameObject.SetActive(true);
			buttonsList[0].transform.Find("rewardSprite").GetComponent<UISprite>().spriteName = "shirt_gamer";
			buttonsList[0].transform.Find("rewardSprite").GetComponent<UISprite>().MakePixelPerfect();
			buttonsList[0].transform.Find("bg").GetComponent<UISprite>().color = new Color32(227, 224, 201, 255);
			buttonsList[0].transform.Find("reward_bg").GetComponent<UISprite>().color = new Color32(200, 193, 147, 255);
		}
	}
	
	private int SetTotalStars(){
		int totalStars = 0;
		for (int i = 0; i < Singleton<ActivityManager>.Instance.ActivityMissionList.Count; i++)
			totalStars += Singleton<ActivityManager>.Instance.ActivityMissionList[i].GetTotalStars();
		
		// The "000" format pads to three digits, so 7 becomes "007" with one digit per label. A
		// total of 1234 shows only 1, 2 and 3.
		string stars = totalStars.ToString("000");
		starCounterLabelList[0].text = "" + stars[0];
		starCounterLabelList[1].text = "" + stars[1];
		starCounterLabelList[2].text = "" + stars[2];

		return totalStars;
	}
	
	/// <summary>
	/// Hides this tab and reshows the parent tab saved by Initialize.
	/// </summary>
	private void OnBackPressed()
	{
		gameObject.SetActive(false);
		baseTab.gameObject.SetActive(true);
	}
}
