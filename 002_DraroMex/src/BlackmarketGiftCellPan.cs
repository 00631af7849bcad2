/*
 * Builds one row of the gift contents list: a type label, a count and an item cell. Create
 * instantiates the row prefab. RefreshData fills the row for one type key and count, taking the
 * type number from the key to pick the label and the holder the cell sits on.
 */
using Britero;
using UnityEngine;
using UnityEngine.UI;

public class BlackmarketGiftCellPan
{
    public GameObject ObjectInstance { get; private set; }
    private Text m_txtType;
    private Text m_txtCount;
    private GameObject m_holderItem;
    private GameObject m_holderGift;

    public Scene m_scene;

    public GameObject Create(Scene scene, GameObject parent)
    {
        m_scene = scene;

        ObjectInstance = scene.InstantiatePrefab(parent, "UI/Blackmarket/blackmarket_gift_info_cell", true);

        m_txtType = Scene.FindChildObject(ObjectInstance, "txt_type").GetComponent<Text>();
        m_txtCount = Scene.FindChildObject(ObjectInstance, "txt_count").GetComponent<Text>();
        m_holderItem = Scene.FindChildObject(ObjectInstance, "holder_item");
        m_holderGift = Scene.FindChildObject(ObjectInstance, "holder_gift");

        return ObjectInstance;
    }

    public void RefreshData(string typeKey, int count)
    {
        // The last four characters of the key are dropped and the rest is parsed as the type
        // number, which is then compared with the values in TypeData; a key whose prefix is not an
        // integer makes Parse throw.
        int type = int.Parse(typeKey.Substring(0, typeKey.Length - 4));

        m_txtType.text = TextData.Instance["type_desc_" + type];
        m_txtCount.text = "x" + count;

        GameObject typeObj = UIUtils.CreateCellByType(m_scene, ObjectInstance, typeKey, count, true);

        // Missiles, equipment and fighter materials keep the default label and use the item
        // holder.
        if (type == (int)DataMgr.Instance.TypeData["missile"]
            || type == (int)DataMgr.Instance.TypeData["equipment_cannon"]
            || type == (int)DataMgr.Instance.TypeData["equipment_coat"]
            || type == (int)DataMgr.Instance.TypeData["equipment_armor"]
            || type == (int)DataMgr.Instance.TypeData["fighter_material"])
        {
            typeObj.transform.localPosition = m_holderItem.transform.localPosition;
        }
        else if (type == (int)DataMgr.Instance.TypeData["item"])
        {
            // Items and gift packages replace the general type label with a suffixed variant key.
            m_txtType.text = TextData.Instance["type_desc_" + type + "_0"];
            typeObj.transform.localPosition = m_holderItem.transform.localPosition;
        }
        else if (type == (int)DataMgr.Instance.TypeData["gift_package"])
        {
            m_txtType.text = TextData.Instance["type_desc_" + type + "_1"];
            // Gift packages, gold and money copy the gift holder's position, scale and rotation,
            // not just its position.
            typeObj.transform.localPosition = m_holderGift.transform.localPosition;
            typeObj.transform.localScale = m_holderGift.transform.localScale;
            typeObj.transform.localRotation = m_holderGift.transform.localRotation;
        }
        else if (type == (int)DataMgr.Instance.TypeData["gold"]
            || type == (int)DataMgr.Instance.TypeData["money"])
        {
            typeObj.transform.localPosition = m_holderGift.transform.localPosition;
            typeObj.transform.localScale = m_holderGift.transform.localScale;
            typeObj.transform.localRotation = m_holderGift.transform.localRotation;
        }
        else
        {
            // Any other type uses the item holder with the default label.
            typeObj.transform.localPosition = m_holderItem.transform.localPosition;
        }
    }
}
