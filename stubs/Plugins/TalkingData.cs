// Stands in for the TalkingData Game Analytics SDK (TalkingDataGA, TDGA*): records the events it is given.
using System.Collections.Generic;

/// <summary>
/// Unlike the real SDK, this stub sends nothing to the analytics service; it only appends each
/// call's text to Events for reading back.
/// </summary>
public static class TalkingDataGA
{
	// Each call as "Name arg1 arg2 ...", in order.
	public static readonly List<string> Events = new List<string>();
	internal static void Record(params object[] a) { Events.Add(string.Join(" ", a)); }
	public static void OnStart(string appId, string channel) { Record("OnStart", appId, channel); }
	public static void OnEnd() { Record("OnEnd"); }
	public static void OnEvent(string id, Dictionary<string, object> data) { Record("OnEvent", id, data == null ? "" : string.Join(",", data)); }
}

public class TDGAAccount
{
	public string AccountId { get; private set; }
	public static TDGAAccount SetAccount(string id) { TalkingDataGA.Record("SetAccount", id); return new TDGAAccount { AccountId = id }; }
	public void SetLevel(int level) { TalkingDataGA.Record("SetLevel", AccountId, level); }
	public void SetGameServer(string server) { TalkingDataGA.Record("SetGameServer", AccountId, server); }
}

public static class TDGAMission
{
	public static void OnBegin(string id) { TalkingDataGA.Record("MissionBegin", id); }
	public static void OnCompleted(string id) { TalkingDataGA.Record("MissionCompleted", id); }
	public static void OnFailed(string id, string cause) { TalkingDataGA.Record("MissionFailed", id, cause); }
}

public static class TDGAVirtualCurrency
{
	public static void OnReward(long amount, string reason) { TalkingDataGA.Record("Reward", amount, reason); }
}

public static class TDGAItem
{
	public static void OnPurchase(string item, int count, int price) { TalkingDataGA.Record("Purchase", item, count, price); }
}
