/*
 * Sends the game's HTTP requests to two back ends, a game server and an LTM server, and reports
 * each result through a pair of static events. Each public static method builds a route and, where
 * needed, a body dictionary, then starts the doRequest coroutine on the singleton instance with
 * the success and failure events as they stand at that moment. doRequest serializes the body to
 * JSON, adds the shared headers and bearer token, and polls the request once per frame until it
 * finishes or sixty seconds pass. It then calls the failure handler with a status and message, or
 * the success handler with the raw response text. A single loading flag on the instance is set
 * while a request runs, and many methods drop their call when it is set. The Create*Data methods
 * build Tin Can statement dictionaries for LTMpostTincanStatements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using HTTP;
using System.Text;
using UnityEngine;

/// <summary>
/// Callers use only the static methods. Instance is used to run each request as a coroutine and to
/// hold the shared loading flag, so a Server instance must exist before any of these methods is
/// called.
/// </summary>
public class Server : Singleton<Server> {
 
	/// <summary>
	/// Set true at the start of doRequest and false on every way out: timeout, missing response,
	/// error status or success. It is one flag for all requests, so when two run at once, the first
	/// to finish clears it while the other is still in flight. Methods that test it return without
	/// sending and without raising either event, so a caller waiting on an event hears nothing.
	/// </summary>
	private bool loading;

	/// <summary>
	/// Read once, when the class is first initialized, from the environment variable, with the
	/// literal used when the variable is unset. Routes are appended by plain concatenation, so the
	/// base must end in a slash: "login" becomes ".../login".
	/// </summary>
	private static string gameServerURL = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "https://game.example/";
	/// <summary>
	/// Base for LTM routes, resolved the same way; changing the environment variable after first
	/// use has no effect here.
	/// </summary>
	private static string ltmServerURL = Environment.GetEnvironmentVariable("LTM_SERVER_URL") ?? "https://ltm.example/api/v1/";
	/// <summary>
	/// Seconds of accumulated frame time that doRequest waits before it reports status 408.
	/// </summary>
	private static float serverTimeOut = 60f;

	/// <summary>
	/// Sent unchanged as the Platform header on every request.
	/// </summary>
	private static string platform = "Standalone"; 

	/// <summary>
	/// Returns the game base URL as it was resolved at class initialization.
	/// </summary>
	public static string getGameServerURL () { return gameServerURL; }

	#region headers

	/// <summary>
	/// Adds the headers every request carries: the JSON content type, the versioned Accept type,
	/// the Platform value and a fixed Variant. r is passed by ref, but the method only adds headers
	/// and never replaces the request object.
	/// </summary>
	private void AddJSONHeaders(ref Request r) {
		r.AddHeader("Content-Type", "application/json");
		r.AddHeader("Accept", "application/vnd.belravel+json; version=1");
		r.AddHeader("Platform", platform);
		r.AddHeader("Variant", "B2B");
	}

	/// <summary>
	/// The game access token is read from User each time a request is built, so a token set after
	/// login is used by the next request. doRequest adds this header to LTM requests as well; many
	/// LTM routes also carry the LTM token in their query string.
	/// </summary>
	private void AddAuthentication(ref Request r) {
		r.AddHeader("Authorization", "Bearer " + GetAccessToken());
	}

	private string GetAccessToken () {
		return User.GetAccessToken();	
	}

	/// <summary>
	/// Read when each LTM route string is built, not when the request is sent.
	/// </summary>
	private string GetLTMAccessToken () {
		return User.GetLTMAccessToken();
	}

	#endregion
	
#region LoginGame
	/// <summary>
	/// The success handler receives the raw response text. The failure handler receives the HTTP
	/// status, or 408 on timeout or 500 when no response arrived, plus a message. Every event pair
	/// in this class has this shape.
	/// </summary>
	public static event Action<string> loginSuccess;
	public static event Action<int, string> loginFailed;
	
	/// <summary>
	/// Posts the credentials and profile fields as one JSON object to the game server. The call is
	/// dropped while loading is set. The event delegates are read when this method runs, so a
	/// handler subscribed afterwards does not see this result.
	/// </summary>
	public static void Login(string email, string password, int user_id, string name, string surname) {
		if(!Instance.loading) {
			string route = "login";
			IDictionary messageBody = new Dictionary<string, object>();
			messageBody.Add("email", email);
			messageBody.Add("passwd", password);
			messageBody.Add("user_id", user_id);
			messageBody.Add("name", name);
			messageBody.Add("surname", surname);
			Instance.StartCoroutine(Instance.doRequest("post", gameServerURL + route, messageBody, Server.loginSuccess, Server.loginFailed));
		}
	}
#endregion

#region User
	
	/// <summary>
	/// Each method below passes only its own pair to doRequest, so subscribers of one pair never
	/// receive another route's results.
	/// </summary>
	public static event Action<string> getHomeSuccess;
	public static event Action<int, string> getHomeFailed;

	public static event Action<string> getHouseSuccess;
	public static event Action<int, string> getHouseFailed;

	public static event Action<string> getUserSuccess;
	public static event Action<int, string> getUserFailed;

	public static event Action<string> getUserInfoSuccess;
	public static event Action<int, string> getUserInfoFailed;

	public static event Action<string> getUserListSuccess;
	public static event Action<int, string> getUserListFailed;

	public static event Action<string> getFriendsSuccess;
	public static event Action<int, string> getFriendsFailed;

	public static event Action<string> getRewardsSuccess;
	public static event Action<int, string> getRewardsFailed;

	public static event Action<string> getTutorialSuccess;
	public static event Action<int, string> getTutorialFailed;

	public static event Action<string> getMissionSuccess;
	public static event Action<int, string> getMissionFailed;

	public static event Action<string> getMissionTheorySuccess;
	public static event Action<int, string> getMissionTheoryFailed;

	public static event Action<string> postMissionSuccess;
	public static event Action<int, string> postMissionFailed;

	public static event Action<string> putBlockUserSuccess;
	public static event Action<int, string> putBlockUserFailed;

	public static event Action<string> putAddFriendSuccess;
	public static event Action<int, string> putAddFriendFailed;

	public static event Action<string> putDeleteFriendSuccess;
	public static event Action<int, string> putDeleteFriendFailed;

	public static event Action<string> putAddVoteSuccess;
	public static event Action<int, string> putAddVoteFailed;

	public static event Action<string> setTutorialCheckpointSuccess;
	public static event Action<int, string> setTutorialCheckpointFailed;

	public static event Action<string> putUnblockUserSuccess;
	public static event Action<int, string> putUnblockUserFailed;

	public static event Action<string> getMessagesSuccess;
	public static event Action<int, string> getMessagesFailed;

	public static event Action<string> getRankingSuccess;
	public static event Action<int, string> getRankingFailed;
	
	public static event Action<string> postScoreSuccess;
	public static event Action<int, string> postScoreFailed;

	public static event Action<string> postMessageSuccess;
	public static event Action<int, string> postMessageFailed;

	public static event Action<string> deleteMessageSuccess;
	public static event Action<int, string> deleteMessageFailed;

	public static event Action<string> postMessageReadSuccess;
	public static event Action<int, string> postMessageReadFailed;

	public static event Action<string> putMessageGiftAcceptSuccess;
	public static event Action<int, string> putMessageGiftAcceptFailed;

	public static event Action<string> putMessageGiftRejectSuccess;
	public static event Action<int, string> putMessageGiftRejectFailed;

	public static event Action<string> putMissionSuccess;
	public static event Action<int, string> putMissionFailed;

	public static event Action<string> postMissionProgressSuccess;
	public static event Action<int, string> postMissionProgressFailed;
	
	public static event Action<string> getMissionProgressSuccess;
	public static event Action<int, string> getMissionProgressFailed;

	public static event Action<string> getMissionsListSuccess;
	public static event Action<int, string> getMissionsListFailed;
	
	public static event Action<string> getFurnitureShopItemsSuccess;
	public static event Action<int, string> getFurnitureShopItemsFailed;

	public static event Action<string> getShopItemsByIDSuccess;
	public static event Action<int, string> getShopItemsByIDFailed;

	public static event Action<string> getShopItemByAssetIdSuccess;
	public static event Action<int, string> getShopItemByAssetIdFailed;

	public static event Action<string> getShopItemsByIDandAssetIDSuccess;
	public static event Action<int, string> getShopItemsByIDandAssetIDFailed;

	public static event Action<string> getAvatarItemsSuccess;
	public static event Action<int, string> getAvatarItemsFailed;

	public static event Action<string> getAvatarItemByIdSuccess;
	public static event Action<int, string> getAvatarItemByIdFailed;

	public static event Action<string> getFoodItemsSuccess;
	public static event Action<int, string> getFoodItemsFailed;

	public static event Action<string> getPurchaseablesSuccess;
	public static event Action<int, string> getPurchaseablesFailed;

	public static event Action<string> getProcessedPurchasesSuccess;
	public static event Action<int, string> getProcessedPurchasesFailed;

	public static event Action<string> verifyPurchaseSuccess;
	public static event Action<int, string> verifyPurchaseFailed;

	public static event Action<string> getGlossarySuccess;
	public static event Action<int, string> getGlossaryFailed;

	public static event Action<string> unlockGlossaryWordSuccess;
	public static event Action<int, string> unlockGlossaryWordFailed;

	public static event Action<string> practiceGlossaryWordSuccess;
	public static event Action<int, string> practiceGlossaryWordFailed;

	public static event Action<string> getWorksSuccess;
	public static event Action<int, string> getWorksFailed;

	public static event Action<string> getWorkByIdSuccess;
	public static event Action<int, string> getWorkByIdFailed;
	
	/// <summary>
	/// GET with no body. Methods without a loading test, like this one, always send, and when they
	/// finish they also clear the shared flag.
	/// </summary>
	public static void GetHome(int playerID) {
		string route = "homes/"+playerID;
		Instance.StartCoroutine(Instance.doRequest("get", gameServerURL+route, null, Server.getHomeSuccess, Server.getHomeFailed));
	}

	/// <summary>
	/// The house name goes into the path as is, without escaping.
	/// </summary>
	public static void GetHouse(string houseName) {
		string route = "houses/"+houseName;
		Instance.StartCoroutine(Instance.doRequest("get", gameServerURL+route, null, Server.getHouseSuccess, Server.getHouseFailed));
	}

	public static void GetUser(int userId) {
		string route = "users/" + userId;
		Instance.StartCoroutine (Instance.doRequest ("get", gameServerURL + route, null, Server.getUserSuccess, Server.getUserFailed));
	}

	/// <summary>
	/// The course ID comes from User at call time; for example, user 42 in course 7 gives
	/// "users/userinfo/42?course_id=7".
	/// </summary>
	public static void GetUserInfo(int userId) {
		string route = "users/userinfo/"+userId+"?course_id="+User.GetCourseID();
		Instance.StartCoroutine (Instance.doRequest ("get", gameServerURL + route, null, Server.getUserInfoSuccess, Server.getUserInfoFailed));
	}

	/// <summary>
	/// The ID string is appended to the path unchanged, so it must already be in the form the route
	/// accepts.
	/// </summary>
	public static void GetUserList(string userIDList) {
		string route = "users/"+userIDList;
		Instance.StartCoroutine (Instance.doRequest ("get", gameServerURL + route, null, Server.getUserListSuccess, Server.getUserListFailed));
	}

	/// <summary>
	/// The route is built from the current player's ID read from User.
	/// </summary>
	public static void GetFriends(int userId) {
		string route = "friends/"+User.GetPlayerID();
		Instance.StartCoroutine (Instance.doRequest ("get", gameServerURL + route, null, Server.getFriendsSuccess, Server.getFriendsFailed));
	}
	/// <summary>
	/// For example, level 3 requests "rewards/3".
	/// </summary>
	public static void GetRewardsByLevel(int level) {
		string route = "rewards/" + level;
		Instance.StartCoroutine(Instance.doRequest("get", gameServerURL + route, null, Server.getRewardsSuccess, Server.getRewardsFailed));
	}

	public static void GetTutorialData() {
		string route = "tutorial";
		Instance.StartCoroutine(Instance.doRequest("get", gameServerURL + route, null, Server.getTutorialSuccess, Server.getTutorialFailed));
	}

	/// <summary>
	/// Dropped while loading is set, so a second call made before the first finishes sends nothing.
	/// </summary>
	public static void GetMissionData(int missionID) {
		if(!Instance.loading) {
			
			string route = "missions/"+missionID;
			Instance.StartCoroutine(Instance.doRequest("get", gameServerURL+route, null, Server.getMissionSuccess, Server.getMissionFailed));
		}
	}

	/// <summary>
	/// No loading test, so this can run alongside GetMissionData.
	/// </summary>
	public static void GetMissionTheory (int missionID) {
		string route = "missions/theory/"+missionID;
		Instance.StartCoroutine(Instance.doRequest("get", gameServerURL+route, null, Server.getMissionTheorySuccess, Server.getMissionTheoryFailed));
	}

	/// <summary>
	/// Sends all mission fields as one JSON object, with actions serialized as a nested array.
	/// PutMission sends the identical body with PUT to the same route.
	/// </summary>
	public static void PostMission(int mission_id, string title, string scene, string description, IList actions, string lexical_content, string grammar_content, string functional_content, string objectives, string context) {
		IDictionary mission = new Dictionary<string, object> ();
		mission.Add ("mission_id", mission_id);
		mission.Add ("title", title);
		mission.Add ("scene", scene);
		mission.Add ("description", description);
		mission.Add ("actions", actions);
		mission.Add ("lexical_content", lexical_content);
		mission.Add ("grammar_content", grammar_content);
		mission.Add ("functional_content", functional_content);
		mission.Add ("objectives", objectives);
		mission.Add ("context", context);

		string route = "missions";
		Instance.StartCoroutine(Instance.doRequest("post", gameServerURL+route, mission, Server.postMissionSuccess, Server.postMissionFailed));
	}

	/// <summary>
	/// The current player's ID goes in the path and the target's ID in the query. The request has
	/// no body.
	/// </summary>
	public static void putBlockUser(int blockedId) {
		string route = "users/blockuser/"+User.GetPlayerID()+"?blocked_id="+blockedId;
		Instance.StartCoroutine(Instance.doRequest("put", gameServerURL+route, null, Server.putBlockUserSuccess, Server.putBlockUserFailed));
	}

	/// <summary>
	/// Uses the same path-and-query pattern as putBlockUser, with no body.
	/// </summary>
	public static void putAddFriend(int friendId) {
		string route = "friends/addfriend/"+User.GetPlayerID()+"?friend_id="+friendId;
		Instance.StartCoroutine(Instance.doRequest("post", gameServerURL+route, null, Server.putAddFriendSuccess, Server.putAddFriendFailed));
	}

	public static void putDeleteFriend(int friendId) {
		string route = "friends/deletefriend/"+User.GetPlayerID()+"?friend_id="+friendId;
		Instance.StartCoroutine(Instance.doRequest("put", gameServerURL+route, null, Server.putDeleteFriendSuccess, Server.putDeleteFriendFailed));
	} 
	
	/// <summary>
	/// The route holds only the vote ID; no player ID is added here.
	/// </summary>
	public static void putAddVote(int voteID){
		string route = "users/addvote/"+voteID;
		Instance.StartCoroutine(Instance.doRequest("put", gameServerURL+route, null, Server.putAddVoteSuccess, Server.putAddVoteFailed));
	} 

	/// <summary>
	/// The checkpoint travels in the query string under the current player's path; no body is sent.
	/// </summary>
	public static void setTutorialCheckpoint(int checkpoint) {
		string route = "users/tutorial_checkpoint/"+User.GetPlayerID()+"?tutorial_checkpoint="+checkpoint;
		Instance.StartCoroutine(Instance.doRequest("put", gameServerURL+route, null, Server.setTutorialCheckpointSuccess, Server.setTutorialCheckpointFailed));
	}

	public static void putUnblockUser(int unblockedId) {
		string route = "users/unblockuser/"+User.GetPlayerID()+"?blocked_id="+unblockedId;
		Instance.StartCoroutine(Instance.doRequest("put", gameServerURL+route, null, Server.putUnblockUserSuccess, Server.putUnblockUserFailed));
	}

	/// <summary>
	/// Fetches messages for the player whose ID User holds at call time.
	/// </summary>
	public static void getMessages() {
		string route = "messages/"+User.GetPlayerID();
		Instance.StartCoroutine(Instance.doRequest("get", gameServerURL+route, null, Server.getMessagesSuccess, Server.getMessagesFailed));
	}

	public static void getRanking() {
		string route = "scores";
		Instance.StartCoroutine(Instance.doRequest("get", gameServerURL+route, null, Server.getRankingSuccess, Server.getRankingFailed));
	}

	/// <summary>
	/// The score is always tied to the current player's ID from User, not to a caller-supplied ID.
	/// </summary>
	public static void postScore(int score) {
		string route = "scores";
		IDictionary messageBody = new Dictionary<string, object>();
		messageBody.Add("user_id", User.GetPlayerID());
		messageBody.Add("score", score);
		Instance.StartCoroutine(Instance.doRequest("post", gameServerURL+route, messageBody, Server.postScoreSuccess, Server.postScoreFailed));
	}

	/// <summary>
	/// user_to is serialized as a JSON array of recipients. The sender is always the current
	/// player. The optional asset fields form an attachment that is sent only when asset_id differs
	/// from its default.
	/// </summary>
	public static void postMessage(IList user_to, string message, int asset_id = -1, string asset_category = "", string asset_thumb = "") {
		string route = "messages";
		IDictionary messageBody = new Dictionary<string, object>();
		messageBody.Add("user_from", User.GetPlayerID());
		messageBody.Add("user_to", user_to);
		messageBody.Add("message", message);

		// Only the exact value -1 leaves the asset fields out. Any other value, including 0 or -2,
		// adds all three, with empty strings for category and thumb if they were not passed.
		if (asset_id != -1) {
			messageBody.Add("asset_id", asset_id);
			messageBody.Add("asset_category", asset_category);
			messageBody.Add("asset_thumb", asset_thumb);
		}

		Instance.StartCoroutine(Instance.doRequest("post", gameServerURL+route, messageBody, Server.postMessageSuccess, Server.postMessageFailed));
	}

	/// <summary>
	/// DELETE with a JSON body holding the player and message IDs; the message ID is not in the
	/// path.
	/// </summary>
	public static void deleteMessage(string messageId) {
		string route = "messages";
		IDictionary messageBody = new Dictionary<string, object>();
		messageBody.Add("user_id", User.GetPlayerID());
		messageBody.Add("id", messageId);
		Instance.StartCoroutine(Instance.doRequest("delete", gameServerURL+route, messageBody, Server.deleteMessageSuccess, Server.deleteMessageFailed));
	}

	/// <summary>
	/// Marks the message read for the current player; the ID is sent as a string, exactly as given.
	/// </summary>
	public static void postMessageRead(string messageId) {
		string route = "messages/read";
		IDictionary messageBody = new Dictionary<string, object>();
		messageBody.Add("user_id", User.GetPlayerID());
		messageBody.Add("id", messageId);
		Instance.StartCoroutine(Instance.doRequest("post", gameServerURL+route, messageBody, Server.postMessageReadSuccess, Server.postMessageReadFailed));
	}

	/// <summary>
	/// Only the message ID is sent; no player ID goes into the body.
	/// </summary>
	public static void putMessageGiftAccept(string messageId) {
		string route = "messages/acceptgift";
		IDictionary messageBody = new Dictionary<string, object>();
		messageBody.Add("id", messageId);
		Instance.StartCoroutine(Instance.doRequest("put", gameServerURL+route, messageBody, Server.putMessageGiftAcceptSuccess, Server.putMessageGiftAcceptFailed));
	}

	/// <summary>
	/// Has the same body shape as putMessageGiftAccept, on the reject route.
	/// </summary>
	public static void putMessageGiftReject(string messageId) {
		string route = "messages/rejectgift";
		IDictionary messageBody = new Dictionary<string, object>();
		messageBody.Add("id", messageId);
		Instance.StartCoroutine(Instance.doRequest("put", gameServerURL+route, messageBody, Server.putMessageGiftRejectSuccess, Server.putMessageGiftRejectFailed));
	}
	
	/// <summary>
	/// The body matches PostMission key for key; only the HTTP verb differs.
	/// </summary>
	public static void PutMission(int mission_id, string title, string scene, string description, IList actions, string lexical_content, string grammar_content, string functional_content, string objectives, string context) {
		IDictionary mission = new Dictionary<string, object> ();
		mission.Add ("mission_id", mission_id);
		mission.Add ("title", title);
		mission.Add ("scene", scene);
		mission.Add ("description", description);
		mission.Add ("actions", actions);
		mission.Add ("lexical_content", lexical_content);
		mission.Add ("grammar_content", grammar_content);
		mission.Add ("functional_content", functional_content);
		mission.Add ("objectives", objectives);
		mission.Add ("context", context);

		string route = "missions";
		Instance.StartCoroutine(Instance.doRequest("put", gameServerURL+route, mission, Server.putMissionSuccess, Server.putMissionFailed));
	}
	
	/// <summary>
	/// Optional values use sentinels: -1 for the star counts and the checkpoint, and an empty
	/// string for reflection. Each sentinel keeps its key out of the body. For example,
	/// PostMissionProgress(5, 12, 3, exercises_stars: 2) sends user_id 5, activity_id 12,
	/// mission_id 3, course_id from User, both answer counts as 0, is_mission_end false and
	/// exercises_stars 2, with no dictionary_stars, checkpoint or reflection.
	/// </summary>
	public static void PostMissionProgress (int user_id, int activity_id, int mission_id, int exercises_stars = -1, int dictionary_stars = -1, int checkpoint = -1, string reflection = "", int correctanswers = 0, int wronganswers = 0, bool isMissionEnd = false) {
		IDictionary missionProgress = new Dictionary<string, object> ();
		missionProgress.Add ("user_id", user_id);
		missionProgress.Add ("activity_id", activity_id);
		missionProgress.Add ("mission_id", mission_id);
		missionProgress.Add ("course_id", User.GetCourseID());
		missionProgress.Add ("mission_correctanswers", correctanswers);
		missionProgress.Add ("mission_wronganswers", wronganswers);
		missionProgress.Add("is_mission_end", isMissionEnd);

		// The test is "greater than -1", so 0 is a real value and is sent, while -1 and anything
		// lower leave the key out.
		if(exercises_stars > -1)
			missionProgress.Add ("exercises_stars", exercises_stars);

		if(dictionary_stars > -1)
			missionProgress.Add ("dictionary_stars", dictionary_stars);

		if(checkpoint > -1)
			missionProgress.Add ("checkpoint", checkpoint);

		// Only an exactly empty string is omitted; whitespace-only text is still sent.
		if(reflection != string.Empty)
			missionProgress.Add ("reflection", reflection);
		
		// Hands the finished dictionary to the other overload, which does the sending.
		PostMissionProgress(missionProgress);
	}

	/// <summary>
	/// Posts the dictionary exactly as given. A caller that builds its own skips the course_id and
	/// sentinel handling of the other overload.
	/// </summary>
	public static void PostMissionProgress (IDictionary missionProgress) {

		string route = "missionsprogress";
		Instance.StartCoroutine(Instance.doRequest("post", gameServerURL+route, missionProgress, Server.postMissionProgressSuccess, Server.postMissionProgressFailed));
	}
	
	/// <summary>
	/// Dropped while loading is set. For example, player 42, course 7 and mission 3 give
	/// "missionsprogress/42?course_id=7&amp;mission_id=3".
	/// </summary>
	public static void GetMissionProgress(int missionID){
		if(!Instance.loading) {
			string route = "missionsprogress/" + User.GetPlayerID()+"?course_id="+User.GetCourseID()+"&mission_id="+missionID;
			Instance.StartCoroutine(Instance.doRequest("get", gameServerURL+route, null, Server.getMissionProgressSuccess, Server.getMissionProgressFailed));
		}
	}
	
	/// <summary>
	/// Same route as GetMissionProgress without mission_id, and it sends even while loading is set.
	/// </summary>
	public static void GetMissionsList() {
		string route = "missionsprogress/" + User.GetPlayerID()+"?course_id="+User.GetCourseID();
		Instance.StartCoroutine(Instance.doRequest("get", gameServerURL+route, null, Server.getMissionsListSuccess, Server.getMissionsListFailed));
	}

	public static void GetFurnitureShopItems() {
		string route = "shopitems/furniture";		
		Instance.StartCoroutine(Instance.doRequest("get", gameServerURL+route, null, Server.getFurnitureShopItemsSuccess, Server.getFurnitureShopItemsFailed));
	}

	/// <summary>
	/// The ids string is placed in the path unchanged; the call is dropped while loading is set.
	/// </summary>
	public static void GetShopItemsByID(string ids) {
		if(!Instance.loading) {
			string route = "shopitems/" + ids;		
			Instance.StartCoroutine(Instance.doRequest("get", gameServerURL+route, null, Server.getShopItemsByIDSuccess, Server.getShopItemsByIDFailed));
		}
	}

	public static void GetShopItemByAssetId(int asset_id) {
		if(!Instance.loading) {
			string route = "shopitems/asset/" + asset_id;		
			Instance.StartCoroutine(Instance.doRequest("get", gameServerURL+route, null, Server.getShopItemByAssetIdSuccess, Server.getShopItemByAssetIdFailed));
		}
	}

	/// <summary>
	/// Builds "shopitems/idandasset/{ids}?asset_ids={asset_ids}" from the two strings without
	/// escaping either.
	/// </summary>
	public static void GetShopItemsByIDandAssetID(string ids, string asset_ids) {
		if(!Instance.loading) {
			string route = "shopitems/idandasset/" + ids+"?asset_ids="+asset_ids;		
			Instance.StartCoroutine(Instance.doRequest("get", gameServerURL+route, null, Server.getShopItemsByIDandAssetIDSuccess, Server.getShopItemsByIDandAssetIDFailed));
		}
	}

	public static void GetAvatarItems() {
		if(!Instance.loading) {
			string route = "shopitems/avatar";		
			Instance.StartCoroutine(Instance.doRequest("get", gameServerURL+route, null, Server.getAvatarItemsSuccess, Server.getAvatarItemsFailed));
		}
	}

	/// <summary>
	/// Joins the IDs into the path with commas. For example, {4, 9, 15} gives
	/// "shopitems/avataritem/4,9,15". An empty array leaves the route ending in a slash, and a null
	/// array throws at Length.
	/// </summary>
	public static void GetAvatarItemById(int[] item_id) {
		if(!Instance.loading) {

			string route = "shopitems/avataritem/";
			for(var i=0; i < item_id.Length; i++){
				// Every element but the last gets a trailing comma, so the list never ends in one.
				if(i < item_id.Length - 1)
				{
					route += item_id[i]+",";
				}
				else
				{
					route += item_id[i];
				}

			}
			Instance.StartCoroutine(Instance.doRequest("get", gameServerURL+route, null, Server.getAvatarItemByIdSuccess, Server.getAvatarItemByIdFailed));
		}
	}

	public static void GetFoodItems() {
		if(!Instance.loading) {
			string route = "shopitems/food";		
			Instance.StartCoroutine(Instance.doRequest("get", gameServerURL+route, null, Server.getFoodItemsSuccess, Server.getFoodItemsFailed));
		}
	}

	/// <summary>
	/// Fetches the purchasable catalogue; not guarded by loading.
	/// </summary>
	public static void GetPurchaseables() {
		string route = "purchaseables";
		Instance.StartCoroutine(Instance.doRequest("get", gameServerURL+route, null, Server.getPurchaseablesSuccess, Server.getPurchaseablesFailed));
	}

	/// <summary>
	/// Lists purchases recorded for the current player.
	/// </summary>
	public static void GetProcessedPurchases() {
		var route = "purchases/"+User.GetPlayerID();
		Instance.StartCoroutine(Instance.doRequest("get", gameServerURL+route, null, Server.getProcessedPurchasesSuccess, Server.getProcessedPurchasesFailed));
	}

	/// <summary>
	/// Builds a nested body, {"product_id": productID, "purchase": {"signature": signature}}, and
	/// posts it to the verification route.
	/// </summary>
	public static void VerifyPurchase(string productID, string receipt, string signature) {

		IDictionary purchase = new Dictionary<string, object> ();
		purchase.Add ("product_id", productID);
		IDictionary data = new Dictionary<string, object> ();
		data.Add ("signature", signature);
		purchase.Add ("purchase", data);
		string route = "verifypurchase";
		Instance.StartCoroutine(Instance.doRequest("post", gameServerURL+route, purchase, Server.verifyPurchaseSuccess, Server.verifyPurchaseFailed));
	}

	/// <summary>
	/// Requests the glossary for the current player; dropped while loading is set.
	/// </summary>
	public static void GetGlossary() {
		if(!Instance.loading) {
			string route = "glossarys/english/"+User.GetPlayerID();
			Instance.StartCoroutine(Instance.doRequest("get", gameServerURL+route, null, Server.getGlossarySuccess, Server.getGlossaryFailed));
		}
	}

	/// <summary>
	/// Posts the player ID and word; the word is sent as a JSON string, not in the URL.
	/// </summary>
	public static void UnlockGlossaryWord(string word) {
		string route = "glossarys/unlock";	
		IDictionary messageBody = new Dictionary<string, object>();
		messageBody.Add("user_id", User.GetPlayerID());
		messageBody.Add("word", word);
		Instance.StartCoroutine(Instance.doRequest("post", gameServerURL+route, messageBody, Server.unlockGlossaryWordSuccess, Server.unlockGlossaryWordFailed));
	}

	/// <summary>
	/// Has the same body as UnlockGlossaryWord, on the practice route.
	/// </summary>
	public static void PracticeGlossaryWord(string word) {
		string route = "glossarys/practice";	
		IDictionary messageBody = new Dictionary<string, object>();
		messageBody.Add("user_id", User.GetPlayerID());
		messageBody.Add("word", word);
		Instance.StartCoroutine(Instance.doRequest("post", gameServerURL+route, messageBody, Server.practiceGlossaryWordSuccess, Server.practiceGlossaryWordFailed));
	}

	public static void GetWorks() {
		string route = "works";		
		Instance.StartCoroutine(Instance.doRequest("get", gameServerURL+route, null, Server.getWorksSuccess, Server.getWorksFailed));
	}

	/// <summary>
	/// For example, id 8 requests "works/8".
	/// </summary>
	public static void GetWorkById(int id) {
		string route = "works/"+id;		
		Instance.StartCoroutine(Instance.doRequest("get", gameServerURL+route, null, Server.getWorkByIdSuccess, Server.getWorkByIdFailed));
	}


#endregion

#region LanguageTownMarket

	/// <summary>
	/// Chooses the statement builder in LTMpostTincanStatements: SPOKE uses CreateSpokeData,
	/// REFLECTION uses CreateReflexionData and READ_THEORY uses CreateReadTheoryData.
	/// </summary>
	public enum TIN_CAN_STATEMENT_TYPE 
	{
		SPOKE = 1,
		REFLECTION = 2,
		READ_THEORY = 3
	}
	
	/// <summary>
	/// Chooses the verb inside each builder. ATTEMPTED and TERMINATED give the same verb in every
	/// builder, while ACTION gives a builder-specific verb.
	/// </summary>
	public enum TIN_CAN_VERB_TYPE 
	{
		ATTEMPTED = 1,
		ACTION = 2,
		TERMINATED = 3
	}
	
	
	/// <summary>
	/// Event pairs for the LTM routes and for the game-server routes grouped in this region; the
	/// URL base is chosen per method, not per event.
	/// </summary>
	public static event Action<string> LTMUserLoginSuccess;
	public static event Action<int, string> LTMUserLoginFailed;

	public static event Action<string> LTMregisterUserSuccess;
	public static event Action<int, string> LTMregisterUserFailed;
	
	public static event Action<string> LTMUserLogOutSuccess;
	public static event Action<int, string> LTMUserLogOutFailed;

	public static event Action<string> LTMgetUserSuccess;
	public static event Action<int, string> LTMgetUserFailed;

	public static event Action<string> LTMGetLMSDataSuccess;
	public static event Action<int, string> LTMGetLMSDataFailed;

	public static event Action<string> LTMgetActivitiesCollectionSuccess;
	public static event Action<int, string> LTMgetActivitiesCollectionFailed;

	public static event Action<string> LTMgetNextActivitiesSuccess;
	public static event Action<int, string> LTMgetNextActivitiesFailed;
	
	public static event Action<string> LTMgetActivitySuccess;
	public static event Action<int, string> LTMgetActivityFailed;

	public static event Action<string> LTMpostUserSuccess;
	public static event Action<int, string> LTMpostUserFailed;

	public static event Action<string> postHouseSuccess;
	public static event Action<int, string> postHouseFailed;
	public static event Action<string> putUserSuccess;
	public static event Action<int, string> putUserFailed;

	public static event Action<string> putUserInventorySuccess;
	public static event Action<int, string> putUserInventoryFailed;

	public static event Action<string> putStoredFurnitureSuccess;
	public static event Action<int, string> putStoredFurnitureFailed;

	public static event Action<string> putUserAppaeranceSuccess;
	public static event Action<int, string> putUserAppaeranceFailed;

	public static event Action<string> putUserOnFireDueTimeSuccess;
	public static event Action<int, string> putUserOnFireDueTimeFailed;

	public static event Action<string> addOrSubstractCoinsSuccess;
	public static event Action<int, string> addOrSubstractCoinsFailed;

	public static event Action<string> addOrSubstractNotesSuccess;
	public static event Action<int, string> addOrSubstractNotesFailed;

	public static event Action<string> exchangeNotesSuccess;
	public static event Action<int, string> exchangeNotesFailed;

	public static event Action<string> putHouseSuccess;
	public static event Action<int, string> putHouseFailed;

	public static event Action<string> putHomeFurnitureSuccess;
	public static event Action<int, string> putHomeFurnitureFailed;

	public static event Action<string> putUserHomeSuccess;
	public static event Action<int, string> putUserHomeFailed;

	public static event Action<string> LTMGetSocialActivityGroupSuccess;
	public static event Action<int, string> LTMGetSocialActivityGroupFailed;

	public static event Action<string> PostSocialActivityAudioSuccess;
	public static event Action<int, string> PostSocialActivityAudioFailed;

	public static event Action<string> LTMpostSocialActivitySuccess;
	public static event Action<int, string> LTMpostSocialActivityFailed;

	public static event Action<string> LTMpostTincanStatementsSuccess;
	public static event Action<int, string> LTMpostTincanStatementsFailed;

	public static event Action<string> LTMChangePaswordSuccess;
	public static event Action<int, string> LTMChangePaswordFailed;

	public static event Action<string> LTMResetPaswordSuccess;
	public static event Action<int, string> LTMResetPaswordFailed;


	/// <summary>
	/// Posts to the LTM server. The digest is sent as passwd exactly as received; no hashing
	/// happens here. Dropped while loading is set.
	/// </summary>
	public static void LTMUserLogin (string email, string passwdDigest) {
		if(!Instance.loading) {
			string route = "users/login";
			IDictionary messageBody = new Dictionary<string, object>();
			messageBody.Add("email", email);
			messageBody.Add("passwd", passwdDigest);
			Instance.StartCoroutine(Instance.doRequest("post", ltmServerURL+route, messageBody, Server.LTMUserLoginSuccess, Server.LTMUserLoginFailed));
		}
	}

	/// <summary>
	/// Posts the email and password digest to the register route on the game server; dropped while
	/// loading is set.
	/// </summary>
	public static void LTMRegisterUser(string email, string passwdDigest, 
	                                   string name = "", string surname = "", string country_code = "", string province = "") 
	{
		if(!Instance.loading) {
			string route = "register";
			IDictionary messageBody = new Dictionary<string, object>();
			messageBody.Add("email", email);
			messageBody.Add("passwd", passwdDigest);
			Instance.StartCoroutine(Instance.doRequest("post", gameServerURL+route, messageBody, Server.LTMregisterUserSuccess, Server.LTMregisterUserFailed));
		}
	}

	/// <summary>
	/// Sends the same credential body as LTMUserLogin, to the logout route.
	/// </summary>
	public static void LTMUserLogOut (string email, string passwdDigest) {
		if(!Instance.loading) {
			string route = "users/logout";
			IDictionary messageBody = new Dictionary<string, object>();
			messageBody.Add("email", email);
			messageBody.Add("passwd", passwdDigest);
			Instance.StartCoroutine(Instance.doRequest("post", ltmServerURL+route, messageBody, Server.LTMUserLogOutSuccess, Server.LTMUserLogOutFailed));
		}
	}

	/// <summary>
	/// The LTM token rides in the query string. doRequest's success log strips everything after
	/// '?', so the token is not printed there.
	/// </summary>
	public static void LTMGetUser(int id) {
		if(!Instance.loading) {
			string route = "users/"+id+"?access_token="+Instance.GetLTMAccessToken();
			Instance.StartCoroutine(Instance.doRequest("get", ltmServerURL+route, null, Server.LTMgetUserSuccess, Server.LTMgetUserFailed));
		}
	}

	/// <summary>
	/// For example, user 42 and course 7 give "users/42/lms?course_id=7&amp;access_token=…".
	/// </summary>
	public static void LTMGetUserLMSData(int userID, int courseID){
		if(!Instance.loading) {
			string route = "users/"+userID+"/lms?course_id="+courseID+"&access_token="+Instance.GetLTMAccessToken();
			Instance.StartCoroutine(Instance.doRequest("get", ltmServerURL+route, null, Server.LTMGetLMSDataSuccess, Server.LTMGetLMSDataFailed));
		}
	}

	/// <summary>
	/// Unlike its neighbours, this method is not guarded by loading, so it always sends.
	/// </summary>
	public static void LTMGetActivitiesCollection(int id, int course_id) {
		string route = "users/"+id+"/activities?course_id="+course_id+"&access_token="+Instance.GetLTMAccessToken();
		Instance.StartCoroutine(Instance.doRequest("get", ltmServerURL+route, null, Server.LTMgetActivitiesCollectionSuccess, Server.LTMgetActivitiesCollectionFailed));
	}

	/// <summary>
	/// type_id is passed through to the query unchanged, after course_id and before the token.
	/// </summary>
	public static void LTMGetNextActivities(int id, int course_id, int type_id) {
		if(!Instance.loading) {
			string route = "users/"+id+"/activities/next?course_id="+course_id+"&type_id="+type_id+"&access_token="+Instance.GetLTMAccessToken();
			Instance.StartCoroutine(Instance.doRequest("get", ltmServerURL+route, null, Server.LTMgetNextActivitiesSuccess, Server.LTMgetNextActivitiesFailed));
		}
	}

	/// <summary>
	/// Fetches one activity by ID; dropped while loading is set.
	/// </summary>
	public static void LTMGetActivity(int activity_id) {
		if(!Instance.loading) {
			string route = "activities/"+activity_id+"?access_token="+Instance.GetLTMAccessToken();
			Instance.StartCoroutine(Instance.doRequest("get", ltmServerURL+route, null, Server.LTMgetActivitySuccess, Server.LTMgetActivityFailed));
		}
	}

	/// <summary>
	/// Creates an LTM user from the six fields, sending the digest under passwd.
	/// </summary>
	public static void LTMPostUser(string name, string surname, string country_code, string province, string email, string passwddigest) {
		if(!Instance.loading) {
			IDictionary user = new Dictionary<string,object>();
			user.Add("name", name);
			user.Add("surname", surname);
			user.Add("country_code", country_code);
			user.Add("province", province);
			user.Add("email", email);
			user.Add("passwd", passwddigest);
			string route = "users";
			Instance.StartCoroutine(Instance.doRequest("post", ltmServerURL+route, user, Server.LTMpostUserSuccess, Server.LTMpostUserFailed));
		}
	}

	/// <summary>
	/// Sends the house layout as JSON arrays plus its size. PutHouse sends the same body with PUT
	/// to the same route.
	/// </summary>
	public static void PostHouse(string name, IList floor, IList wallBack, IList wallFront, IList furniture, int width, int height) {
		if(!Instance.loading) {
			IDictionary data = new Dictionary<string,object>();
			data.Add("name", name);
			data.Add("floor", floor);
			data.Add("wall_back", wallBack);
			data.Add("wall_front", wallFront);
			data.Add("furniture", furniture);
			data.Add("width", width);
			data.Add("height", height);
			string route = "houses";
			Instance.StartCoroutine(Instance.doRequest("post", gameServerURL+route, data, Server.postHouseSuccess, Server.postHouseFailed));
		}
	}

	/// <summary>
	/// Adds user_id to the caller's own dictionary before sending, so the caller sees the change.
	/// On a standard Dictionary that already holds user_id, Add throws and nothing is sent.
	/// </summary>
	public static void PutUser(IDictionary data) {
		data.Add("user_id", User.GetPlayerID());
		string route = "users";
		Instance.StartCoroutine(Instance.doRequest("put", gameServerURL+route, data, Server.putUserSuccess, Server.putUserFailed));
	}

	/// <summary>
	/// The body is {"inventory": [ids…]}; the dictionary is typed to IList values, which a
	/// List&lt;int&gt; satisfies. Dropped while loading is set.
	/// </summary>
	public static void PutUserInventory(List<int> itemIds) {
		if(!instance.loading) {
			IDictionary data = new Dictionary<string,IList>();
			data.Add("inventory", itemIds);
			string route = "users/inventory/"+User.GetPlayerID();
			Instance.StartCoroutine(Instance.doRequest("put", gameServerURL+route, data, Server.putUserInventorySuccess, Server.putUserInventoryFailed));
		}
	}

	/// <summary>
	/// Has the same shape as PutUserInventory, under the furniture_storage key and route.
	/// </summary>
	public static void PutStoredFurniture(List<int> furnitures) {
		if(!instance.loading) {
			IDictionary data = new Dictionary<string,IList>();
			data.Add("furniture_storage", furnitures);
			string route = "users/furniture_storage/"+User.GetPlayerID();
			Instance.StartCoroutine(Instance.doRequest("put", gameServerURL+route, data, Server.putStoredFurnitureSuccess, Server.putStoredFurnitureFailed));
		}
	}

	/// <summary>
	/// Has the same shape again, with the list sent under "appareance_sets".
	/// </summary>
	public static void PutUserAppaerance(List<int> itemIds) {
		if(!instance.loading) {
			IDictionary data = new Dictionary<string,IList>();
			data.Add("appareance_sets", itemIds);
			string route = "users/appaerance/"+User.GetPlayerID();
			Instance.StartCoroutine(Instance.doRequest("put", gameServerURL+route, data, Server.putUserAppaeranceSuccess, Server.putUserAppaeranceFailed));
		}
	}

	/// <summary>
	/// The DateTime is put into the body unconverted, so its JSON form is whatever Json.Serialize
	/// produces for it. Not guarded by loading.
	/// </summary>
	public static void PutUserOnFireDueTime(DateTime dueTime) {
		IDictionary data = new Dictionary<string,object>();
		data.Add("user_id", User.GetPlayerID());
		data.Add("on_fire_due_time", dueTime);
		string route = "users";
		Instance.StartCoroutine(Instance.doRequest("put", gameServerURL+route, data, Server.putUserOnFireDueTimeSuccess, Server.putUserOnFireDueTimeFailed));
	}

	/// <summary>
	/// The quantity is sent as given under "coins", with no sign or range check here.
	/// </summary>
	public static void AddOrSubstractCoins(int quantity) {
		IDictionary data = new Dictionary<string,object>();
		data.Add("coins", quantity);
		string route = "users/coins/"+User.GetPlayerID();
		Instance.StartCoroutine(Instance.doRequest("put", gameServerURL+route, data, Server.addOrSubstractCoinsSuccess, Server.addOrSubstractCoinsFailed));
	}

	/// <summary>
	/// Mirrors AddOrSubstractCoins on the notes route.
	/// </summary>
	public static void AddOrSubstractNotes(int quantity) {
		IDictionary data = new Dictionary<string,object>();
		data.Add("notes", quantity);
		string route = "users/notes/"+User.GetPlayerID();
		Instance.StartCoroutine(Instance.doRequest("put", gameServerURL+route, data, Server.addOrSubstractNotesSuccess, Server.addOrSubstractNotesFailed));
	}

	/// <summary>
	/// Uses the same "notes" body key as AddOrSubstractNotes but on the exchange route.
	/// </summary>
	public static void ExchangeNotes(int quantity) {
		IDictionary data = new Dictionary<string,object>();
		data.Add("notes", quantity);
		string route = "users/exchangenotes/"+User.GetPlayerID();
		Instance.StartCoroutine(Instance.doRequest("put", gameServerURL+route, data, Server.exchangeNotesSuccess, Server.exchangeNotesFailed));
	}

	public static void PutHouse(string name, IList floor, IList wallBack, IList wallFront, IList furniture, int width, int height) {
		if(!Instance.loading) {
			IDictionary data = new Dictionary<string,object>();
			data.Add("name", name);
			data.Add("floor", floor);
			data.Add("wall_back", wallBack);
			data.Add("wall_front", wallFront);
			data.Add("furniture", furniture);
			data.Add("width", width);
			data.Add("height", height);
			string route = "houses";
			Instance.StartCoroutine(Instance.doRequest("put", gameServerURL+route, data, Server.putHouseSuccess, Server.putHouseFailed));
		}
	}

	/// <summary>
	/// Replaces the furniture list of the current player's home; dropped while loading is set.
	/// </summary>
	public static void PutHomeFurniture(IList furniture) {
		if(!Instance.loading) {
			IDictionary data = new Dictionary<string,object>();
			data.Add("furniture", furniture);
			string route = "homes/furniture/"+User.GetPlayerID();
			Instance.StartCoroutine(Instance.doRequest("put", gameServerURL+route, data, Server.putHomeFurnitureSuccess, Server.putHomeFurnitureFailed));
		}
	}

	/// <summary>
	/// The route ends in a slash and carries no ID; the player and house name travel in the body.
	/// </summary>
	public static void PutUserHome(string homeName) {
		if(!Instance.loading) {
			IDictionary data = new Dictionary<string,object>();
			data.Add("user_id", User.GetPlayerID());
			data.Add("house_name", homeName);
			string route = "homes/move/";
			Instance.StartCoroutine(Instance.doRequest("put", gameServerURL+route, data, Server.putUserHomeSuccess, Server.putUserHomeFailed));
		}
	}
	
	/// <summary>
	/// Requests the voice group for an activity, with the LTM token in the query.
	/// </summary>
	public static void LTMGetSocialActivityGroup(int activity_id) {
		if(!Instance.loading) {
			string route = "activities/"+activity_id+"/voice_group?access_token="+Instance.GetLTMAccessToken();
			Instance.StartCoroutine(Instance.doRequest("get", ltmServerURL+route, null, Server.LTMGetSocialActivityGroupSuccess, Server.LTMGetSocialActivityGroupFailed));
		}
	}
	
	
	/// <summary>
	/// PUT to the game server with the activity, group, audio URL and length in the body; dropped
	/// while loading is set.
	/// </summary>
	public static void PostSocialActivityAudio(int activity_id, int group_id, string audioURL, long audioLength) {
		if(!Instance.loading) {
			IDictionary data = new Dictionary<string,object>();
			data.Add("activity_id", activity_id);
			data.Add("group_id", group_id);
			data.Add("audio_url", audioURL);
			data.Add("audio_length", audioLength);
			string route = "voiceactivities";
			Instance.StartCoroutine(Instance.doRequest("put", gameServerURL+route, data, Server.PostSocialActivityAudioSuccess, Server.PostSocialActivityAudioFailed));
		}
	}
	
	/// <summary>
	/// The query carries the group, the current player's ID from User and the LTM token; the
	/// request has no body.
	/// </summary>
	public static void LTMpostSocialActivity(int activity_id, int group_id, int user_id) {
		if(!Instance.loading) {
			string route = "activities/"+activity_id+"/voice?group_id="+group_id+"&user_id="+User.GetPlayerID()+"&access_token="+Instance.GetLTMAccessToken();
			Instance.StartCoroutine(Instance.doRequest("post", ltmServerURL+route, null, Server.LTMpostSocialActivitySuccess, Server.LTMpostSocialActivityFailed));
		}
	}
	
	/// <summary>
	/// Builds a Tin Can statement for the current player and posts it to the LTM server. Not
	/// guarded by loading, so statements are sent even while another request runs.
	/// </summary>
	public static void LTMpostTincanStatements (int activity_id, TIN_CAN_STATEMENT_TYPE type, TIN_CAN_VERB_TYPE verb_type) {
		// Replaced by the builder's result; if type matches no case, this empty dictionary is
		// posted as an empty JSON object.
		IDictionary data = new Dictionary<string,object>();
		int user_id = User.GetPlayerID ();
		
		switch(type) {
		case TIN_CAN_STATEMENT_TYPE.SPOKE:
			data = CreateSpokeData(activity_id, user_id, verb_type);
			break;
		case TIN_CAN_STATEMENT_TYPE.REFLECTION:
			data = CreateReflexionData (activity_id, user_id, verb_type);
			break;
		case TIN_CAN_STATEMENT_TYPE.READ_THEORY:
			data = CreateReadTheoryData (activity_id, user_id, verb_type);
			break;
		}
		
		// Only the token is in the query; the statement itself goes as the JSON body.
		string route = "tincans?access_token="+Instance.GetLTMAccessToken();
		Instance.StartCoroutine(Instance.doRequest("post", ltmServerURL+route, data, Server.LTMpostTincanStatementsSuccess, Server.LTMpostTincanStatementsFailed));
	}
	
	/// <summary>
	/// Builds a statement with actor (player email and name from User), verb, object (the activity
	/// URL plus a mission definition) and context (the current course as parent). The ACTION verb
	/// here is readtheory.
	/// </summary>
	public static Dictionary<string, object> CreateReadTheoryData (int activity_id, int user_id, TIN_CAN_VERB_TYPE verb_type) {
		IDictionary data = new Dictionary<string, object>();
		
		IDictionary actor = new Dictionary<string, object>();
		actor.Add("mbox", User.GetPlayerEmail ());
		actor.Add("name", User.GetPlayerName());
		actor.Add("objectType", "Agent");
		data.Add("actor", actor);
		
		IDictionary verb = new Dictionary<string, object>();
		// If verb_type is none of the three cases, verb stays an empty dictionary and is still
		// added.
		switch(verb_type) {
		case TIN_CAN_VERB_TYPE.ATTEMPTED:
			verb.Add("id", "http://lrs.example/expapi/verbs/attemped");
			IDictionary display1 = new Dictionary<string, object>();
			display1.Add("en-US", "attemped");
			verb.Add("display", display1);
			break;
		case TIN_CAN_VERB_TYPE.ACTION:
			verb.Add("id", "http://lrs.example/expapi/verbs/readtheory");
			IDictionary display2 = new Dictionary<string, object>();
			display2.Add("en-US", "readtheory");
			verb.Add("display", display2);
			break;
		case TIN_CAN_VERB_TYPE.TERMINATED:
			verb.Add("id", "http://lrs.example/expapi/verbs/terminated");
			IDictionary display3 = new Dictionary<string, object>();
			display3.Add("en-US", "terminated");
			verb.Add("display", display3);
			break;
		}
		
		data.Add("verb", verb);
		
		// The leading underscore is there because "object" is a C# keyword.
		IDictionary _object = new  Dictionary<string, object>();
		_object.Add ("id", "http://www.learning.example/activities/" + activity_id);
		_object.Add ("objectType", "Activity");
		
		IDictionary definition = new Dictionary<string, object>();
		definition.Add ("type", "http://lrs.example/expapi/activities/mission");
		IDictionary name = new Dictionary<string, object>();
		name.Add ("en-US", "Mission Activity");
		definition.Add ("name", name);
		IDictionary description = new Dictionary<string, object>();
		description.Add ("en-US", "Language Town Mission Activity");
		definition.Add ("description", description);
		
		_object.Add ("definition", definition);
		
		data.Add ("object", _object);

		// Nests the course URL as context.contextActivities.parent.id, so the statement is tied to
		// the course User holds when it is built.
		IDictionary context = new Dictionary<string, object>();
		IDictionary contextActivities = new Dictionary<string, object>();
		IDictionary parent = new Dictionary<string, object>();
		parent.Add ("id", "http://www.learning.example/courses/" + User.GetCourseID());
		contextActivities.Add ("parent", parent);
		context.Add ("contextActivities", contextActivities);
		
		data.Add ("context", context);
		
		// The as cast always succeeds, because data was created as Dictionary<string, object>.
		return data as Dictionary<string, object>;
	}
	
	/// <summary>
	/// Identical to CreateReadTheoryData except that the ACTION verb is makereflections.
	/// </summary>
	public static Dictionary<string, object> CreateReflexionData (int activity_id, int user_id, TIN_CAN_VERB_TYPE verb_type) {
		IDictionary data = new Dictionary<string, object>();
		
		IDictionary actor = new Dictionary<string, object>();
		actor.Add("mbox", User.GetPlayerEmail ());
		actor.Add("name", User.GetPlayerName());
		actor.Add("objectType", "Agent");
		data.Add("actor", actor);
		
		IDictionary verb = new Dictionary<string, object>();
		switch(verb_type) {
		case TIN_CAN_VERB_TYPE.ATTEMPTED:
			verb.Add("id", "http://lrs.example/expapi/verbs/attemped");
			IDictionary display1 = new Dictionary<string, object>();
			display1.Add("en-US", "attemped");
			verb.Add("display", display1);
			break;
		case TIN_CAN_VERB_TYPE.ACTION:
			verb.Add("id", "http://lrs.example/expapi/verbs/makereflections");
			IDictionary display2 = new Dictionary<string, object>();
			display2.Add("en-US", "makereflections");
			verb.Add("display", display2);
			break;
		case TIN_CAN_VERB_TYPE.TERMINATED:
			verb.Add("id", "http://lrs.example/expapi/verbs/terminated");
			IDictionary display3 = new Dictionary<string, object>();
			display3.Add("en-US", "terminated");
			verb.Add("display", display3);
			break;
		}
		
		data.Add("verb", verb);
		
		IDictionary _object = new  Dictionary<string, object>();
		_object.Add ("id", "http://www.learning.example/activities/" + activity_id);
		_object.Add ("objectType", "Activity");
		
		IDictionary definition = new Dictionary<string, object>();
		definition.Add ("type", "http://lrs.example/expapi/activities/mission");
		IDictionary name = new Dictionary<string, object>();
		name.Add ("en-US", "Mission Activity");
		definition.Add ("name", name);
		IDictionary description = new Dictionary<string, object>();
		description.Add ("en-US", "Language Town Mission Activity");
		definition.Add ("description", description);
		
		_object.Add ("definition", definition);
		
		data.Add ("object", _object);

		IDictionary context = new Dictionary<string, object>();
		IDictionary contextActivities = new Dictionary<string, object>();
		IDictionary parent = new Dictionary<string, object>();
		parent.Add ("id", "http://www.learning.example/courses/" + User.GetCourseID());
		contextActivities.Add ("parent", parent);
		context.Add ("contextActivities", contextActivities);
		
		data.Add ("context", context);
		
		return data as Dictionary<string, object>;
	}
	
	/// <summary>
	/// Differs from the other two builders in its ACTION verb, spoke, and in an object definition
	/// of type social with Social Activity name and description.
	/// </summary>
	public static Dictionary<string, object> CreateSpokeData (int activity_id, int user_id, TIN_CAN_VERB_TYPE verb_type) {
		
		IDictionary data = new Dictionary<string, object>();
		
		IDictionary actor = new Dictionary<string, object>();
		actor.Add("mbox", User.GetPlayerEmail ());
		actor.Add("name", User.GetPlayerName());
		actor.Add("objectType", "Agent");
		data.Add("actor", actor);
		
		IDictionary verb = new Dictionary<string, object>();
		switch(verb_type) {
		case TIN_CAN_VERB_TYPE.ATTEMPTED:
			verb.Add("id", "http://lrs.example/expapi/verbs/attemped");
			IDictionary display1 = new Dictionary<string, object>();
			display1.Add("en-US", "attemped");
			verb.Add("display", display1);
			break;
		case TIN_CAN_VERB_TYPE.ACTION:
			verb.Add("id", "http://lrs.example/expapi/verbs/spoke");
			IDictionary display2 = new Dictionary<string, object>();
			display2.Add("en-US", "spoke");
			verb.Add("display", display2);
			break;
		case TIN_CAN_VERB_TYPE.TERMINATED:
			verb.Add("id", "http://lrs.example/expapi/verbs/terminated");
			IDictionary display3 = new Dictionary<string, object>();
			display3.Add("en-US", "terminated");
			verb.Add("display", display3);
			break;
		}
		
		data.Add("verb", verb);
		
		IDictionary _object = new  Dictionary<string, object>();
		_object.Add ("id", "http://www.learning.example/activities/" + activity_id);
		_object.Add ("objectType", "Activity");
		
		IDictionary definition = new Dictionary<string, object>();
		definition.Add ("type", "http://lrs.example/expapi/activities/social");
		IDictionary name = new Dictionary<string, object>();
		name.Add ("en-US", "Social Activity");
		definition.Add ("name", name);
		IDictionary description = new Dictionary<string, object>();
		description.Add ("en-US", "Language Town Social Activity");
		definition.Add ("description", description);
		
		_object.Add ("definition", definition);
		
		data.Add ("object", _object);
		
		IDictionary context = new Dictionary<string, object>();
		IDictionary contextActivities = new Dictionary<string, object>();
		IDictionary parent = new Dictionary<string, object>();
		parent.Add ("id", "http://www.learning.example/courses/" + User.GetCourseID());
		contextActivities.Add ("parent", parent);
		context.Add ("contextActivities", contextActivities);
		
		data.Add ("context", context);
		return data as Dictionary<string, object>;
	}
	
	/// <summary>
	/// PATCH with the old and new passwords in the body and the LTM token in the query; dropped
	/// while loading is set.
	/// </summary>
	public static void LTMChangeUserPasword(int id, string old_passwd, string new_passwd) {
		if(!Instance.loading) {
			string route = "users/"+id+"/changepwd?access_token="+Instance.GetLTMAccessToken();
			IDictionary messageBody = new Dictionary<string, object>();
			messageBody.Add("old_passwd", old_passwd);
			messageBody.Add("new_passwd", new_passwd);
			Instance.StartCoroutine(Instance.doRequest("patch", ltmServerURL+route, messageBody, Server.LTMChangePaswordSuccess, Server.LTMChangePaswordFailed));
		}
	}

	/// <summary>
	/// PATCH with no body; the email goes into the query string as given.
	/// </summary>
	public static void LTMResetUserPasword (string email) {
		if(!Instance.loading) {
			string route = "users/resetpwd?email="+email;
			Instance.StartCoroutine(Instance.doRequest("patch", ltmServerURL+route, null, Server.LTMResetPaswordSuccess, Server.LTMResetPaswordFailed));
		}
	}
#endregion

#region base

	/// <summary>
	/// Runs one request from start to finish and ends by calling exactly one handler, or none if
	/// that handler is null. Failures yield a status and message: 408 on timeout, 500 when there is
	/// no response, otherwise the server's status. Success yields the response text.
	/// </summary>
	private IEnumerator doRequest(string requestType, string requestURL, object bodyObject, Action<string> onRequestSuccess, Action<int, string> onRequestFailed) {

		// Set before anything else so that guarded methods called during this request are dropped.
		loading = true;
		
		Debug.Log("requesting...");		
		
		// Dictionaries and lists are serialized to JSON, and strings are sent unchanged.
		string requestBody = string.Empty;
		if(bodyObject != null) {
			if(typeof(IDictionary).IsAssignableFrom(bodyObject.GetType())){
                requestBody = Json.Serialize(bodyObject);
			} else if(typeof(IList).IsAssignableFrom(bodyObject.GetType())){
                requestBody = Json.Serialize(bodyObject);
			} else if(typeof(string).IsAssignableFrom(bodyObject.GetType())){
				requestBody = (string)bodyObject;
			} else {
				// For any other type the error is only logged. requestBody stays empty, and since
				// bodyObject is not null, an empty byte array is sent.
				Debug.LogError("Unknown requestbody type "+ bodyObject.GetType().ToString());
			}
		}

        
		
		// The body bytes are null only when no body object was given, as for GET routes.
		Request r = new Request(requestType, requestURL, bodyObject != null ? Encoding.UTF8.GetBytes(requestBody) : null);
		// Headers are added before Send so they go out with the request.
		AddJSONHeaders(ref r);
		AddAuthentication(ref r);
		r.Send();
		
		// Accumulates Time.deltaTime, which is scaled game time; while Time.timeScale is 0 it does
		// not grow and the timeout cannot fire.
		var elapsedTime = 0f;
		while(!r.isDone) {
			
			elapsedTime += Time.deltaTime;
			
			// On timeout the coroutine stops watching the request and reports 408. Nothing here
			// cancels the request, and any later response is not delivered.
			if(elapsedTime >= serverTimeOut) {
				loading = false;
				if(onRequestFailed != null) onRequestFailed(408, Localization.instance.Get("ServerTimeOutMsg"));
				yield break;
			}
			
			// Waits one frame before checking isDone again.
			yield return null;
		}
		
		// A finished request without a response is reported as 500 with the localized server error
		// message.
		if (r.response == null) {
			loading = false;
			if(onRequestFailed != null) onRequestFailed(500, Localization.instance.Get("ServerError"));
			yield break;
		}

		// HTTP CODE / 100 != 2
		if(r.response.status < 200 || r.response.status > 299) {
			loading = false;
			// A body of zero or one character is not parsed; the generic localized message is sent
			// instead.
			if(r.response.Text.Length > 1) {
				string errors = string.Empty;
			    IDictionary jsonResult = (IDictionary)Json.Deserialize(r.response.Text);
                // When Deserialize yields null, the raw response text is passed on as the message.
                if(jsonResult != null){
				    // An "errors" array is joined with a newline after each entry, so
				    // {"errors":["a","b"]} gives "a\nb\n". Each entry is cast to string by the
				    // foreach.
				    IList serverErrors = (IList)jsonResult["errors"];
				    if(serverErrors != null) {
				    	foreach(string err in serverErrors)
				    		errors += err + "\n";
				    }
				    else {
				    	// Otherwise the "error" value is serialized back to JSON, so a string
				    	// keeps its quotes: {"error":"bad"} gives "\"bad\"".
				    	string standarError = Json.Serialize(jsonResult["error"]);
				    	if(standarError != null)
				    		errors = standarError;
				    	else 
				    		errors = Localization.instance.Get("ServerError");
				    }
                }
                else {
                    errors = r.response.Text;
                }
				// Passes the server's real status, not a fixed code, with the built message.
				if(onRequestFailed != null) onRequestFailed(r.response.status,errors);
			}	
			else if(onRequestFailed != null) onRequestFailed(r.response.status, Localization.instance.Get("ServerError"));
			yield break;
		}
		
		// Splitting on '?' keeps query strings, including LTM access tokens, out of the log, and
		// elapsedTime shows roughly how long the request took.
		Debug.Log("Request "+requestType+" "+requestURL.Split('?')[0]+" successfully in "+elapsedTime);
		
		// Cleared before the handler runs, so a success handler can start a guarded request right
		// away.
		loading = false;
		
		// The handler gets the unparsed text; each subscriber does its own JSON parsing.
		if(onRequestSuccess != null) onRequestSuccess(r.response.Text);
		
	}

	#endregion


}
