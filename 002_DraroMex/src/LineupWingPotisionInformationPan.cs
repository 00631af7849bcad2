/*
 * Shows the total stat bonus the wing positions give. Create instantiates the panel and places it
 * at the given index, using the same two-column grid formula as the wing position cells.
 * RefreshData adds a percentage of each placed fighter's stat, chosen by each position's buff
 * type, and writes the totals with a plus sign.
 */
using System.Collections.Generic;

using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LineupWingPotisionInformationPan
{
    public GameObject ObjectInstance { get; private set; }

    private Text m_txtHp;
    private Text m_txtEnergy;
    private Text m_txtAttack;
    private Text m_txtDefence;

    /// <summary>
    /// Index 7 yields i = 3, j = 0, placing the panel at (w, -3h), where w and h are a quarter of
    /// the content width and a ninth of its height. Unlike the cells, it has no -50 shift.
    /// </summary>
    public void Create(Britero.Scene scene, GameObject parent, GameObject content, int index)
    {
        GameObject lineupWingPotisonInformationPanObj = scene.InstantiatePrefab(parent, "UI/Lineup/lineup_wing_position_information", true);

        RectTransform rt = content.transform as RectTransform;
        int i = index % 4;
        int j = 1 - index / 4;
        float w = rt.rect.width / 4;
        float h = rt.rect.height / 9;

        lineupWingPotisonInformationPanObj.transform.localPosition = new Vector3(-(j * 2 - 1) * w, -(i * 2 - 3) * h, 0);

        ObjectInstance = lineupWingPotisonInformationPanObj;
        m_txtHp = Britero.Scene.FindChildObject(lineupWingPotisonInformationPanObj, "txt_hp").GetComponent<Text>();
        m_txtEnergy = Britero.Scene.FindChildObject(lineupWingPotisonInformationPanObj, "txt_energy").GetComponent<Text>();
        m_txtAttack = Britero.Scene.FindChildObject(lineupWingPotisonInformationPanObj, "txt_attack").GetComponent<Text>();
        m_txtDefence = Britero.Scene.FindChildObject(lineupWingPotisonInformationPanObj, "txt_defence").GetComponent<Text>();
    }

    public void RefreshData()
    {
        int hp = 0;
        int energy = 0;
        int attack = 0;
        int defence = 0;

        JsonData wingPositionStaticDataArray = DataMgr.Instance.WingPositionData;
        PlayerFighters playerFighters = GameData.Instance.CurrentPlayerData.mPlayerFighters;
        PlayerWingPosition playerWingPosition = GameData.Instance.CurrentPlayerData.mPlayerWingPositions;
        List<string> fighterIdList = playerWingPosition.FighterIdList;
        int buffPercent = (int)DataMgr.Instance.GameServerConfig["wing_position_buff_effect"];
        // Walks every entry of FighterIdList and skips null or empty ids; position i reads its
        // buff type from WingPositionData[i].
        for (int i = 0; i < fighterIdList.Count; i++)
        {
            string fighterId = fighterIdList[i];
            if (fighterId == null || fighterId == string.Empty)
            {
                continue;
            }
            Fighter fighter = playerFighters.GetFighterByObjId(fighterId);

            JsonData wingPositionStaticData = wingPositionStaticDataArray[i];

            // Buff type numbers outside the four enum values match no case and add nothing.
            BuffType type = (BuffType)(int)wingPositionStaticData["buff_type"];
            switch (type)
            {
                case BuffType.ATTACK:
                    // Integer math truncates for each fighter: attack 155 with a 10 percent effect
                    // adds 1550/100 = 15.
                    attack += fighter.Attack * buffPercent / 100;
                    break;
                case BuffType.DEFANCE:
                    defence += fighter.Defence * buffPercent / 100;
                    break;
                case BuffType.HP:
                    hp += fighter.Hp * buffPercent / 100;
                    break;
                case BuffType.ENERGY:
                    energy += fighter.Energy * buffPercent / 100;
                    break;
            }
        }
        m_txtHp.text = "+" + hp;
        m_txtEnergy.text = "+" + energy;
        m_txtAttack.text = "+" + attack;
        m_txtDefence.text = "+" + defence;
    }

    /// <summary>
    /// Values 0 to 3 are matched against the buff_type numbers in the wing position data, so the
    /// order of members matters.
    /// </summary>
    private enum BuffType
    {
        ATTACK,
        DEFANCE,
        HP,
        ENERGY
    }
}
