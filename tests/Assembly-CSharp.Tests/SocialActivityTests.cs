/*
 * Runs the social voice activity through the Photon loopback: it enters the activity's lobby room,
 * adds a second remote player, and drives groups with RPCs received from that player and clicks
 * made by the local one. The fields hold that player and its lobby view between the helper and the
 * RPCs each test sends. After the group's owner presses Play, the session test adds a remote
 * avatar, feeds it a voice packet and runs the clock, then checks the server records and the wav
 * file saved when play returns to the house.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Jobs L1-L2: the social voice activity (lobby groups, then the timed, recorded voice session) against the
	// Photon loopback and the server stand-in; Dani is another player in the lobby, added by the test.
	public class SocialActivityTests : EngineTest
	{
		const string Lobby = "SocialActivity/Panel/Lobby/";
		/// <summary>
		/// Set by DaniJoinsLobby; later RPCs are sent as if from this player through this view.
		/// </summary>
		PhotonPlayer dani;
		PhotonView daniView;

		void EnterLobby()
		{
			GoHome("ana@example.com", "ana123");
			Do("wait 1");
			Do("click Panel/TopRightHUD/Btn_MissionDiary");
			Do("click Panel/MissionDiary/MissionDiaryHUD/Base/Social"); // MissionDiaryHUDTabBase.OnSeeInfoPressed
			// Joining the lobby room is asynchronous, so the test runs frames for up to 30 seconds
			// until the client is in the room.
			Engine.RunUntil(() => PhotonNetwork.inRoom, 30f);
			Do("wait 0.5");
		}

		// Dani's lobby player arrives, sends its name and id, asks the master for the groups.
		void DaniJoinsLobby()
		{
			dani = PhotonNetwork.AddRemotePlayer("Dani", 2);
			daniView = PhotonNetwork.InstantiateRemote(dani, "Prefabs/PUN/PUNLobbyPlayer", Vector3.zero, Quaternion.identity).GetComponent<PhotonView>();
			daniView.ReceiveSerialize(dani, "Dani", 3);
			daniView.ReceiveRpc("RequestGroupListRPC", dani, 2);
			// One step lets the local player, as master, answer the group-list request.
			Engine.Step();
		}

		// Ana creates a group, Dani joins it, Ana opens it and presses Play: everyone in it moves to the group's room.
		void IntoGroupRoom()
		{
			EnterLobby();
			Do("click " + Lobby + "Create");
			DaniJoinsLobby();
			// Group 1 is the group the local player created with Create.
			daniView.ReceiveRpc("JoinGroupRPC", dani, 1);
			Do("click " + Lobby + "Groups/Ana/Open");
			Do("click " + Lobby + "Groups/Ana/Close/Play");
		}

		[Fact]
		public void LobbyCreatesAGroupThatAnotherPlayerJoinsAndItsOwnerStartsIt()
		{
			EnterLobby();
			Assert.Equal("Habla de tu fin de semana", Label("SocialActivity/Panel/PopUp/Title"));
			// The lobby room is named after activity 201.
			Assert.Equal("SocialActivityLobby201", PhotonNetwork.room.name);
			Assert.NotEqual("", Label(Lobby + "Date"));

			Do("click " + Lobby + "Create");
			DaniJoinsLobby();
			// The group list goes only to the newcomer who asked for it.
			PhotonNetwork.SentRpc list = PhotonNetwork.SentRpcs.Last(r => r.method == "GroupListRPC");
			Assert.Equal(dani, list.targetPlayer);
			Assert.Equal("1*Ana#|", list.args[0]);

			daniView.ReceiveRpc("JoinGroupRPC", dani, 1);
			Do("click " + Lobby + "Groups/Ana/Open");
			Assert.Equal("Ana", Label(Lobby + "Groups/Ana/Close/User0"));
			Assert.Equal("Dani", Label(Lobby + "Groups/Ana/Close/User1"));
			Assert.Equal("Social_Activity_Waiting_Player", Label(Lobby + "Groups/Ana/Close/User2"));

			Do("click " + Lobby + "Groups/Ana/Close/Play");
			// Play moves the group into a room named after activity 201 and group 1, and the
			// server stores the group with member 1.
			Assert.Equal("SocialActivity_201_1", PhotonNetwork.room.name);
			Assert.Contains(PhotonNetwork.SentRpcs, r => r.method == "StartActivityRPC" && (int)r.args[1] == 1);
			Assert.Equal(new long[] { 1 }, ((List<object>)((List<object>)server.State.Map("voice_groups")["201"])[0]).Select(x => (long)x));
			Assert.True(Shown("SocialActivity/Panel/SocialActivityHUD"));
			Assert.False(Shown("SocialActivity/Panel/Lobby"));
			// The start message carries the 60-second wait before the session begins.
			Assert.Equal("Social_Activity_Start_Time 60 Social_Activity_Time_Seconds", Label("SocialActivity/Panel/PopUp/Message"));
		}
	
		[Fact]
		public void APlayerWhoLeavesTheLobbyLeavesHisGroupAndAnOwnerAloneWhoExitsDeletesIt()
		{
			// A minimum of two players means that losing the remote member hides Play again.
			server.State.Activity(201)["min_participants"] = 2L;
			EnterLobby();
			Do("click " + Lobby + "Create");
			DaniJoinsLobby();
			daniView.ReceiveRpc("JoinGroupRPC", dani, 1);
			Do("click " + Lobby + "Groups/Ana/Open");
			Assert.True(Shown(Lobby + "Groups/Ana/Close/Play"));

			PhotonNetwork.RemoveRemotePlayer(2);
			Do("wait 0.1");
			Assert.Equal("Social_Activity_Waiting_Player", Label(Lobby + "Groups/Ana/Close/User1"));
			Assert.False(Shown(Lobby + "Groups/Ana/Close/Play"));

			Do("click " + Lobby + "Groups/Ana/Close/Exit");
			// The owner leaving while alone removes the group from the list.
			Assert.Equal(0, GameObject.Find(Lobby + "Groups").transform.childCount);
		}

		[Fact]
		public void JoiningAnotherGroupMovesThePlayerOutOfHisOwn()
		{
			EnterLobby();
			Do("click " + Lobby + "Create");
			DaniJoinsLobby();
			// The remote player creates a group of his own; joining it drops the local player's
			// group.
			daniView.ReceiveRpc("CreateGroupRPC", dani);
			Do("click " + Lobby + "Groups/Dani/Open");
			Do("click " + Lobby + "Groups/Dani/Close/Join");
			Assert.False(Shown(Lobby + "Groups/Ana"));
			Assert.Equal("Ana", Label(Lobby + "Groups/Dani/Close/User1"));
			Assert.True(Shown(Lobby + "Groups/Dani/Close/Exit"));
		}

		[Fact]
		public void VoiceSessionCountsDownRecordsUploadsAndFinishes()
		{
			IntoGroupRoom();
			const string Hud = "SocialActivity/Panel/SocialActivityHUD/";
			int tincans = server.State.List("tincans").Count;
			PhotonPlayer boy = PhotonNetwork.AddRemotePlayer("Dani", 3);
			PhotonView avatar = PhotonNetwork.InstantiateRemote(boy, "Prefabs/Avatar/CharacterBoy", Vector3.zero, Quaternion.identity).GetComponent<PhotonView>();
			avatar.ReceiveSerialize(boy, "Dani", 3, Vector3.zero, Quaternion.identity, Vector3.one, Vector3.zero, new[] { 11, 21, 31, 41 }, 0);
			Engine.Step();
			// One voice packet turns on the sender's talk icon and counts as one packet received.
			avatar.ReceiveRpc("VoiceChatRPC", boy, new byte[] { 1, 2, 3 }, 3, 3);
			SocialActivityHUDUser daniRow = Object.FindObjectsOfType<SocialActivityHUDUser>().Single(u => u.userNameLabel.text == "Dani");
			Assert.True(daniRow.talkIcon.gameObject.activeSelf);
			Assert.Equal(1, avatar.GetComponent<VoiceChatPlayer>().PacketsReceived);
			Assert.Equal(2, Object.FindObjectsOfType<SocialActivityHUDUser>().Length);
			// The session clock starts at five minutes.
			Assert.Equal("05", Label(Hud + "Minutes"));

			// At 57 seconds the talk icon is off and the recording popup is shown; 4 seconds later
			// the watch appears and two tincans have been posted.
			Engine.Run(57f);
			Assert.False(daniRow.talkIcon.gameObject.activeSelf);
			Assert.Equal("Social_Activity_Record_Time", Label("SocialActivity/Panel/PopUp/Message"));
			Engine.Run(4f);
			Assert.True(Shown(Hud + "ActiveWatch"));
			Assert.Equal(tincans + 2, server.State.List("tincans").Count);
			Engine.Run(30f);
			Assert.Equal("04", Label(Hud + "Minutes"));

			// Up to 300 seconds for the session to end and load the House level.
			Engine.RunUntil(() => Application.loadedLevelName == "House", 300f);
			Assert.Equal("House", Application.loadedLevelName);
			Do("wait 1");
			Dictionary<string, object> audio = (Dictionary<string, object>)server.State.List("voice_audios").Last();
			Assert.Equal(new object[] { 1L, 201L, 1L }, new[] { audio["user_id"], audio["activity_id"], audio["group_id"] });
			Dictionary<string, object> post = (Dictionary<string, object>)Assert.Single(server.State.List("voice_posts"));
			Assert.Equal(new object[] { 1L, 201L, 1L }, new[] { post["user_id"], post["activity_id"], post["group_id"] });
			Assert.Equal(tincans + 3, server.State.List("tincans").Count);
			// Exactly one wav file has the name pattern for activity 201 and group 1, and the
			// saved audio URL ends with that file's name.
			string wav = Assert.Single(Directory.GetFiles(Path.Combine(dataPath, "S3"), "201_1_1_*.wav", SearchOption.AllDirectories));
			Assert.EndsWith(Path.GetFileName(wav), (string)audio["audio_url"]);
		}
	}
}
