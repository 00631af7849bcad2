/*
 * Shows one enemy fighter in the campaign lineup: its name coloured by rating, a normal or
 * flashing animation, up to two skill icons and a boss marker. Create instantiates the prefab and
 * caches the child components. RefreshData, called after it, fills them from a comma-separated
 * enemy string and three flags.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System;

public class CampaignLineupEnemyCellPan{
    public GameObject ObjectInstance { get; private set; }
    Animator m_animator;
    Text m_fighterName;
    Image m_imgIcon1;
    Image m_imgIcon2;
    Image m_imgFightBoss;

    public GameObject Create(Britero.Scene scene, GameObject parent){
        ObjectInstance = scene.InstantiatePrefab(
            parent,
            "UI/Campaign/campaign_fighter_enemy_cell",
            true);

        m_animator = ObjectInstance.GetComponent<Animator> ();
        m_fighterName = Britero.Scene.FindChildObject (ObjectInstance, "txt_fight_name").GetComponent<Text> ();
        m_imgIcon1 = Britero.Scene.FindChildObject (ObjectInstance, "img_icon1").GetComponent<Image> ();
        m_imgIcon2 = Britero.Scene.FindChildObject (ObjectInstance, "img_icon2").GetComponent<Image> ();
        m_imgFightBoss = Britero.Scene.FindChildObject (ObjectInstance, "img_fight_boss").GetComponent<Image> ();

        return ObjectInstance;
    }

    public void RefreshData (
        string enemyData,
        bool isBoss,
        bool isSpec,
        int enemyCharacteristic)
    {
        // Only the first comma-separated field is read; it identifies the fighter that
        // MakeDummyFighter builds for display.
        string[] enemyDataArr = enemyData.Split (',');
        Fighter fighter = Fighter.MakeDummyFighter (enemyDataArr [0]);

        m_fighterName.text = fighter.GetName ();
        m_fighterName.color = UIUtils.GetRatingColor ((int)fighter.StaticData ["rating"]);

        // The opposite trigger is reset first, so a trigger still pending from an earlier refresh
        // cannot fire after the new one.
        m_animator.ResetTrigger (isSpec ? "Normal" : "Flash");
        m_animator.SetTrigger (isSpec ? "Flash" : "Normal");

        // -1 hides both icons, 0 to 3 show a single icon_skill_N, and 4 to 9 show a fixed pair: 4
        // is 0+1, 5 is 0+2, 6 is 0+3, 7 is 1+2, 8 is 1+3, 9 is 2+3.
        if (enemyCharacteristic == -1) {
            m_imgIcon1.gameObject.SetActive (false);
            m_imgIcon2.gameObject.SetActive (false);
        } else if (enemyCharacteristic < 4) {
            m_imgIcon1.gameObject.SetActive (true);
            m_imgIcon1.sprite = UIUtils.GetUISprite ("icon_skill_" + enemyCharacteristic);
            m_imgIcon2.gameObject.SetActive (false);
        } else {
            m_imgIcon1.gameObject.SetActive (true);
            m_imgIcon2.gameObject.SetActive (true);
            if (enemyCharacteristic == 4) {
                m_imgIcon1.sprite = UIUtils.GetUISprite ("icon_skill_" + 0);
                m_imgIcon2.sprite = UIUtils.GetUISprite ("icon_skill_" + 1);
            } else if (enemyCharacteristic == 5) {
                m_imgIcon1.sprite = UIUtils.GetUISprite ("icon_skill_" + 0);
                m_imgIcon2.sprite = UIUtils.GetUISprite ("icon_skill_" + 2);
            } else if (enemyCharacteristic == 6) {
                m_imgIcon1.sprite = UIUtils.GetUISprite ("icon_skill_" + 0);
                m_imgIcon2.sprite = UIUtils.GetUISprite ("icon_skill_" + 3);
            } else if (enemyCharacteristic == 7) {
                m_imgIcon1.sprite = UIUtils.GetUISprite ("icon_skill_" + 1);
                m_imgIcon2.sprite = UIUtils.GetUISprite ("icon_skill_" + 2);
            } else if (enemyCharacteristic == 8) {
                m_imgIcon1.sprite = UIUtils.GetUISprite ("icon_skill_" + 1);
                m_imgIcon2.sprite = UIUtils.GetUISprite ("icon_skill_" + 3);
            } else if (enemyCharacteristic == 9) {
                m_imgIcon1.sprite = UIUtils.GetUISprite ("icon_skill_" + 2);
                m_imgIcon2.sprite = UIUtils.GetUISprite ("icon_skill_" + 3);
            }
        }

        // The boss marker depends only on isBoss and is independent of the icon choice above.
        m_imgFightBoss.gameObject.SetActive (isBoss);
    }

    public void SetActive(bool isActive){
        ObjectInstance.gameObject.SetActive (isActive);
    }
}
