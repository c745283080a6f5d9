/*
 * Tests the avatar's clothes, its Mecanim and Spine animators, and the House clothes shop, each
 * starting from a player signed in and brought home by GoHome. Appearance checks read which
 * objects under Skeleton/root/Body are active and the tint of the head's material. Animator checks
 * set a state, step or run virtual time, then read Animator parameters or the Spine animation
 * name. The shop test clicks through the UI and then compares the wallet, the server's player
 * record and the parts shown.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Jobs C1-C4: the avatar prefabs dressed from the CharacterAppareances assets, their Mecanim and Spine
	// animators, and the avatar (clothes) shop of the House.
	public class CharacterTests : EngineTest
	{
		/// <summary>
		/// Path of the shop's item grid; each item is a grid child named by its id, such as 601,
		/// holding NameLabel, PriceLabel and, while unbought, BuyButton.
		/// </summary>
		const string Shop = "House/Panel/AvatarShop/Window/Grid/";

		/// <summary>
		/// True only when the part exists under the avatar's body and is active itself; activeSelf
		/// ignores the parents, so a part under a hidden parent still counts as shown.
		/// </summary>
		static bool Shown(GameObject avatar, string part)
		{
			Transform t = avatar.transform.Find("Skeleton/root/Body/" + part);
			return t != null && t.gameObject.activeSelf;
		}

		[Fact]
		public void AvatarWearsThePlayersSetsAndOthersByIdWithTheirTints()
		{
			GameObject ana = GoHome("ana@example.com", "ana123");
			// The player's avatar is the girl character instance, dressed in long hair, red dress,
			// skirt and sneakers, without short hair or glasses.
			Assert.Equal("Furniture_CharacterGirl_1", ana.name);
			Assert.True(Shown(ana, "hairF/hair_long") && Shown(ana, "torso/CONF_Torso/dress_red") && Shown(ana, "pelvisF/skirt") && Shown(ana, "footL/sneakers"));
			Assert.False(Shown(ana, "hairF/hair_short") || Shown(ana, "glasses/glasses"));
			// Casting to Color32 compares exact 0 to 255 bytes, so float rounding in the material
			// colour cannot make the check flaky.
			Assert.Equal(new Color32(246, 203, 143, 255), (Color32)ana.transform.Find("Skeleton/root/Body/sk_head").GetComponent<SpriteRenderer>().material.color);

			// A second character added as a tile, dressed by appearance id 905 rather than by the
			// player's sets, so it gets its own parts and skin tint.
			GameObject npc = SceneManager.Instance.AddTileToLayer("character", 0, 0, 0, 6, 6, 0, "Furniture", false);
			npc.GetComponent<CharacterAppareance>().SetAppaeranceById(905);
			// Both glasses/glasses and glasses/none are expected active at once for this
			// appearance.
			Assert.True(Shown(npc, "glasses/glasses") && Shown(npc, "torso/CONF_Torso/shirt_gamer") && Shown(npc, "glasses/none"));
			Assert.Equal(new Color32(141, 85, 36, 255), (Color32)npc.transform.Find("Skeleton/root/Body/sk_head").GetComponent<SpriteRenderer>().material.color);

			CharacterAppareance look = ana.GetComponent<CharacterAppareance>();
			// Clearing "hair" is expected to return exactly the ids 22, 32 and 41, and, as the
			// next assert shows, it hides the dress as well as the hair.
			List<int> left = look.ClearSubcategoryAppaerance("hair", 0);
			Assert.Equal(new List<int> { 22, 32, 41 }, left);
			Assert.False(Shown(ana, "hairF/hair_long") || Shown(ana, "torso/CONF_Torso/dress_red"));
			// Clearing the body brings the dress and skirt back but leaves the hair and sneakers
			// hidden; only SetPlayerAppareance below restores the sneakers.
			look.ClearBodyAppaerance();
			Assert.True(Shown(ana, "torso/CONF_Torso/dress_red") && Shown(ana, "pelvisF/skirt"));
			Assert.False(Shown(ana, "hairF/hair_long") || Shown(ana, "footL/sneakers"));
			look.SetPlayerAppareance();
			Assert.True(Shown(ana, "footL/sneakers"));
		}

		[Fact]
		public void MecanimAnimatorSetsItsParametersForStatesExpressionsAndTheInitialPose()
		{
			GameObject ana = GoHome("ana@example.com", "ana123");
			CharacterAnimatorMecanim mecanim = ana.GetComponent<CharacterAnimatorMecanim>();
			Animator animator = mecanim.StateMachine;
			// Gender is true for this girl avatar.
			Assert.True(animator.GetBool("Gender"));

			// Sitting sets SitDown and hides the Fx_01 effect; walking then clears SitDown, sets
			// Walk and shows Fx_01 again.
			mecanim.SetAnimationState(AnimationStateMachineMec.SIT_DOWN);
			Assert.True(animator.GetBool("SitDown"));
			Assert.False(ana.transform.Find("Skeleton/root/Fx_01").gameObject.activeSelf);
			mecanim.SetAnimationState(AnimationStateMachineMec.WALK);
			Assert.False(animator.GetBool("SitDown"));
			Assert.True(animator.GetBool("Walk") && ana.transform.Find("Skeleton/root/Fx_01").gameObject.activeSelf);

			// An expression clears Walk, stores the expression's enum value as the ExpresionOp
			// integer and, with true, sets OnFire.
			mecanim.SetExpresionState(ExpresionsStatemachine.LAUGH, true);
			Assert.False(animator.GetBool("Walk"));
			Assert.Equal((int)ExpresionsStatemachine.LAUGH, animator.GetInteger("ExpresionOp"));
			Assert.True(animator.GetBool("OnFire"));

			mecanim.SetAnimationState(AnimationStateMachineMec.TALK_START);
			Engine.Run(2f);
			Assert.Equal(0, animator.GetInteger("IdleRand"));   // no idle variation while talking

			// The sitting initial state is expected to write 1 into InitialPosition and also set
			// SitDown.
			mecanim.SetInitialState((int)InitialState.SIT, true);
			Assert.Equal(1, animator.GetInteger("InitialPosition"));
			Assert.True(animator.GetBool("SitDown"));
		}

		[Fact]
		public void SpineAnimatorsPlayIdleWalkAndDanceAndTheDefaultOutfitIsSet()
		{
			GameObject ana = GoHome("ana@example.com", "ana123");
			SkeletonAnimation spine = ana.GetComponent<SkeletonAnimation>();
			// The avatar starts on some idle variant, so only the Idle_ prefix is checked.
			Assert.StartsWith("Idle_", spine.AnimationName);

			ana.GetComponent<CharacterAnimator>().SetAnimationState(AnimationStateMachine.WALK);
			// Each state change is checked after one engine frame, not at once.
			Engine.Step();
			Assert.Equal("Walk", spine.AnimationName);
			Assert.True(spine.loop);
			ana.GetComponent<CharacterAnimator>().SetAnimationState(AnimationStateMachine.STOP_WALKING);
			Engine.Step();
			Assert.StartsWith("Idle_", spine.AnimationName);
			// DANCE with true is expected to pick Dance_02.
			ana.GetComponent<CharacterAnimator>().SetAnimationState(AnimationStateMachine.DANCE, true);
			Engine.Step();
			Assert.Equal("Dance_02", spine.AnimationName);

			// An NPC built from nothing: its Spine component has no animation until the
			// NPCAnimator has run for a while.
			GameObject npc = new GameObject("Npc");
			SkeletonAnimation npcSpine = npc.AddComponent<SkeletonAnimation>();
			npc.AddComponent<NPCAnimator>().Animation = npcSpine;
			Assert.Null(npcSpine.AnimationName);
			Engine.Run(2.5f);
			Assert.StartsWith("idle_sit_", npcSpine.AnimationName);   // after its wait, a sitting idle
			npc.GetComponent<NPCAnimator>().SetNPCAnimationStateMachine(NPCAnimationStateMachine.SPEECH_SIT_STOP, false);
			// Waits up to eight seconds of virtual time for idle_sit_2 to come round.
			Until(() => npcSpine.AnimationName == "idle_sit_2", 8f);   // the stop plays idle_sit_1, then the idles alternate again

			CharacterConfiguration outfit = npc.AddComponent<CharacterConfiguration>();
			// The default outfit sets the torso_clothes slot to the grey shirt attachment and
			// leaves hipR empty.
			outfit.SetDefaultAppareance();
			Assert.Equal("boy/camisetagris_torso", npcSpine.skeleton.attachments["torso_clothes"]);
			Assert.Null(npcSpine.skeleton.attachments["hipR"]);
		}

		[Fact]
		public void AvatarShopListsClothesBuysAndPutsOnWhatIsOwned()
		{
			GameObject ana = GoHome("ana@example.com", "ana123");
			// The coin balance before shopping; every later wallet check is relative to it.
			int coins = User.GetWallet()[0];
			Do("click House/Panel/BottomHUD/Btn_Clothes");

			// Opening the shop hides the clothes button until the window is closed.
			Assert.False(Shown("House/Panel/BottomHUD/Btn_Clothes"));
			Assert.Equal("gafas", Label(Shop + "601/NameLabel"));
			Assert.Equal("300", Label(Shop + "601/PriceLabel"));

			// Item 24 costs more than the player has: buying shows the popup message and the coins
			// are unchanged.
			Do("click " + Shop + "24");
			Do("click " + Shop + "24/BuyButton");
			Assert.Equal("No tienes suficiente dinero!", Label("House/Panel/PopUp/Message"));
			Assert.Equal(coins, User.GetWallet()[0]);

			// items 601 and 602 sell the sets 51 (glasses) and 61 (cap): once bought, a click wears them, with no Buy again
			foreach (string item in new[] { "601", "602" })
			{
				// Select, buy, select again: after the purchase the cell has no BuyButton, so the
				// second click wears the item.
				Do("click " + Shop + item);
				Do("click " + Shop + item + "/BuyButton");
				Do("click " + Shop + item);
				Assert.Null(GameObject.Find(Shop + item + "/BuyButton"));
			}
			// The two purchases cost 550 together; with 601 priced at 300, item 602 costs 250.
			Assert.Equal(coins - 550, User.GetWallet()[0]);
			// The server record keeps coins and inventory ids as longs, hence the casts and the
			// 601L and 602L.
			Assert.Equal((long)(coins - 550), Player(1)["coins"]);
			Assert.Contains(601L, (List<object>)Player(1)["inventory"]);
			Assert.Contains(602L, (List<object>)Player(1)["inventory"]);
			// The cap is worn together with the long hair; neither hides the other.
			Assert.True(Shown(ana, "glasses/glasses") && Shown(ana, "hat/cap") && Shown(ana, "hairF/hair_long"));

			// Item 21 is worn on a single click with no purchase; its blue shirt replaces the red
			// dress.
			Do("click " + Shop + "21");
			Assert.True(Shown(ana, "torso/CONF_Torso/shirt_blue"));
			Assert.False(Shown(ana, "torso/CONF_Torso/dress_red"));
			List<object> worn = (List<object>)Player(1)["appareance_sets"];
			// The worn sets keep their order: 51 and 61 from the purchases follow the earlier
			// three, and 21 comes last.
			Assert.Equal(new object[] { 12L, 32L, 41L, 51L, 61L, 21L }, worn);

			// Closing removes the window from the scene and shows the clothes button again.
			Do("click House/Panel/AvatarShop/Window/Close");
			Assert.Null(GameObject.Find("House/Panel/AvatarShop/Window"));
			Assert.True(Shown("House/Panel/BottomHUD/Btn_Clothes"));
		}
	}
}
