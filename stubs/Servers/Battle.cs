// Stand-in of the game server's battle judge: the game's own BattleComputer run headless on a seed and both lineups.
using System.Reflection;
using System.Runtime.Loader;
using System.Text.Json.Nodes;
using LitJson;

namespace Servers;

static partial class Game
{
    // A side as the client builds it (BattleFighterGroup.SetFrom*): {"player": P.Snapshot() of a player, "count": n, "buffs": [attack, defence, hp, energy]}
    // | {"level": a level_data row} | {"bloodWar": [currentLevel, enemyId, countMax, lineupSlotCount, battleLevel]} | {"lootFragment": [name, enemyIndex, countMax, level]} | {"worldBoss": 1}.
    // campaign: the enemy level row's victory condition applies. winSide 0 = my side won (the client checks it against result 0 -> 1), damage = battleDamage.
    public static (int winSide, int damage, int rounds, int lost) RunBattle(long seed, JsonObject my, JsonObject enemy, bool campaign = false)
    {
        var r = Sandbox.Run(new JsonObject { ["seed"] = seed, ["my"] = my.DeepClone(), ["enemy"] = enemy.DeepClone(), ["campaign"] = campaign }.ToJsonString()).Split(',').Select(int.Parse).ToArray();
        return (r[0], r[1], r[2], r[3]);
    }

    public static JsonObject Side(P p) => new() { ["player"] = p.Snapshot() };
    public static long NewSeed() => Random.Shared.NextInt64(1, int.MaxValue);
}

// The game's assembly loaded once more, so its singletons (BattleManager, DataMgr, the random seed) are not those of a client in the same process.
class Sandbox : AssemblyLoadContext
{
    static Func<string, string> s_run;
    static readonly Assembly[] Own = { typeof(BattleManager).Assembly, typeof(UnityEngine.GameObject).Assembly, typeof(JsonMapper).Assembly };
    protected override Assembly Load(AssemblyName n) => Own.FirstOrDefault(x => x.GetName().Name == n.Name) is { } x ? LoadFromAssemblyPath(x.Location) : null;
    public static string Run(string args) => (s_run ??= new Sandbox().LoadFromAssemblyPath(typeof(Sandbox).Assembly.Location)
        .GetType(typeof(BattleRun).FullName).GetMethod("Run").CreateDelegate<Func<string, string>>())(args);
}

// Runs inside the sandbox: both sides and the computer set up as BattleManager.EnterBattle, SetCampaignLevelJsonData and StartBattle do.
public static class BattleRun
{
    static UnityEngine.GameObject s_root;

    public static string Run(string args)
    {
        var a = JsonMapper.ToObject(args);
        if (s_root == null)
        {
            DataMgr.Instance.LoadAll();
            BattleDataMgr.Instance.Preload();
            TextData.Instance.loadText(Language.zhHans);
            s_root = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>("BattleScene"));
            s_root.SetActive(false);
        }
        var go = new UnityEngine.GameObject("BattleManager");
        go.SetActive(false);
        var bm = go.AddComponent<BattleManager>();
        bm.m_battleSceneRoot = s_root;
        go.SetActive(true);
        bm.SetFighterGroup(0, Group(0, a["my"]));
        bm.SetFighterGroup(1, Group(1, a["enemy"]));
        bm.Computer.Init(bm.GetBattleFighterGroup(0), bm.GetBattleFighterGroup(1), (long)a["seed"]);
        if ((bool)a["campaign"]) bm.SetCampaignLevelJsonData(a["enemy"]["level"]);
        bm.Computer.Run();
        UnityEngine.Object.DestroyImmediate(go);
        var r = bm.Computer.BattleResult;
        return $"{r.WinSide},{r.AttackSideTotalDamage},{r.FinalRoundNum},{r.MyLostFighterNum}";
    }

    static BattleFighterGroup Group(int side, JsonData d)
    {
        var g = new BattleFighterGroup();
        g.Init(side);
        if (d.ContainsKey("player"))
        {
            var pd = new PlayerData();
            pd.UpdateAll(d["player"]);
            int B(int i) => d.ContainsKey("buffs") ? (int)d["buffs"][i] : 0;
            g.SetFromPlayerData(pd, d.ContainsKey("count") ? (int)d["count"] : 0, B(0), B(1), B(2), B(3));
        }
        else if (d.ContainsKey("level")) g.SetFromLevelData(d["level"], "");
        else if (d.ContainsKey("bloodWar")) { var x = d["bloodWar"]; g.SetFromBloodEnemyData((int)x[0], (string)x[1], (int)x[2], (int)x[3], (int)x[4]); }
        else if (d.ContainsKey("lootFragment")) { var x = d["lootFragment"]; g.SetFromLoofFragmentEnemyData((string)x[0], (int)x[1], (int)x[2], (int)x[3]); }
        else g.SetFromWorldBossData();
        return g;
    }
}
