/*
 * Loads the shipped tables and text through Start and checks the fields that the loaders add.
 * Those fields have names beginning with "_" and hold effects, partnerships, abilities, VIP limits
 * and drop and chapter lookups. Keyed and unkeyed loading of a malformed table are checked too.
 */
using System;
using System.Linq;
using LitJson;
using Xunit;
using static DraroMex.Tests.Harness;

namespace DraroMex.Tests
{
	// The shipped tables and text as Game.Start loads them, and what the loaders derive from them.
	public class DataTests
	{
		[Fact]
		public void LoadersDeriveEffectsLinksDropsAndLookups()
		{
			Start();
			var data = DataMgr.Instance;
			JsonData effects = data.FighterAbilityType["640001"]["_effects"];
			// The ability's effects are stored as [type, value] pairs.
			Assert.Equal("[[0,100],[1,20]]", effects.ToJson());

			JsonData fighter = data.FighterType["15001"];
			Assert.Equal("620006", (string)fighter["_partnerships"][0]["id"]);
			Assert.Equal("620003", (string)fighter["_partnerships"][1]["id"]);
			Assert.Equal(new[] { "640003", "640004", "640005" }, Enumerable.Range(0, 3).Select(i => (string)fighter["_ability_list"][i]["id"]));

			Assert.Equal(0, (int)data.ItemType["210012"]["_vip_min_can_buy"]);
			Assert.Equal(4, data.ItemType["220001"]["_vip_buy_num_total_limits"].Count);

			Assert.Equal(new[] { "0101,010102" }, data.LevelDropMap["20001"]);
			Assert.Equal(4, data.LevelData["0102"].Count);
			// ChapterDataLookup maps chapter key 0102 to 2.
			Assert.Equal(2, (int)BattleDataMgr.Instance.ChapterDataLookup["0102"]);

			Assert.Equal("Fighter 15001", TextData.Instance["name_15001"]);
			// A missing text key yields the key itself prefixed with "?".
			Assert.Equal("?no_such_key", TextData.Instance["no_such_key"]);
		}

		[Fact]
		public void KeyedTableRejectsARowWhoseIdIsNotAString()
		{
			Start();
			// A keyed load casts each row's id to string and fails on the bad row; an unkeyed load
			// returns both rows.
			Assert.Throws<InvalidCastException>(() => DataMgr.LoadDataTable("bad_id_table", true));
			Assert.Equal(2, DataMgr.LoadDataTable("bad_id_table", false).Count);
		}
	}
}
