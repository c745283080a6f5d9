/*
 * These tests drive the multiplayer hub through the engine harness. Each test logs in and travels
 * to the lounge through the house map, then fakes other players: it adds remote players to the
 * Photon loopback, instantiates their avatars, and feeds in their serialized state, RPCs and chat
 * deliveries. Outgoing traffic is checked against the recorded sent RPCs, and lasting effects
 * against the server's player records. EnterHub must come first, because Join places new avatars
 * relative to the own avatar and Own needs exactly one avatar owned by this client.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Jobs K1-K7: the multiplayer hub on the Photon and Photon Chat loopbacks. Ana plays; the other players (Dani, id 3;
	// Ben, id 2) exist only through the test's calls: they join the room, send their avatar's data and their RPCs.
	public class MultiplayerTests : EngineTest
	{
		/// <summary>
		/// The room name expected after entering the lounge; it is also the channel that room chat
		/// messages are delivered on.
		/// </summary>
		const string Room = "MultiplayerHub3lounge1";
		const string Chat = "MultiplayerHub/Panel/ChatHUD/";
		const string Profile = "MultiplayerHub/Panel/ProfileMultiplayer(Clone)/ProfileMultiplayerHUD/";

		/// <summary>
		/// RunUntil waits at most 30 seconds of engine time for the room, and the half-second wait
		/// gives the hub scene time to settle before the tests query it.
		/// </summary>
		static void EnterHub()
		{
			GoHome("ana@example.com", "ana123");
			Do("wait 1");
			Do("click House/Panel/TopRightHUD/Btn_Map");
			Do("click House/Panel/Map/Map/MapImage/Buttons/Lounge");
			Engine.RunUntil(() => PhotonNetwork.inRoom, 30f);
			Do("wait 0.5");
		}

		/// <summary>
		/// Single throws when this client owns no avatar or more than one, so Own only works once
		/// the hub has spawned the local avatar.
		/// </summary>
		static PUNAvatar Own { get { return Object.FindObjectsOfType<PUNAvatar>().Single(a => a.photonView.isMine); } }

		// Another player joins the room: his avatar is instantiated here and his first update (name, id, place, looks) arrives.
		static PhotonView Join(string name, int punId, int userId, Gender gender, Vector3 offset)
		{
			// The actor number and the user id are passed separately, and the two remote players
			// swap them (actor 2 with user 3, actor 3 with user 2), so the assertions can tell
			// which number a message carries.
			PhotonPlayer p = PhotonNetwork.AddRemotePlayer(name, punId);
			Vector3 at = Own.transform.position + offset;
			// MALE picks the boy prefab and any other gender picks the girl prefab.
			PhotonView view = PhotonNetwork.InstantiateRemote(p, gender == Gender.MALE ? "Prefabs/Avatar/CharacterBoy" : "Prefabs/Avatar/CharacterGirl", at, Quaternion.identity).GetComponent<PhotonView>();
			// Steps once so that the new avatar's components are running before its first update
			// is fed to them.
			Engine.Step();
			// The update order matches what the own avatar sends: name and user id first, and the
			// four look ids at index 6.
			view.ReceiveSerialize(p, name, userId, at, Quaternion.identity, Vector3.one, Vector3.zero, new[] { 11, 21, 31, 41 }, (int)gender);
			Engine.Step();
			return view;
		}

		/// <summary>
		/// A male remote player, actor 2 and user 3, placed three units along x from the own
		/// avatar.
		/// </summary>
		static PhotonView Dani() { return Join("Dani", 2, 3, Gender.MALE, new Vector3(3f, 0f, 0f)); }

		// The player's mouse click on an avatar in the world (its collider), as Unity sends OnMouseUpAsButton.
		static void ClickOn(Component avatar)
		{
			// Aims two units above the avatar's origin, on its body, before the mouse button
			// press.
			Point(avatar.transform.position + new Vector3(0f, 2f, 0f));
			Do("key Mouse0");
		}

		/// <summary>
		/// Last throws when no RPC of that name was sent, so a missing send fails the test right
		/// here; when several were sent, the latest one is returned.
		/// </summary>
		static PhotonNetwork.SentRpc Sent(string method) { return PhotonNetwork.SentRpcs.Last(r => r.method == method); }

		/// <summary>
		/// The server record holds ids as a list of boxed longs, which is why the assertions
		/// compare against values such as 3L.
		/// </summary>
		static List<long> Ids(Dictionary<string, object> player, string key) { return ((List<object>)player[key]).Select(x => (long)x).ToList(); }

		[Fact]
		public void HubJoinsTheRoomWithTheOwnAvatarAndShowsTheOthersAsTheyMove()
		{
			// Read before entering, because joining the hub adds 10 experience points, as asserted
			// below.
			long experience = (long)Player(1)["experience"];
			EnterHub();

			Assert.Equal(Room, PhotonNetwork.room.name);
			Assert.NotNull(GameObject.Find("SceneRoot"));
			Assert.Equal("CharacterGirl(Clone)", Own.name);
			Assert.Equal("Ana", Own.AvatarName);
			Assert.NotNull(Own.GetComponent<Player>());
			Assert.Equal(experience + 10, (long)Player(1)["experience"]);

			PhotonView dani = Dani();
			Assert.Equal("Dani", dani.GetComponent<PUNAvatar>().AvatarName);
			// Remote avatars get no PathFinder, so only their network updates move them.
			Assert.Null(dani.GetComponent<PathFinder>());
			Engine.Run(0.2f);
			object[] sent = Own.photonView.LastSent;
			// The own avatar's outgoing data: name and user id 1 first. Its looks (12, 22, 32, 41)
			// differ from the remote's (11, 21, 31, 41), so this is the local player's own data
			// and not the remote's update echoed back.
			Assert.Equal(new object[] { "Ana", 1 }, sent.Take(2));
			Assert.Equal(new[] { 12, 22, 32, 41 }, (int[])sent[6]);

			Vector3 target = dani.transform.position + new Vector3(2f, 0f, 0f);
			// A second update sets a target two units further along; after two seconds of engine
			// time the avatar must be within 0.1 units of it.
			dani.ReceiveSerialize(dani.owner, "Dani", 3, target, Quaternion.identity, Vector3.one, Vector3.right, new[] { 11, 21, 31, 41 }, 0);
			Engine.Run(2f);
			Assert.True(Vector3.Distance(target, dani.transform.position) < 0.1f);

			// Removing actor 2 must destroy his avatar within one step.
			PhotonNetwork.RemoveRemotePlayer(2);
			Engine.Step();
			Assert.DoesNotContain(Object.FindObjectsOfType<PUNAvatar>(), a => a.AvatarName == "Dani");

			// Leaving through the chat's map button loads the house and also leaves the Photon
			// room.
			Do("click " + Chat + "MapButton");
			Do("click MultiplayerHub/Panel/Map/Map/MapImage/Buttons/MyHome");
			Assert.Equal("House", Application.loadedLevelName);
			Assert.False(PhotonNetwork.inRoom);
		}

		[Fact]
		public void ChatCarriesRoomMessagesAPrivateConversationAndExpressions()
		{
			EnterHub();
			PhotonView dani = Dani();
			Do("type " + Chat + "Input Hola a todos");
			Do("click " + Chat + "Send");
			Assert.Equal("Ana", Label(Chat + "General/Single/ChatHUDMessage(Clone)/Name"));
			Assert.Equal("Hola a todos", Label(Chat + "General/Single/ChatHUDMessage(Clone)/Message"));
			// Simulates the chat server delivering another player's message on the room channel.
			ExitGames.Client.Photon.Chat.ChatClient.Deliver(Room, "Dani", "Hola Ana");
			Do("wait 0.1");
			Assert.Equal("Hola Ana", Label(Chat + "General/Single/ChatHUDMessage(Clone)/Message"));
			// Two rows: the own message followed by the received one.
			Assert.Equal(2, Object.FindObjectOfType<ChatHUD>().generalScrollTable.transform.childCount);

			// Request arguments are the sender's name, user id and actor number; the same order
			// appears in the other request RPCs below.
			dani.ReceiveRpc("RequestPrivateChatRPC", dani.owner, "Dani", 3, 2);
			// The pop-up text is the sender's name followed by a localization key.
			Assert.Equal("Dani Private_Chat_Requested_Text", PopUpText());
			AnswerPopUp("Yes");
			// Accepting answers only the requester, not the whole room.
			Assert.Equal(dani.owner, Sent("AcceptPrivateChatRPC").targetPlayer);
			Assert.Equal("Dani", Label(Chat + "Selector/PrivateButton/Label"));
			// Delivers a private message from the sender to the local player's name.
			ExitGames.Client.Photon.Chat.ChatClient.DeliverPrivate("Dani", "Ana", "Un secreto");
			// Private messages are only listed after switching the selector to the private tab.
			Do("click " + Chat + "Selector/PrivateButton");
			Assert.Equal("Un secreto", Label(Chat + "Private/Single/ChatHUDMessage(Clone)/Message"));
			Do("type " + Chat + "Input Vale");
			Do("click " + Chat + "Send");
			Assert.Equal("Vale", Label(Chat + "Private/Single/ChatHUDMessage(Clone)/Message"));
			Assert.Equal(2, Object.FindObjectOfType<ChatHUD>().privateScrollTable.transform.childCount);

			Do("click " + Chat + "ExpressionsButton");
			Do("click " + Chat + "Expressions/LAUGH");
			PhotonNetwork.SentRpc laugh = Sent("PlayExpressionRPC");
			// Arguments: the expression as a byte, a false flag, and 1, which is the local
			// player's number.
			Assert.Equal(new object[] { (byte)ExpresionsStatemachine.LAUGH, false, 1 }, laugh.args);
			// Choosing an expression closes the expressions list.
			Assert.False(Shown(Chat + "Expressions"));
		}

		[Fact]
		public void ProfilePopupShowsThePlayerAndVotesBlocksAndUnblocksHim()
		{
			EnterHub();
			PhotonView dani = Dani();
			// Votes are read before voting so that the single increment can be checked.
			long votes = (long)Player(3)["votes"];
			ClickOn(dani);
			Assert.Equal("Dani", Label(Profile + "PlayerName"));
			Assert.True(Shown(Profile + "PortraitLocation/PlayerMultiplayerPortrait/CharacterBoy(Clone)"));
			Do("click " + Profile + "GeneralTab/Profile");
			Assert.Equal("Sevilla", Label(Profile + "ProfileTab/Profile/Location"));
			Assert.Equal("24 Profile_Multiplayer_Years", Label(Profile + "ProfileTab/Profile/Age"));
			// 3200 experience points: level 3, a fifth of the way to the next
			Do("click " + Profile + "ProfileTab/AchievementsSelectorButton");
			// The level is shown zero-padded to three digits; the bar value is compared to three
			// decimal places.
			Assert.Equal(new[] { "003", "000" }, new[] { "Level", "Achievements" }.Select(c => Label(Profile + "ProfileTab/Achievements/" + c)));
			Assert.Equal(0.2f, GameObject.Find(Profile + "ProfileTab/Achievements/Experience").GetComponent<ProgressBar>().value, 3);
			Do("click " + Profile + "ProfileTab/Back");

			// One positive vote has four effects: it raises the target's votes on the server,
			// records the target in the voter's voted_users, sends the RPC to the target only, and
			// replaces the button with its disabled version.
			Do("click " + Profile + "GeneralTab/PositiveVote");
			Assert.Equal(votes + 1, (long)Player(3)["votes"]);
			Assert.Contains(3L, Ids(Player(1), "voted_users"));
			Assert.Equal("Profile_Multiplayer_Positive_Vote_Sent Dani", PopUpText());
			Assert.Equal(dani.owner, Sent("ReciveVoteRPC").targetPlayer);
			Assert.True(Shown(Profile + "GeneralTab/PositiveVoteDisabled"));
			AnswerPopUp("Yes");

			// Blocking goes through a confirmation tab before it is stored.
			Do("click " + Profile + "GeneralTab/Block");
			Do("click " + Profile + "BlockTab/BlockUser");
			Assert.Contains(3L, Ids(Player(1), "blocked_users"));
			// While the player is blocked, private chat is disabled and Unlock takes the place of
			// Block.
			Assert.True(Shown(Profile + "GeneralTab/PrivateChatDisabled") && Shown(Profile + "GeneralTab/Unlock"));
			Do("click " + Profile + "GeneralTab/Unlock");
			Assert.DoesNotContain(3L, Ids(Player(1), "blocked_users"));
			Assert.True(Shown(Profile + "GeneralTab/PrivateChat"));

			Do("click " + Profile + "Close");
			Assert.False(Shown(Profile));
			// The own profile opens directly on its profile tab, with no Back button and no
			// general tab.
			ClickOn(Own);
			Assert.Equal("Ana", Label(Profile + "PlayerName"));
			Assert.True(Shown(Profile + "ProfileTab") && !Shown(Profile + "ProfileTab/Back") && !Shown(Profile + "GeneralTab"));
		}

		[Fact]
		public void FriendshipAndVoteMessagesPassBetweenPlayers()
		{
			EnterHub();
			// The second remote player has the numbers swapped: actor 3, user 2.
			PhotonView dani = Dani(), ben = Join("Ben", 3, 2, Gender.MALE, new Vector3(-3f, 0f, 0f));
			ben.ReceiveRpc("RequestFriendshipRPC", ben.owner, "Ben", 2, "Hola", 3);
			Assert.Equal("Ben Profile_Multiplayer_Friendship_Request_Description\n\nHola", PopUpText());
			// A second friendship request that arrives while the first pop-up is open is refused
			// automatically with a Busy RPC.
			dani.ReceiveRpc("RequestFriendshipRPC", dani.owner, "Dani", 3, "", 2);
			Assert.Equal(dani.owner, Sent("BusyFriendshipRequestRPC").targetPlayer);
			// Yes answers the first, still-open request.
			AnswerPopUp("Yes");
			Assert.Contains(2L, Ids(Player(1), "friends"));
			// Acceptance writes both players' friend lists on the server.
			Assert.Contains(1L, Ids(Player(2), "friends"));
			Assert.Equal(ben.owner, Sent("AcceptFriendshipRequestRPC").targetPlayer);

			ClickOn(ben);
			Do("click " + Profile + "GeneralTab/RemoveFriendship");
			AnswerPopUp("Yes");
			Assert.DoesNotContain(2L, Ids(Player(1), "friends"));
			Assert.Equal(ben.owner, Sent("RemoveFriendshipRPC").targetPlayer);
			// After the removal, the Friendship button offers a new request with a message.
			Do("click " + Profile + "GeneralTab/Friendship");
			Do("type " + Profile + "FriendshipTab/Message ¿Amigos?");
			Do("click " + Profile + "FriendshipTab/Request");
			// Arguments: name, user id 1, the typed message, and actor number 1.
			Assert.Equal(new object[] { "Ana", 1, "¿Amigos?", 1 }, Sent("RequestFriendshipRPC").args);
			ben.ReceiveRpc("AcceptFriendshipRequestRPC", ben.owner, "Ben", 2);
			Assert.Equal("Ben Profile_Multiplayer_Friendship_Request_Accepted", PopUpText());
			Assert.True(Shown(Profile + "GeneralTab/RemoveFriendship"));

			dani.ReceiveRpc("ReciveVoteRPC", dani.owner, "Dani");
			Assert.Equal("Dani Profile_Multiplayer_Positive_Vote_Received", PopUpText());
			dani.ReceiveRpc("RemoveFriendshipRPC", dani.owner, "Dani", 3);
			Assert.Equal("Dani Profile_Multiplayer_Friendship_Removed_Message", PopUpText());
			// A removal message from a player who was never a friend only shows its pop-up; user 3
			// stays out of the friend list.
			Assert.DoesNotContain(3, User.GetFriendList());
		}

		[Fact]
		public void HangManAndGuessWhoAreInvitedAcceptedPlayedInTurnsAndLeft()
		{
			// Root paths of the two mini-game HUDs.
			const string Hang = "MiniGame_HangMan(Clone)/", Guess = "MiniGame_GuessWho(Clone)/";
			EnterHub();
			PhotonView dani = Dani(), ben = Join("Ben", 3, 2, Gender.MALE, new Vector3(-3f, 0f, 0f));
			ClickOn(dani);
			Do("click " + Profile + "GeneralTab/Play");
			Do("click " + Profile + "PlayTab/HangMan");
			Assert.Equal(dani.owner, Sent("RequestHangManMatchRPC").targetPlayer);
			Assert.Equal("Profile_Multiplayer_Play_Requested_Match Dani", PopUpText());
			// The acceptance carries the sender's name, his actor number, the word and its clue;
			// the clue is shown as the definition.
			dani.ReceiveRpc("AcceptHangManMatchRPC", dani.owner, "Dani", 2, "casa", "Donde vives");
			Do("wait 0.1");
			Assert.False(Shown(Profile));
			// Accepting the match closes the profile and the "requested" pop-up.
			Assert.Null(Utils.popupInstance);
			Do("click " + Hang + "StartScreen/Play");
			Assert.Equal("Donde vives", Label(Hang + "GameScreen/Definition"));
			Assert.True(Shown(Hang + "GameScreen/YourTurn"));
			Do("click " + Hang + "GameScreen/Keyboard/a/Background");
			// A letter press passes the turn: it sends the turn change and hides the keyboard
			// until the opponent returns the turn.
			Assert.Equal(new object[] { 1, 0 }, Sent("ChangeTurnHangManRPC").args);
			Assert.True(Shown(Hang + "GameScreen/WaitTurn") && !Shown(Hang + "GameScreen/Keyboard"));
			dani.ReceiveRpc("ChangeTurnHangManRPC", dani.owner, 2, -1);
			Assert.True(Shown(Hang + "GameScreen/Keyboard"));
			// A request that arrives while a match is running is refused with a Busy RPC.
			ben.ReceiveRpc("RequestHangManMatchRPC", ben.owner, "Ben", 2, 3);
			Assert.Equal(ben.owner, Sent("BusyHangManMatchRPC").targetPlayer);
			// When the opponent leaves, the game shows its error screen; ExitGame then notifies
			// him and removes the mini-game.
			dani.ReceiveRpc("ExitHangManRPC", dani.owner, 2);
			Assert.True(Shown(Hang + "ErrorScreen") && !Shown(Hang + "GameScreen"));
			Object.FindObjectOfType<MiniGameHangMan>().ExitGame();
			Assert.Equal(dani.owner, Sent("ExitHangManRPC").targetPlayer);
			Assert.False(Shown(Hang));

			dani.ReceiveRpc("RequestGuessWhoMatchRPC", dani.owner, "Dani", 3, 2);
			Assert.Equal("Dani Profile_Multiplayer_Play_Request", PopUpText());
			AnswerPopUp("Yes");
			// Accepting a Guess Who match sends the local player's name, user id and a game info
			// resource path.
			Assert.Equal(new object[] { "Ana", 1, "Minigames/GuessWho/GameInfo/Town" }, Sent("AcceptGuessWhoMatchRPC").args);
			Do("click " + Guess + "StartScreen/Play");
			Do("click " + Guess + "SelectionScreen/Characters/C0");
			Assert.Equal(dani.owner, Sent("SetSelectedCharacterGuessWhoRPC").targetPlayer);
			// After both characters are chosen, the local player waits until the opponent's turn
			// change arrives.
			dani.ReceiveRpc("SetSelectedCharacterGuessWhoRPC", dani.owner, 2, 4);
			Assert.True(Shown(Guess + "GameScreen/WaitTurn"));
			dani.ReceiveRpc("ChangeTurnGuessWhoRPC", dani.owner, 2, 0);
			Assert.True(Shown(Guess + "GameScreen/Questions") && !Shown(Guess + "GameScreen/WaitTurn"));
		}

		[Fact]
		public void BlockingAPlayerClosesHisPrivateChatHidesHisMessagesAndRefusesHisRequests()
		{
			EnterHub();
			PhotonView dani = Dani();
			ClickOn(dani);
			Do("click " + Profile + "GeneralTab/PrivateChat");
			// Arguments: name, user id and actor number, which are all 1 for the local player.
			Assert.Equal(new object[] { "Ana", 1, 1 }, Sent("RequestPrivateChatRPC").args);
			dani.ReceiveRpc("AcceptPrivateChatRPC", dani.owner, "Dani", 2);
			Assert.True(Shown(Chat + "Selector/PrivateButton"));

			Do("click " + Profile + "GeneralTab/Block");
			Do("click " + Profile + "BlockTab/BlockUser");
			// Blocking the partner ends the private chat: the selector shows its disabled state
			// and the partner gets ClosePrivateChatRPC.
			Assert.True(Shown(Chat + "Selector/PrivateDisabled"));
			Assert.Equal(dani.owner, Sent("ClosePrivateChatRPC").targetPlayer);
			Do("type " + Chat + "Input Hola");
			Do("click " + Chat + "Send");
			ExitGames.Client.Photon.Chat.ChatClient.Deliver(Room, "Dani", "No me ves");
			Do("wait 0.1");
			// The blocked player's room message is dropped, so the last row is still the own
			// message.
			Assert.Equal("Hola", Label(Chat + "General/Single/ChatHUDMessage(Clone)/Message"));

			// Counting pop-ups first proves that requests from a blocked player open none.
			int popups = Object.FindObjectsOfType<PopUp>().Length;
			dani.ReceiveRpc("RequestPrivateChatRPC", dani.owner, "Dani", 3, 2);
			dani.ReceiveRpc("RequestFriendshipRPC", dani.owner, "Dani", 3, "", 2);
			dani.ReceiveRpc("RequestHangManMatchRPC", dani.owner, "Dani", 3, 2);
			dani.ReceiveRpc("RequestGuessWhoMatchRPC", dani.owner, "Dani", 3, 2);
			// Each of the four requests is answered, in order, with the matching Reject RPC; Skip
			// keeps only the last four sent.
			Assert.Equal(new[] { "RejectPrivateChatRPC", "RejectFriendshipRequestRPC", "RejectHangManMatchRPC", "RejectGuessWhoMatchRPC" },
				PhotonNetwork.SentRpcs.Skip(PhotonNetwork.SentRpcs.Count - 4).Select(r => r.method));
			Assert.Equal(popups, Object.FindObjectsOfType<PopUp>().Length);
		}

		[Fact]
		public void APrivateChatEndsWhenThePartnerLeavesAndAnEmptyMessageIsNotSent()
		{
			EnterHub();
			PhotonView dani = Dani();
			dani.ReceiveRpc("RequestPrivateChatRPC", dani.owner, "Dani", 3, 2);
			AnswerPopUp("Yes");
			// Send with an empty input creates no message row at all.
			Do("click " + Chat + "Send");
			Assert.Null(Object.FindObjectOfType<ChatHUDMessage>());

			// The partner leaving the room closes the private chat and shows a pop-up naming him.
			PhotonNetwork.RemoveRemotePlayer(2);
			Do("wait 0.1");
			Assert.Equal("Dani Private_Chat_Closed_Text", PopUpText());
			Assert.True(Shown(Chat + "Selector/PrivateDisabled") && !Shown(Chat + "Selector/PrivateButton"));

			// his last messages, still on their way, are dropped without an error, and the chat goes on
			int errors = Engine.LogErrors.Count;
			ExitGames.Client.Photon.Chat.ChatClient.Deliver(Room, "Dani", "Adiós");
			ExitGames.Client.Photon.Chat.ChatClient.DeliverPrivate("Dani", "Ana", "Adiós");
			Do("wait 0.1");
			// No error was logged while the late messages were dropped.
			Assert.Equal(errors, Engine.LogErrors.Count);
			Assert.Null(Object.FindObjectOfType<ChatHUDMessage>());
		}

		// The hub has no coins counter: the phone that a gift opens still takes a photo and shows it.
		[Fact]
		public void ThePhoneAGiftOpensInTheHubTakesAPhoto()
		{
			const string Phone = "MobilePanel/Anchor/Phone/";
			EnterHub();
			ClickOn(Dani());
			Do("click " + Profile + "GeneralTab/Gift");
			// Picking the first clothes item closes the gift menu and opens the phone.
			Click(GameObject.Find("GiftMenu(Clone)/GiftMenuHUD/Clothes/Grid").transform.GetChild(0));

			Do("click " + Phone + "General/Camera");
			Assert.True(Shown(Phone + "Camera"));
			Do("click " + Phone + "Camera/Shoot");
			// Two seconds let the capture finish and the gallery viewer open.
			Do("wait 2");
			Assert.True(Shown(Phone + "Gallery/Maximized"));
		}

		[Fact]
		public void PrototypePiecesConnectTalkListUsersAndFriends()
		{
			// The prototype scene joins a room by itself within half a second.
			Application.LoadLevel("PhotonTest");
			Do("wait 0.5");
			Assert.True(PhotonNetwork.inRoom);
			PUNVoiceChat voice = Object.FindObjectOfType<PUNVoiceChat>();
			// Holding Space makes the recorder transmit, and releasing it stops transmission; the
			// static Instance is the same recorder.
			Engine.SetKey(KeyCode.Space, true);
			Engine.Step();
			Assert.True(voice.GetComponent<VoiceChatRecorder>().Transmitting);
			Engine.SetKey(KeyCode.Space, false);
			Engine.Step();
			Assert.False(VoiceChatRecorder.Instance.Transmitting);
			PhotonPlayer dani = PhotonNetwork.AddRemotePlayer("Dani", 2);
			PhotonView other = PhotonNetwork.InstantiateRemote(dani, "PUN/PUNVoiceChat", Vector3.zero, Quaternion.identity).GetComponent<PhotonView>();
			Engine.Step();
			// Of these two packets, which differ only in their last argument, the player counts
			// exactly one.
			other.ReceiveRpc("VoiceChatRPC", dani, new byte[] { 1 }, 1, 2);
			other.ReceiveRpc("VoiceChatRPC", dani, new byte[] { 1 }, 1, 1);
			Assert.Equal(1, other.GetComponent<VoiceChatPlayer>().PacketsReceived);

			// Removes the test scene and disconnects; a fresh PUNManager must then reconnect and
			// join a room within half a second.
			Object.Destroy(GameObject.Find("PhotonTest"));
			PhotonNetwork.Disconnect();
			Do("wait 0.2");
			new GameObject("PUNManager").AddComponent<PUNManager>();
			Do("wait 0.5");
			Assert.True(PhotonNetwork.inRoom);

			GameObject panel = new GameObject("Panel");
			MultiplayerHUD hud = panel.AddComponent<MultiplayerHUD>();
			hud.userGrid = new GameObject("Users").AddComponent<UIGrid>();
			hud.userGrid.cellHeight = 50;
			// Two users are added and the first is removed; the remaining row sits at y 0, the
			// first cell, so the grid closed the gap.
			hud.AddUser("Daniela Ruiz");
			hud.AddUser("Ben");
			hud.RemoveUser("Daniela Ruiz");
			MultiplayerHUDUser ben = Assert.Single(hud.userGrid.GetComponentsInChildren<MultiplayerHUDUser>());
			Assert.Equal("Ben", ben.userNameLabel.text);
			Assert.Equal(0f, ben.transform.localPosition.y);

			FriendHUDEntry entry = panel.AddComponent<FriendHUDEntry>();
			// Opens the friend list under the panel; SelectAllGame selects the game friends but
			// not the Facebook ones.
			entry.ShowAddFriendPanel();
			Do("click Panel/FriendList(Clone)/SelectAllGame");
			Assert.True(Shown("Panel/FriendList(Clone)/Game1/Background") && !Shown("Panel/FriendList(Clone)/Facebook0/Background"));
			Do("click Panel/FriendList(Clone)/Close");
			Assert.False(Shown("Panel/FriendList(Clone)"));

			// the friends panel: a selected friend shows his visit box, the others their photo
			FriendHUD friends = panel.AddComponent<FriendHUD>();
			FriendHUDEntry friend = new GameObject("Friend").AddComponent<FriendHUDEntry>();
			friends.facebookFriends = new[] { entry.gameObject, friend.gameObject };
			foreach (FriendHUDEntry e in new[] { entry, friend })
			{
				e.friendPanel = panel;
				e.friendPhoto = new GameObject("Photo");
				e.visitBox = new GameObject("Visit");
			}
			// Only the last entry selected shows its visit box; selecting the second entry
			// switches the first back to its photo.
			entry.SelectMe();
			friend.SelectMe();
			Assert.True(friend.visitBox.activeSelf && !friend.friendPhoto.activeSelf && entry.friendPhoto.activeSelf && !entry.visitBox.activeSelf);
		}
	}
}
