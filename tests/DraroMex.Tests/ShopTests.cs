/*
 * Shop screens are tested from a new player's home screen: the fighter draft, store items with
 * their VIP limits, recharge through the SDK, bag items and the rename card. Each test checks both
 * the shown text and the server-side record, read through `Server` and the `Items` helper. `Give`
 * grants items on the server and re-enters. `Use` finds an item's bag cell by its shown name.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static DraroMex.Tests.Harness;

namespace DraroMex.Tests
{
	// Fighter draft, store items, recharge and VIP, bag, rename: each from the home screen.
	public class ShopTests
	{
		// grants on the stand-in server as a drop would, then re-enters so the client loads them
		static void Give(string nick, params (string key, int n)[] gifts)
		{
			foreach (var (key, n) in gifts) Srv(nick, "Grant", key, n);
			Reenter();
		}
		/// <summary>
		/// Sums `count` over every `playerItems` row with this key, so split stacks add up, and a
		/// missing item gives 0.
		/// </summary>
		static int Items(string nick, string key) => Server(nick).Of("playerItems").Where(x => Servers.J.S(x["itemKey"]) == key).Sum(x => Servers.J.I(x["count"]));
		static string T(string key) => TextData.Instance[key];

		// clicks "use" on the bag cell showing that item
		static string Use(string key)
		{
			string item = GameUtils.GetNameByTypeId(key);
			// Bag name lines in screen order. The 1-based position of the matching line is the
			// `#n` that clicks that cell's use button; for example, the third name line gives
			// `btn_use#3`.
			var names = Screen().Split('\n').Where(l => l.Contains("bag_item_infor_cell(Clone)/txt_item_name ")).ToList();
			int n = names.FindIndex(l => l.EndsWith("\"" + item + "\"")) + 1;
			// `FindIndex` returns -1 when the name is absent, which makes `n` 0 and fails here.
			Assert.True(n > 0, item + " not in the bag");
			return Do($"click bag_item_infor_cell(Clone)/btn_use#{n}", "wait 1");
		}

		[Fact]
		public void FighterDraftedFreeOnceThenTenTimesAfterTheCoinsPrompt()
		{
			string nick = NewPlayer();
			Do("click btn_blackmarket", "click btn_junior_blackmarket", "click btn_search_once");
			Assert.Equal(T("searched_result"), Text("txt_searched_result"));
			// The single junior search is free, so the coins stay at 500.
			Assert.Equal(500, Server(nick)["coins"]);
			Do("click btn_confirm");
			Assert.Equal("50", Text("txt_coin_used_junior"));
			Do("click btn_senior_blackmarket", "click btn_search_ten");
			// The ten-draw shows 2700 coins, which the player can't yet afford.
			Assert.Equal("2700", Text("txt_coins"));
			// the own-account build starts no SDK to pay through: its recharge tab only tells so, and the VIP tab still lists the levels
			Do("click btn_recharge");
			Assert.Equal(T("recharge_close"), Text("txt_information"));
			Assert.Null(Player.Find("blackmarket_recharge_list(Clone)"));
			Do("wait 3", "toggle toggle_vip");
			// The VIP tab lists four level cells.
			Assert.Equal(4, Screen().Split('\n').Count(l => l.EndsWith("blackmarket_vip_cell(Clone)")));
			Server(nick)["coins"] = 3000;
			Reenter();
			// With 3000 coins, ten draws cost 2700 and leave 300, and ten fighter buttons appear.
			Do("click btn_blackmarket", "click btn_senior_blackmarket", "click btn_search_ten", "wait 11");
			Assert.Equal(10, Screen().Split('\n').Count(l => l.EndsWith("pan_btn_fighter(Clone)")));
			Assert.Equal(300, Server(nick)["coins"]);
		}

		[Fact]
		public void ItemsBoughtUpToTheVipLimitThenRefused()
		{
			string nick = NewPlayer();
			// Three presses of plus still leave the count at 2, the daily cap. Buying two takes
			// 500 down to 400, or 50 each.
			Do("click btn_blackmarket", "toggle toggle_item", "click blackmarket_gift_cell(Clone)#4", "click btn_buy", "click btn_plus", "click btn_plus", "click btn_plus");
			Assert.Equal("2", Text("txt_buy_count"));
			Do("click btn_confirm");
			Assert.Equal(2, Items(nick, "210015"));
			Assert.Equal(400, Server(nick)["coins"]);
			Do("wait 3", "click blackmarket_gift_cell(Clone)#4", "click btn_buy");
			Assert.Equal(T("can_not_buy_anymore_today"), Text("txt_information"));
			int refused = 0;
			// Calls the store request directly, bypassing the client's check, so the server's own
			// refusal code 2027 reaches the error callback.
			HttpClient.BuyStoreItem("210015", 1, d => { }, e => refused = e);
			Player.Settle();
			Assert.Equal(2027, refused);
			Do("wait 3", "toggle toggle_gift_package", "click blackmarket_gift_cell(Clone)#2", "click btn_buy");
			Assert.Equal(T("no_enough_vip_level"), Text("txt_information"));
			// The first gift package can be bought. Afterwards no second gift cell is left.
			Do("click blackmarket_gift_cell(Clone)", "click btn_information", "click btn_buy");
			Assert.Equal(1, Items(nick, "220001"));
			Assert.Null(Player.Find("blackmarket_gift_cell(Clone)#2"));
		}

		[Fact]
		public void RechargeThroughTheSdkIsUnpaidUntilTheTestPays()
		{
			InChannel("10000010_ADSHOP", () =>
			{
				try
				{
					Do("click btn_enter", "click tutorial_choose_first_fighter_cell(Clone)#2", "click btn_confirm", "type input_name Shopper", "click btn_confirm", "wait 200");
					Do("click btn_blackmarket", "toggle toggle_recharge");
					// A new channel player sees VIP 0 with 100 needed for level 1. There is one
					// recharge button per `PayItems` entry.
					Assert.Equal(string.Format(T("my_vip"), 0, 100, 1), Text("txt_my_vip"));
					Assert.Equal(DraroMex.PayCenter.Instance.PayItems.Count, Screen().Split('\n').Count(l => l.EndsWith("/btn_recharge [button]")));
					Do("click btn_recharge", "wait 1");
					// While the SDK hasn't paid, the pay fails without leaving a waiting screen or
					// changing the coins.
					Assert.Equal(T("pay_fail_buy"), Text("txt_information"));
					Assert.Null(Player.Find("waitingScreen(Clone)"));
					Assert.Equal(500, Server("Shopper")["coins"]);
					// the SDK's other answers to the same pay
					var sdk = GameObject.Find("UI Root").GetComponent<SDKCallback>();
					Do("wait 3");
					// Each SDK answer code is fed in turn: 8 and 7 each show their own box, and 2
					// shows none.
					sdk.SuperSDKPayCallback("8:{}");
					Player.Settle();
					Assert.Equal(T("supersdk_pay_wait_check"), Text("txt_content"));
					Do("click btn_confirm");
					sdk.SuperSDKPayCallback("7:{}");
					Player.Settle();
					Assert.Equal(T("supersdk_paying"), Text("txt_content"));
					Do("click btn_confirm");
					sdk.SuperSDKPayCallback("2:{}");
					Player.Settle();
					Assert.Null(Player.Find("txt_content"));
					// Both flags make the SDK and the game server treat the next pay as paid. The
					// `finally` clears them.
					SuperSDKAndroid.Paid = Servers.Game.Paid = true;
					Do("wait 3", "click btn_recharge", "wait 1");
					Assert.Equal(T("pay_success"), Text("txt_content"));
					// The paid recharge raises the shown gold from 500 to 560.
					Assert.Equal("560", Text("txt_gold"));
					Do("click btn_confirm", "click btn_get");
					// Collecting the first-recharge gift sets `firstPayState` to 2 and removes its
					// panel.
					Assert.Equal(2, Server("Shopper")["firstPayState"]);
					Assert.Null(Player.Find("blackmarket_first_recharge_gift(Clone)"));
				}
				finally { SuperSDKAndroid.Paid = Servers.Game.Paid = false; }
			});
		}

		[Fact]
		public void BagUsesEnergyChestWithItsKeyAndGiftPackage()
		{
			string nick = NewPlayer();
			Give(nick, ("210015", 1), ("210019", 2), ("210023", 1), ("220001", 1), ("210028", 1));
			Do("click btn_bag");
			Use("210015");
			// Using `210015` shows the success text followed by 60.
			Assert.Equal(T("pve_item_use_success") + 60, Text("txt_information"));
			Use("210019");
			Assert.Equal(T("congratulate_get"), Text("txt_gift_information"));
			// One use of `210019` takes one of the two and the only `210023`. A second use then
			// fails, naming `210023` as missing.
			Assert.Equal(1, Items(nick, "210019"));
			Assert.Equal(0, Items(nick, "210023"));
			Do("click btn_confirm");
			Use("210019");
			Assert.Equal(string.Format(T("item_not_enough_error"), GameUtils.GetNameByTypeId("210023")), Text("txt_content"));
			Do("click btn_confirm");
			Use("220001");
			// Opening the gift package lists three contents and consumes it.
			Assert.Equal(3, Screen().Split('\n').Count(l => l.EndsWith("blackmarket_gift_info_cell(Clone)")));
			Assert.Equal(0, Items(nick, "220001"));
			Do("click btn_confirm");
			Use("210028");
			Assert.Equal(T("pvp_badge_has_enough"), Text("txt_content"));
		}

		[Fact]
		public void RenamedWithTheCardAndATakenNameRefused()
		{
			string other = NewPlayer();
			string nick = NewPlayer();
			Give(nick, ("210027", 1));
			Do("click btn_bag");
			Use("210027");
			// Renaming to the current name, then to another player's name, is refused with two
			// different boxes.
			Do("type input_change_name " + nick, "click btn_confirm");
			Assert.Equal(T("rename_current_name_error"), Text("txt_content"));
			Do("click btn_confirm", "type input_change_name " + other, "click btn_confirm");
			Assert.Equal(T("nickname_is_used"), Text("txt_content"));
			Do("click btn_confirm", "type input_change_name New" + nick, "click btn_confirm", "wait 1");
			// After the rename, the server record is found under the new name, and the card is
			// used up.
			Assert.Equal("New" + nick, Servers.J.S(Server("New" + nick).Info["nickName"]));
			Assert.Equal(0, Items("New" + nick, "210027"));
			Do("click btn_back");
			Assert.Equal("New" + nick, Text("txt_name"));
		}
	}
}
