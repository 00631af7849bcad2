/*
 * Static helpers shared across the game. They cover switchable logging, a seeded random generator
 * whose draws are counted and logged, and parsers that turn comma-separated strings into LitJson
 * arrays or dictionaries. They also provide a coroutine-based delayed call and lookups that build
 * localised names and descriptions from type ids. The random generator keeps one global seed, so
 * every caller draws from the same sequence, and reseeding restarts it reproducibly.
 */
using System.Collections;
using LitJson;
using UnityEngine;

public class GameUtils
{
    /// <summary>
    /// Set from Config in Game.Start. Log and LogError print nothing while these flags are false.
    /// </summary>
    public static bool EnableLog { get; set; }

    public static bool EnableLogError { get; set; }

    public static void Log (string str)
    {
        if (EnableLog)
            UnityEngine.Debug.Log (str);
    }

    public static void LogError (string str)
    {
        if (EnableLogError)
            UnityEngine.Debug.LogError (str);
    }

    #region Random
    const long k_random_IA = 16087;
    const long k_random_M = 2147483647;
    /// <summary>
    /// Global state shared by every RandomRange caller. The same starting seed and the same order
    /// of calls reproduce the same results.
    /// </summary>
    static long s_random_seed = 7788;
    /// <summary>
    /// Counts draws since the last RandomSeed call and appears only in the log message.
    /// </summary>
    static int s_randomIndex;

    /// <summary>
    /// Seeds of zero or below keep the current seed, but the draw counter is still reset.
    /// </summary>
    public static void RandomSeed (long seed)
    {
        if (seed > 0)
            s_random_seed = seed;
        s_randomIndex = 0;
    }

    public static int RandomRange (string reason, int min = 0, int max = 100)
    {
        // Multiplicative congruential step. The seed stays below 2147483647, so multiplying by
        // 16087 fits in a long. For example, seed 7788 becomes 125285556.
        s_random_seed = s_random_seed * k_random_IA % k_random_M;
        // Result lies in [min, max). With seed 125285556 and the default range 0 to 100, the
        // result is 56. If max equals min, the modulo divides by zero and throws.
        int result = min + (int)(s_random_seed % (max - min));
        GameUtils.Log (string.Format ("random {0}, reason={1}, value={2}", s_randomIndex, reason, result));
        s_randomIndex++;
        return result;
    }
    #endregion

    public delegate void CommonFunction (LitJson.JsonData data);

    public static LitJson.JsonData GetArrayJsonData<T> (LitJson.JsonData data)
    {
        // The node must hold a string, because the cast to string requires it.
        return GetArrayJsonData<T> ((string)data);
    }

    public static LitJson.JsonData GetArrayJsonData<T> (string str)
    {
        LitJson.JsonData dataArray = new JsonData ();
        // "-1" is the sentinel for no value and comes back as a string node, not an array.
        if (str == "-1") {
            dataArray = str;
            return dataArray;
        }

        // For example, "1,2,3" with T = int gives [1,2,3]. For int and double, an empty or
        // non-numeric part makes Parse throw. For any T other than int, double or string, nothing
        // is added.
        string[] strArray = str.Split (',');
        for (int i = 0, cnt = strArray.Length; i < cnt; i++) {
            System.Type type = typeof(T);
            if (type == typeof(int)) {
                dataArray.Add (int.Parse (strArray [i]));
            } else if (type == typeof(double)) {
                dataArray.Add (double.Parse (strArray [i]));
            } else if (type == typeof(string)) {
                dataArray.Add (strArray [i]);
            }
        }
        return dataArray;
    }

    public static LitJson.JsonData GetDictJsonData<T> (LitJson.JsonData data)
    {
        return GetDictJsonData<T> ((string)data);
    }

    public static LitJson.JsonData GetDictJsonData<T> (string str)
    {
        LitJson.JsonData dataDict = new JsonData ();
        // The same "-1" sentinel as the array parser, returned as a string node.
        if (str == "-1") {
            dataDict = str;
            return dataDict;
        }

        string[] strArray = str.Split (',');
        for (int i = 0, cnt = strArray.Length; i < cnt; i++) {
            // Each part must be key:value. For example, "a:1,b:2" with T = int gives
            // {"a":1,"b":2}. A part with no colon throws on index 1, and a repeated key keeps the
            // last value.
            string[] subStrArray = strArray [i].Split (':');
            System.Type type = typeof(T);
            if (type == typeof(int)) {
                dataDict [subStrArray [0]] = int.Parse (subStrArray [1]);
            } else if (type == typeof(double)) {
                dataDict [subStrArray [0]] = double.Parse (subStrArray [1]);
            } else if (type == typeof(string)) {
                dataDict [subStrArray [0]] = subStrArray [1];
            }
        }
        return dataDict;
    }

    //-1 will be used in json data which suggests nothing.
    public static bool IsValidJsonString (LitJson.JsonData data)
    {
        // Non-string nodes count as invalid as well as the "-1" sentinel.
        return data.IsString && (string)data != "-1";
    }

    static IEnumerator DelayedFunc (float delaySeconds, CommonFunction func, LitJson.JsonData parameters)
    {
        yield return new WaitForSeconds (delaySeconds);
        func.Invoke (parameters);
    }

    public static void DelayCall (float delaySeconds, CommonFunction func, LitJson.JsonData parameters = null)
    {
        // The coroutine runs on Britero.Engine.Instance, so the delayed call depends on that
        // engine object staying active until the delay ends.
        Britero.Engine.Instance.StartCoroutine (DelayedFunc (delaySeconds, func, parameters));
    }

    #region Get Name\Description By TypeId
    public static string GetNameByTypeId (string typeId)
    {
        // The type is the id without its last four characters. For example, "1020003" gives 102.
        // Ids of four characters or fewer make the parse fail.
        int type = int.Parse (typeId.Substring (0, typeId.Length - 4));

        if (type == (int)DataMgr.Instance.TypeData ["fighter_material"]) {
            // Drops only the first character. For example, "1020003" becomes "020003", and the
            // name becomes that fighter's name followed by the material text.
            string fighterKey = typeId.Substring (1, typeId.Length - 1);
            string fighterNameKey = "name_" + fighterKey;
            return TextData.Instance [fighterNameKey] + TextData.Instance ["material"];
        } else if (type == (int)DataMgr.Instance.TypeData ["missile_fragment"] || 
                   type == (int)DataMgr.Instance.TypeData ["equipment_armor_fragment"]) {
            LitJson.JsonData fragmentData = DataMgr.Instance.FragmentType;
            // Fragments are looked up by their full id, and the name comes from the missile the
            // fragment refers to.
            LitJson.JsonData fragmentTypeData = fragmentData [typeId];
            string missileKey = (string)fragmentTypeData ["id_missile"];
            string fragmentNameKey = "name_" + missileKey;
            return TextData.Instance [fragmentNameKey];
        } else {
            string nameKey = "name_" + typeId;
            return TextData.Instance [nameKey];
        }
    }

    public static string GetDescriptionByTypeId (string typeId)
    {
        string descKey = "desc_" + typeId;
        return TextData.Instance [descKey];
    }
    #endregion

    #region Get Partnership CooperName
    public static string GetPartnershipCooperName (LitJson.JsonData partnership)
    {
        string cooperId = (string)partnership ["id"];
        // The partnership node must carry a string id, which is then named the same way as any
        // other type id.
        return GetNameByTypeId (cooperId);
    }
    #endregion
}
