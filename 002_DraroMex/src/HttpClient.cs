/*
 * Wraps each server action of the game in a static method that packs its arguments into a LitJson
 * object and hands it to HttpManager.Instance.Request, together with the action name and the
 * caller's callbacks. Every method returns void at once, and results or errors come back only
 * through the SuccessHandler and FailHandler passed in. onFail defaults to null everywhere. The
 * class has no fields, so nothing here remembers earlier calls or enforces an order between
 * related actions, such as refit preview and confirm. Actions without arguments send an empty JSON
 * object, except one that passes null. Three calls pass an extra false argument to Request.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// Stateless: each call builds its own JsonData, so no request object is shared between calls. The
/// only precondition is that HttpManager.Instance is available when a method runs.
/// </summary>
public static class HttpClient {
    public static void getPlayerByUserCenterId(string userCenterId, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        // In LitJson, assigning through a string indexer turns an untyped JsonData into an object.
        // Keyed methods like this one therefore need no SetJsonType call, unlike the methods
        // without arguments further down.
        request["userCenterId"] = userCenterId;

        // The first argument is the server action name, written as a literal. The C# method name
        // has no effect on it, so renaming a method leaves the request unchanged, while editing
        // this string changes which action is called.
        HttpManager.Instance.Request("getPlayerByUserCenterId", request, onSuccess, onFail);
    }


    /// <summary>
    /// Sends three strings as they are given. For example, ("u1", "Ace", "f01") yields an object
    /// with userCenterId "u1", nickName "Ace" and fighterKey "f01". No field is checked for null or
    /// empty before sending.
    /// </summary>
    public static void createPlayer(string userCenterId, string nickName, string fighterKey, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["userCenterId"] = userCenterId;
        request["nickName"] = nickName;
        request["fighterKey"] = fighterKey;

        HttpManager.Instance.Request("createPlayer", request, onSuccess, onFail);
    }


    /// <summary>
    /// The method name is PascalCase but the action string stays camelCase. Callers find it as
    /// GetPlayerByPlayerId, while the request goes out as getPlayerByPlayerId with the single key
    /// playerId.
    /// </summary>
    public static void GetPlayerByPlayerId(string playerId,HttpManager.SuccessHandler onSuccess,HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["playerId"] = playerId;
        HttpManager.Instance.Request("getPlayerByPlayerId", request, onSuccess, onFail);
    }

    /// <summary>
    /// Only the new nick name is sent. No player or user id appears in this body, so the request
    /// does not itself say which player is renamed.
    /// </summary>
    public static void updatePlayerInfoNickName(string nickName, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["nickName"] = nickName;

        HttpManager.Instance.Request("updatePlayerInfoNickName", request, onSuccess, onFail);
    }

    public static void CheckPlayerCoins(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        // A fresh JsonData has no type until a key, an element or a type is set.
        // SetJsonType(JsonType.Object) makes it an empty object, so the body is {} rather than an
        // untyped value.
        request.SetJsonType(JsonType.Object);


        HttpManager.Instance.Request("checkPlayerCoins", request, onSuccess, onFail);
    }

    /// <summary>
    /// Same empty-object pattern as CheckPlayerCoins: no arguments beyond the callbacks, and the
    /// action name alone says what is asked.
    /// </summary>
    public static void getFirstRechargePrize(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
        JsonData request = new JsonData();
        request.SetJsonType(JsonType.Object);
        HttpManager.Instance.Request("getFirstRechargePrize", request, onSuccess, onFail);
    }

    /// <summary>
    /// Names two fighters and a fuse mode. For example, ("7", "9", 1) sends updatedFighterId "7",
    /// destroyedFighterId "9" and fuseType 1. Passing the same id for both fighters is not checked
    /// here.
    /// </summary>
    public static void fuseFighter(
        string updatedFighterId, 
        string destroyedFighterId,
        int fuseType,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["updatedFighterId"] = updatedFighterId;
        request["destroyedFighterId"] = destroyedFighterId;
        // The int goes through LitJson's implicit int conversion, so it serializes as a JSON
        // number, not a quoted string.
        request["fuseType"] = fuseType;
        HttpManager.Instance.Request("fuseFighter", request, onSuccess, onFail);
    }

    /// <summary>
    /// Paired with RefitFighterConfirm below. refitType and refitCountType go out as numbers.
    /// Nothing from the preview reply is stored by this class, so a caller that needs it must keep
    /// it from onSuccess.
    /// </summary>
    public static void RefitFighterPreview(string refitFighterId,int refitType,int refitCountType,HttpManager.SuccessHandler onSuccess,HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["refitFighterId"] = refitFighterId;
        request["refitType"] = refitType;
        request["refitCountType"] = refitCountType;
        HttpManager.Instance.Request("refitFighterPreview", request, onSuccess, onFail);
    }

    /// <summary>
    /// Carries only refitFighterId. The preview it confirms is not part of the body, so the pairing
    /// rests on state held outside this class.
    /// </summary>
    public static void RefitFighterConfirm(string refitFighterId,HttpManager.SuccessHandler onSuccess,HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["refitFighterId"] = refitFighterId;
        HttpManager.Instance.Request("refitFighterConfirm", request, onSuccess, onFail);
    }

    /// <summary>
    /// Takes a fighter material id rather than a fighter id, sent as the only field of the body.
    /// </summary>
    public static void combineFighter(
        string combineFighterMaterialId,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["combineFighterMaterialId"] = combineFighterMaterialId;
        HttpManager.Instance.Request("combineFighter", request, onSuccess, onFail);
    }

    /// <summary>
    /// Same shape as combineFighter, with a different key and action. Swapping the two methods
    /// would send the id to the other action.
    /// </summary>
    public static void advanceFighter(
        string advanceFighterMaterialId,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["advanceFighterMaterialId"] = advanceFighterMaterialId;
        HttpManager.Instance.Request("advanceFighter", request, onSuccess, onFail);
    }

    /// <summary>
    /// destroyedMissileIdList is a JsonData built by the caller and set as the field's value
    /// without inspection. After calling Add("m1") and Add("m2") on it, it serializes as
    /// ["m1","m2"]. An untouched JsonData has no type, so an empty list needs
    /// SetJsonType(JsonType.Array) to serialize as [].
    /// </summary>
    public static void UpgradeMissile(
        string updatedMissileId,
        JsonData destroyedMissileIdList,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["updatedMissileId"] = updatedMissileId;
        request["destroyedMissileIdList"] = destroyedMissileIdList;
        HttpManager.Instance.Request("upgradeMissile", request, onSuccess, onFail);
    }

    /// <summary>
    /// enhanceType is a plain int chosen by the caller. Its allowed values are not checked here.
    /// </summary>
    public static void EnhanceEquipment(
        string updatedEquipmentId,
        int enhanceType,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["updatedEquipmentId"] = updatedEquipmentId;
        request["enhanceType"] = enhanceType;
        HttpManager.Instance.Request("enhanceEquipment", request, onSuccess, onFail);
    }

    /// <summary>
    /// The body holds only the caller-built id list. As with UpgradeMissile, an empty melt needs an
    /// array-typed JsonData to serialize as [].
    /// </summary>
    public static void MeltEquipment(
        JsonData destroyedEquipmentIdList,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["destroyedEquipmentIdList"] = destroyedEquipmentIdList;
        HttpManager.Instance.Request("meltEquipment", request, onSuccess, onFail);
    }

    /// <summary>
    /// Same two-field shape as EnhanceEquipment, with reforgeType in place of enhanceType and a
    /// different action, so the two calls are not interchangeable.
    /// </summary>
    public static void ReforgeEquipment(
        string updatedEquipmentId,
        int reforgeType,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["updatedEquipmentId"] = updatedEquipmentId;
        request["reforgeType"] = reforgeType;
        HttpManager.Instance.Request("reforgeEquipment", request, onSuccess, onFail);
    }

    /// <summary>
    /// This method and the five after it all call the one updateLineupSlot action. They differ only
    /// in which update field goes with updatedLineupSlotId. A single-field call such as this one
    /// leaves the missile, cannon, coat and armor keys out of the body entirely.
    /// </summary>
    public static void UpdateLineupSlotFighter(
        string updatedLineupSlotId,
        string updatedFighterId,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["updatedLineupSlotId"] = updatedLineupSlotId;
        request["updatedFighterId"] = updatedFighterId;
        HttpManager.Instance.Request("updateLineupSlot", request, onSuccess, onFail);
    }

    /// <summary>
    /// Sets only the second-missile key. The key name updatedMissile2Id is the sole difference from
    /// UpdateLineupSlotMissile3.
    /// </summary>
    public static void UpdateLineupSlotMissile2(
        string updatedLineupSlotId,
        string updatedMissile2Id,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["updatedLineupSlotId"] = updatedLineupSlotId;
        request["updatedMissile2Id"] = updatedMissile2Id;
        HttpManager.Instance.Request("updateLineupSlot", request, onSuccess, onFail);
    }

    /// <summary>
    /// Third-missile counterpart of the method above, with the same action and slot key.
    /// </summary>
    public static void UpdateLineupSlotMissile3(
        string updatedLineupSlotId,
        string updatedMissile3Id,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["updatedLineupSlotId"] = updatedLineupSlotId;
        request["updatedMissile3Id"] = updatedMissile3Id;
        HttpManager.Instance.Request("updateLineupSlot", request, onSuccess, onFail);
    }

    /// <summary>
    /// Cannon variant: slot id plus updatedCannonId, with every other update key absent.
    /// </summary>
    public static void UpdateLineupSlotCannon(
        string updatedLineupSlotId,
        string updatedCannonId,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["updatedLineupSlotId"] = updatedLineupSlotId;
        request["updatedCannonId"] = updatedCannonId;
        HttpManager.Instance.Request("updateLineupSlot", request, onSuccess, onFail);
    }

    /// <summary>
    /// Coat variant: slot id plus updatedCoatId only.
    /// </summary>
    public static void UpdateLineupSlotCoat(
        string updatedLineupSlotId,
        string updatedCoatId,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["updatedLineupSlotId"] = updatedLineupSlotId;
        request["updatedCoatId"] = updatedCoatId;
        HttpManager.Instance.Request("updateLineupSlot", request, onSuccess, onFail);
    }

    /// <summary>
    /// Armor variant, and the last of the single-field updateLineupSlot calls.
    /// </summary>
    public static void UpdateLineupSlotArmor(
        string updatedLineupSlotId,
        string updatedArmorId,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["updatedLineupSlotId"] = updatedLineupSlotId;
        request["updatedArmorId"] = updatedArmorId;
        HttpManager.Instance.Request("updateLineupSlot", request, onSuccess, onFail);
    }

    /// <summary>
    /// Sends all five equipment keys in one request, each always present. It never carries
    /// updatedFighterId, so changing the fighter in a slot goes through UpdateLineupSlotFighter.
    /// </summary>
    public static void UpdateLineupSlotAll(
        string updatedLineupSlotId,
        string updatedMissile2Id,
        string updatedMissile3Id,
        string updatedCannonId,
        string updatedCoatId,
        string updatedArmorId,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["updatedLineupSlotId"] = updatedLineupSlotId;
        request["updatedMissile2Id"] = updatedMissile2Id;
        request["updatedMissile3Id"] = updatedMissile3Id;
        request["updatedCannonId"] = updatedCannonId;
        request["updatedCoatId"] = updatedCoatId;
        request["updatedArmorId"] = updatedArmorId;
        HttpManager.Instance.Request("updateLineupSlot", request, onSuccess, onFail);
    }

    /// <summary>
    /// Both slot ids are sent in the order given. Nothing here stops the two ids from being equal.
    /// </summary>
    public static void SwapLineupSlot(
        string swapLineupSlotId1,
        string swapLineupSlotId2,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["swapLineupSlotId1"] = swapLineupSlotId1;
        request["swapLineupSlotId2"] = swapLineupSlotId2;
        HttpManager.Instance.Request("swapLineupSlot", request, onSuccess, onFail);
    }

    /// <summary>
    /// This is the only method without arguments that passes null as the request, not an empty
    /// JsonData object. What a null body becomes is decided inside HttpManager.Request.
    /// </summary>
    public static void ActiveNextWingPosition(
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        HttpManager.Instance.Request("activeNextWingPosition", null, onSuccess, onFail);
    }

    /// <summary>
    /// updatedWingPositionIndex is sent as a number, and no range check is made here. The fighter
    /// id and the index travel together in one object.
    /// </summary>
    public static void UpdateWingPosition(
        string updatedFighterId,
        int updatedWingPositionIndex,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["updatedFighterId"] = updatedFighterId;
        request["updatedWingPositionIndex"] = updatedWingPositionIndex;
        HttpManager.Instance.Request("updateWingPosition", request, onSuccess, onFail);
    }

    /// <summary>
    /// Takes two caller-built lists, fighter ids and fighter material ids, each placed under its
    /// own key. Both keys are always present, even when the caller fills only one list.
    /// </summary>
    public static void UpgradeResearch(
        string updatedResearchId,
        JsonData destroyedFighterIdList,
        JsonData destroyedFighterMaterialIdList,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["updatedResearchId"] = updatedResearchId;
        request["destroyedFighterIdList"] = destroyedFighterIdList;
        request["destroyedFighterMaterialIdList"] = destroyedFighterMaterialIdList;
        HttpManager.Instance.Request("upgradeResearch", request, onSuccess, onFail);
    }

    /// <summary>
    /// Both values are ints. For example, (1, 10) sends draftType 1 and draftTimes 10, with no
    /// limit applied to draftTimes here.
    /// </summary>
    public static void DraftFighter(
        int draftType,
        int draftTimes,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["draftType"] = draftType;
        request["draftTimes"] = draftTimes;
        HttpManager.Instance.Request("draftFighter", request, onSuccess, onFail);
    }

    /// <summary>
    /// count is sent as given. Zero or negative counts are not rejected before the request goes
    /// out.
    /// </summary>
    public static void BuyStoreItem(
        string itemKey,
        int count,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["itemKey"] = itemKey;
        request["count"] = count;
        HttpManager.Instance.Request("buyStoreItem", request, onSuccess, onFail);
    }

    /// <summary>
    /// Only the gift package id is sent. Any follow-up, such as refreshing inventory, is left to
    /// onSuccess.
    /// </summary>
    public static void useGiftPackage(
        string giftPackageId,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["giftPackageId"] = giftPackageId;
        HttpManager.Instance.Request("useGiftPackage", request, onSuccess, onFail);
    }

    /// <summary>
    /// Same body as UsePvpEnergyItem below, a single itemTypeId. Only the action name separates the
    /// PvE and PvP energy items.
    /// </summary>
    public static void UsePveEnergyItem(
        string itemTypeId,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["itemTypeId"] = itemTypeId;
        HttpManager.Instance.Request("usePveEnergyItem", request, onSuccess, onFail);
    }

    /// <summary>
    /// PvP counterpart of UsePveEnergyItem, with the same key and a different action.
    /// </summary>
    public static void UsePvpEnergyItem(
        string itemTypeId,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["itemTypeId"] = itemTypeId;
        HttpManager.Instance.Request("usePvpEnergyItem", request, onSuccess, onFail);
    }

    /// <summary>
    /// Sends an empty object; no badge id or count is part of the request.
    /// </summary>
    public static void UsePvpBadge(
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request.SetJsonType(JsonType.Object);
        HttpManager.Instance.Request("usePvpBadge", request, onSuccess, onFail);
    }

    /// <summary>
    /// Sends chestId with an int under the plain key type. The same key also appears in
    /// LootFragmentNpc, CombineFragment and GetTaskScore, each sent to its own action.
    /// </summary>
    public static void UseChest(
        string chestId,
        int type,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["chestId"] = chestId;
        request["type"] = type;
        HttpManager.Instance.Request("useChest", request, onSuccess, onFail);
    }

    /// <summary>
    /// multi is an int sent next to levelKey. No bounds are applied to it here.
    /// </summary>
    public static void GetPveBattleResult(
        string levelKey,
        int multi,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["levelKey"] = levelKey;
        request["multi"] = multi;
        HttpManager.Instance.Request("getPveBattleResult", request, onSuccess, onFail);
    }

    /// <summary>
    /// Keyed by levelKey, whereas ResetMultiAttackColdDown below sends an empty object and names no
    /// level.
    /// </summary>
    public static void ResetDailyAttackCount(
        string levelKey,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["levelKey"] = levelKey;
        HttpManager.Instance.Request("resetDailyAttackCount", request, onSuccess, onFail);
    }

    public static void ResetMultiAttackColdDown(
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        // Empty-object body, set up the same way as the other calls without arguments.
        JsonData request = new JsonData();
        request.SetJsonType(JsonType.Object);
        HttpManager.Instance.Request("resetMultiAttackColdDown", request, onSuccess, onFail);
    }

    /// <summary>
    /// The reward request is scoped by chapterKey alone.
    /// </summary>
    public static void GetPveEnergyReward(
        string chapterKey, 
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["chapterKey"] = chapterKey;
        HttpManager.Instance.Request("getPveEnergyReward", request, onSuccess, onFail);
    }

    public static void GetPvpInfo(
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        // Empty-object body; the whole PvP state comes back through onSuccess.
        JsonData request = new JsonData();
        request.SetJsonType(JsonType.Object);
        HttpManager.Instance.Request("getPvpInfo", request, onSuccess, onFail);
    }

    /// <summary>
    /// Selects the opponent by defenderRank, an int rank rather than a player id.
    /// </summary>
    public static void GetPvpPlayerDataAndResult(
        int defenderRank,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["defenderRank"] = defenderRank;
        HttpManager.Instance.Request("getPvpPlayerDataAndResult", request, onSuccess, onFail);
    }

    /// <summary>
    /// Uses the key itemId and no count, while BuyStoreItem sends itemKey and count. The two shops
    /// take differently shaped bodies.
    /// </summary>
    public static void BuyPvpItem(
        string itemId,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["itemId"] = itemId;
        HttpManager.Instance.Request("buyPvpItem", request, onSuccess, onFail);
    }

    /// <summary>
    /// First of the blood war calls, which cover state, start, battle result, attribute upgrades,
    /// reward and ranking. This class keeps no stage, so the caller decides when each one is sent.
    /// </summary>
    public static void GetPlayerBloodWarState(
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request.SetJsonType(JsonType.Object);
        HttpManager.Instance.Request("getPlayerBloodWarState", request, onSuccess, onFail);
    }

    public static void StartBloodWar(
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        // Starting a blood war sends no options; the body is an empty object.
        JsonData request = new JsonData();
        request.SetJsonType(JsonType.Object);
        HttpManager.Instance.Request("startBloodWar", request, onSuccess, onFail);
    }

    /// <summary>
    /// enemyIndex is an int position chosen by the caller. It is not checked against anything here.
    /// </summary>
    public static void GetBloodWarBattleResult(
        int enemyIndex,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["enemyIndex"] = enemyIndex;
        HttpManager.Instance.Request("getBloodWarBattleResult", request, onSuccess, onFail);
    }

    /// <summary>
    /// Sends a single index field. GetBloodWarFirstAttributeUpgrade sends the same key, so only the
    /// action string tells the two apart.
    /// </summary>
    public static void GetBloodWarAttributeUpgrade(
        int index,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["index"] = index;
        HttpManager.Instance.Request("getBloodWarAttributeUpgrade", request, onSuccess, onFail);
    }

    public static void GetBloodWarReward(
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        // Empty-object body, like the other blood war calls without arguments.
        JsonData request = new JsonData();
        request.SetJsonType(JsonType.Object);
        HttpManager.Instance.Request("getBloodWarReward", request, onSuccess, onFail);
    }

    /// <summary>
    /// Same body as GetBloodWarAttributeUpgrade, with its own action name.
    /// </summary>
    public static void GetBloodWarFirstAttributeUpgrade(
        int index,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["index"] = index;
        HttpManager.Instance.Request("getBloodWarFirstAttributeUpgrade", request, onSuccess, onFail);
    }

    public static void GetBloodWarRanking(
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        // Empty-object body; the ranking data arrives only through onSuccess.
        JsonData request = new JsonData();
        request.SetJsonType(JsonType.Object);
        HttpManager.Instance.Request("getBloodWarRanking", request, onSuccess, onFail);
    }

    public static void GetFragmentSelf(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        // Asks about the player's own fragments, so no ids are needed and the body is {}.
        request.SetJsonType(JsonType.Object);

        HttpManager.Instance.Request("getFragmentSelf", request, onSuccess, onFail);
    }

    /// <summary>
    /// The sourceId and typeId pair is sent under the same keys by LootFragment and
    /// LootFragmentNpc. Keeping these key names in line across the three methods keeps their bodies
    /// consistent.
    /// </summary>
    public static void GetFragmentOwner(string sourceId, string typeId, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["sourceId"] = sourceId;
        request["typeId"] = typeId;

        HttpManager.Instance.Request("getFragmentOwner", request, onSuccess, onFail);
    }

    /// <summary>
    /// Adds lootPlayerId to the sourceId and typeId pair, naming the other player in the request.
    /// </summary>
    public static void LootFragment(
        string sourceId,
        string typeId,
        string lootPlayerId,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["sourceId"] = sourceId;
        request["typeId"] = typeId;
        request["lootPlayerId"] = lootPlayerId;

        HttpManager.Instance.Request("lootFragment", request, onSuccess, onFail);
    }

    /// <summary>
    /// NPC variant with five fields. For example, ("s", "t", "n1", 5, 0) sends sourceId "s", typeId
    /// "t", npcId "n1", npcLevel 5 and type 0, with both ints as JSON numbers.
    /// </summary>
    public static void LootFragmentNpc(
        string sourceId,
        string typeId,
        string npcId,
        int npcLevel,
        int type,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["sourceId"] = sourceId;
        request["typeId"] = typeId;
        request["npcId"] = npcId;
        request["npcLevel"] = npcLevel;
        request["type"] = type;

        HttpManager.Instance.Request("lootFragmentNpc", request, onSuccess, onFail);
    }

    /// <summary>
    /// combineTarType is a string while type is an int, so the two are serialized differently: one
    /// as a quoted value, one as a number.
    /// </summary>
    public static void CombineFragment(
        string combineTarType,
        int type,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["combineTarType"] = combineTarType;
        request["type"] = type;

        HttpManager.Instance.Request("combineFragment", request, onSuccess, onFail);
    }

    public static void GetAllOilField(
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        // Empty-object body; the list of all oil fields comes back in the reply.
        JsonData request = new JsonData();
        request.SetJsonType(JsonType.Object);
        HttpManager.Instance.Request("getAllOilField", request, onSuccess, onFail);
    }

    /// <summary>
    /// costCoin comes from the caller and is sent as an int. It is not computed or checked here,
    /// and ownerId is passed through unchanged.
    /// </summary>
    public static void OccupyOilField(
        string oilFieldId,
        string ownerId,
        int costCoin,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["oilFieldId"] = oilFieldId;
        request["ownerId"] = ownerId;
        request["costCoin"] = costCoin;
        HttpManager.Instance.Request("occupyOilField", request, onSuccess, onFail);
    }

    /// <summary>
    /// Same oilFieldId and costCoin pair as OccupyOilField, without an owner id.
    /// </summary>
    public static void ExtendOilField(
        string oilFieldId,
        int costCoin,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["oilFieldId"] = oilFieldId;
        request["costCoin"] = costCoin;
        HttpManager.Instance.Request("extendOilField", request, onSuccess, onFail);
    }

    /// <summary>
    /// Only the oil field id is sent to cancel it.
    /// </summary>
    public static void CancelOilField(
        string oilFieldId,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["oilFieldId"] = oilFieldId;
        HttpManager.Instance.Request("cancelOilField", request, onSuccess, onFail);
    }

    public static void GetOilFieldReport(
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        // Empty-object body; the report is read from the reply.
        JsonData request = new JsonData();
        request.SetJsonType(JsonType.Object);
        HttpManager.Instance.Request("getOilFieldReport", request, onSuccess, onFail);
    }

    public static void OilPriceHistory(
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        // Empty-object body; the price history arrives through onSuccess.
        JsonData request = new JsonData();
        request.SetJsonType(JsonType.Object);
        HttpManager.Instance.Request("oilPriceHistory", request, onSuccess, onFail);
    }

    /// <summary>
    /// cliPrice is an int supplied by the caller and sent as is. This method does no rounding or
    /// conversion.
    /// </summary>
    public static void SellOil(
        int cliPrice,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["cliPrice"] = cliPrice;
        HttpManager.Instance.Request("sellOil", request, onSuccess, onFail);
    }

    public static void PreWorldBossInfo(
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        // Empty-object body, like RefreshWorldBossInfo below.
        JsonData request = new JsonData();
        request.SetJsonType(JsonType.Object);
        HttpManager.Instance.Request("preWorldBossInfo", request, onSuccess, onFail);
    }

    public static void RefreshWorldBossInfo(
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        // Same empty body as PreWorldBossInfo, sent to a different action.
        JsonData request = new JsonData();
        request.SetJsonType(JsonType.Object);
        HttpManager.Instance.Request("refreshWorldBossInfo", request, onSuccess, onFail);
    }

    /// <summary>
    /// atkType is the only field, an int chosen by the caller.
    /// </summary>
    public static void AtkWorldBoss(
        int atkType,
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["atkType"] = atkType;
        HttpManager.Instance.Request("atkWorldBoss", request, onSuccess, onFail);
    }

    public static void GetLastBattleInfo(
        HttpManager.SuccessHandler onSuccess,
        HttpManager.FailHandler onFail = null)
    {
        // Empty-object body, set up like the other calls without arguments.
        JsonData request = new JsonData();
        request.SetJsonType(JsonType.Object);
        HttpManager.Instance.Request("getLastBattleInfo", request, onSuccess, onFail);
    }

    public static void UpdateClientFlag(int flag, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["flag"] = flag;

        // One of three calls that pass false as a fifth argument to Request. The others use the
        // four-argument form and get whatever HttpManager uses when that argument is left out.
        HttpManager.Instance.Request("updateClientFlag", request, onSuccess, onFail, false);
    }


    public static void GetPveRanking(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        // Empty-object body; the ranking arrives through onSuccess.
        request.SetJsonType(JsonType.Object);

        HttpManager.Instance.Request("getPveRanking", request, onSuccess, onFail);
    }

    /// <summary>
    /// type is an int sent under the generic key type, with no check on its value.
    /// </summary>
    public static void GetTaskScore(int type, HttpManager.SuccessHandler onSuccess,HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["type"] = type;

        HttpManager.Instance.Request("getTaskScore", request, onSuccess, onFail);
    }

    /// <summary>
    /// awardIndex is sent as a number; the index is not checked here.
    /// </summary>
    public static void GetTaskAward(int awardIndex,HttpManager.SuccessHandler onSuccess,HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["awardIndex"] = awardIndex;

        HttpManager.Instance.Request("getTaskAward", request, onSuccess, onFail);
    }

    /// <summary>
    /// The code string is sent exactly as given, with no trimming or case change.
    /// </summary>
    public static void GetAwardWithCode(string code, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["code"] = code;

        HttpManager.Instance.Request("getAwardWithCode", request, onSuccess, onFail);
    }

    /// <summary>
    /// Empty-object body, like GetPvpInfo.
    /// </summary>
    public static void GetPveEnergy(HttpManager.SuccessHandler onSuccess,HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request.SetJsonType(JsonType.Object);

        HttpManager.Instance.Request("getPveEnergy", request, onSuccess, onFail);
    }

    /// <summary>
    /// Empty-object body. Calling it again sends an identical request, and this class does not
    /// block repeats.
    /// </summary>
    public static void SignIn(HttpManager.SuccessHandler onSuccess,HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request.SetJsonType(JsonType.Object);

        HttpManager.Instance.Request("signIn", request, onSuccess, onFail);
    }

    /// <summary>
    /// Empty-object body, set up like SignIn above.
    /// </summary>
    public static void GetLevelUpBonus(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request.SetJsonType(JsonType.Object);

        HttpManager.Instance.Request("getLevelUpBonus", request, onSuccess, onFail);
    }

    /// <summary>
    /// Empty-object body, set up like GetLevelUpBonus above.
    /// </summary>
    public static void GetUserRegisterBonus(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request.SetJsonType(JsonType.Object);

        HttpManager.Instance.Request("getUserRegisterBonus", request, onSuccess, onFail);
    }

    /// <summary>
    /// Claims the award of one mail, named by mailId.
    /// </summary>
    public static void GetMailAward(string mailId, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["mailId"] = mailId;

        HttpManager.Instance.Request("getMailAward", request, onSuccess, onFail);
    }

    /// <summary>
    /// mailIdList is a string, not a JsonData list, so it goes out as one JSON string value, and
    /// any joining of several ids is done by the caller. Like UpdateClientFlag, it passes false to
    /// Request.
    /// </summary>
    public static void SetMailReadStatus(string mailIdList, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["mailIdList"] = mailIdList;

        HttpManager.Instance.Request("setMailReadStatus", request, onSuccess, onFail, false);
    }
    

    /// <summary>
    /// This is the only method where onSuccess also defaults to null, so it can be called with just
    /// the log text. It also passes false as the fifth argument to Request.
    /// </summary>
    public static void BattleDebug(string debugLog,HttpManager.SuccessHandler onSuccess = null,HttpManager.FailHandler onFail = null)
    {
        JsonData request = new JsonData();
        request["debugLog"] = debugLog;

        HttpManager.Instance.Request("battleDebug", request, onSuccess, onFail, false);
    }
}
