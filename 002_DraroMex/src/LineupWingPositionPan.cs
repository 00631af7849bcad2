/*
 * Lays out and manages the lineup's seven wing positions. Create builds a filled pan and an empty
 * pan for every position at the same spot, plus an information pan in the grid's eighth spot, all
 * under a new root beside the content object. RefreshData shows one of the two pans per position,
 * wires their taps and refreshes the stat totals. One selected filled position is tracked so
 * OnReplace and OnInformation can act on it; both show a prompt when nothing is selected.
 */
using System.Collections.Generic;

using Britero;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LineupWingPositionPan
{
    private const int MAX_WING_POSITION_NUMBER = 7;

    private List<LineupWingPositionCellPan> m_wingPositionCellPanList;

    private List<LineupWingPositionCellEmptyPan> m_wingPositionpCellEmptyPanList;

    private LineupWingPotisionInformationPan m_lineupWingPotisionInformationPan;

    private Britero.Scene m_scene;

    private GameObject m_root;

    /// <summary>
    /// Index of the selected position, or -1 for none; it always changes together with
    /// m_selectedLineupWingPositionCellPan.
    /// </summary>
    private int m_selectedWingPositonIndex;

    private LineupWingPositionCellPan m_selectedLineupWingPositionCellPan;

    public void Create(Britero.Scene scene, GameObject content)
    {
        m_scene = scene;
        m_root = new GameObject();
        // The root sits beside content under the same parent; content is used only for its size in
        // the layout.
        m_root.transform.SetParent(content.transform.parent, false);
        

        m_wingPositionCellPanList = new List<LineupWingPositionCellPan>();
        m_wingPositionpCellEmptyPanList = new List<LineupWingPositionCellEmptyPan>();
        for (int i = 0; i < MAX_WING_POSITION_NUMBER; i++)
        {
            LineupWingPositionCellPan pan = new LineupWingPositionCellPan();
            GameObject obj = pan.Create(scene, m_root, i);
            m_wingPositionCellPanList.Add(pan);

            LineupWingPositionCellEmptyPan pan2 = new LineupWingPositionCellEmptyPan();
            GameObject obj2 = pan2.Create(scene, m_root, i);
            m_wingPositionpCellEmptyPanList.Add(pan2);

            RectTransform rt = content.transform as RectTransform;
            // Two columns of four rows, with w = width/4 and h = height/9. Indexes 0–3 give k = 1,
            // the left column at x = -w - 50; indexes 4–6 give k = 0, at x = w - 50. Rows j = 0..3
            // run from y = 3h down to -3h.
            int j = i % 4;
            int k = 1 - i / 4;
            float w = rt.rect.width / 4;
            float h = rt.rect.height / 9;

            obj.transform.localPosition = new Vector3(-(k * 2 - 1) * w - 50, -(j * 2 - 3) * h, 0);
            obj2.transform.localPosition = new Vector3(-(k * 2 - 1) * w - 50, -(j * 2 - 3) * h, 0);
        }

        m_lineupWingPotisionInformationPan = new LineupWingPotisionInformationPan();
        // Index 7 puts the information pan in the free bottom-right spot of the grid.
        m_lineupWingPotisionInformationPan.Create(scene, m_root, content, MAX_WING_POSITION_NUMBER);

        m_selectedWingPositonIndex = -1;
        m_selectedLineupWingPositionCellPan = null;
    }

    public void RefreshData()
    {
        int wingPositionActiveCount = GameData.Instance.CurrentPlayerData.mPlayerInfo.wingPositionActiveCount;

        PlayerWingPosition playerWingPosition = GameData.Instance.CurrentPlayerData.mPlayerWingPositions;
        for (int i = 0; i < MAX_WING_POSITION_NUMBER; i++)
        {
            LineupWingPositionCellPan lineupWingPositionCellPan = m_wingPositionCellPanList[i];
            LineupWingPositionCellEmptyPan lineupWingPositionCellEmptyPan = m_wingPositionpCellEmptyPanList[i];
            // Copies i for the closures. The for loop variable is shared across iterations, so
            // capturing i directly would see its final value.
            int wingPositionIndex = i;
            // A position shows as filled only if it is active and holds a fighter id. All others
            // get the empty pan, which itself handles activation or the level message.
            if (i < wingPositionActiveCount && playerWingPosition.FighterIdList[i] != string.Empty)
            {
                lineupWingPositionCellPan.RefreshData(playerWingPosition.GetFighterIdByIndex(i), () =>
                {
                    if (!GameData.Instance.IsUseMyPlayerData())
                    {
                        return;
                    }
                    // Tapping the selected cell clears the selection. Tapping another cell
                    // unselects the previous one and selects this one, so at most one cell is
                    // selected.
                    if (m_selectedWingPositonIndex == wingPositionIndex)
                    {
                        m_selectedWingPositonIndex = -1;
                        m_selectedLineupWingPositionCellPan = null;
                        lineupWingPositionCellPan.ChangeSelectState(false);
                    }
                    else
                    {
                        if (m_selectedLineupWingPositionCellPan != null)
                        {
                            m_selectedLineupWingPositionCellPan.ChangeSelectState(false);
                        }
                        m_selectedWingPositonIndex = wingPositionIndex;
                        m_selectedLineupWingPositionCellPan = lineupWingPositionCellPan;
                        lineupWingPositionCellPan.ChangeSelectState(true);
                    }
                });
                // Each refresh draws filled cells unselected, matching the selection reset at the
                // end.
                lineupWingPositionCellPan.ChangeSelectState(false);
                lineupWingPositionCellPan.SetActive(true);
                lineupWingPositionCellEmptyPan.SetActive(false);
            }
            else
            {
                lineupWingPositionCellEmptyPan.RefreshData(() =>
                {
                    if (!GameData.Instance.IsUseMyPlayerData())
                    {
                        return;
                    }
                    Dictionary<string, object> uiData = new Dictionary<string, object>();
                    uiData["wingPositionIndex"] = wingPositionIndex;
                    // Opens fighter selection for this position; the empty pan calls this after
                    // any activation it needs.
                    SceneManager.Instance.ChangeToScene("LineupFighterSelectScene", null, uiData);
                });
                lineupWingPositionCellEmptyPan.SetActive(true);
                lineupWingPositionCellPan.SetActive(false);
            }
        }

        m_lineupWingPotisionInformationPan.RefreshData();

        // Clears the selection because every filled cell was redrawn unselected.
        m_selectedWingPositonIndex = -1;
        m_selectedLineupWingPositionCellPan = null;
    }

    public void SetActive(bool isActive)
    {
        m_root.SetActive(isActive);
    }

    /// <summary>
    /// Takes the selected position, clears the selection and its highlight, then opens fighter
    /// selection for that index.
    /// </summary>
    public void OnReplace()
    {
        if (m_selectedWingPositonIndex < 0)
        {
            GameObject promptObj = m_scene.InstantiatePrefab(m_scene.RootObject, "UI/Common/prompt", true);
            promptObj.SendMessage("init", TextData.Instance["please_choose_wing_position_fighter"]);
            return;
        }
        int wingPositionIndex = m_selectedWingPositonIndex;
        m_selectedLineupWingPositionCellPan.ChangeSelectState(false);
        m_selectedWingPositonIndex = -1;
        m_selectedLineupWingPositionCellPan = null;

        Dictionary<string, object> uiData = new Dictionary<string, object>();
        uiData["wingPositionIndex"] = wingPositionIndex;
        SceneManager.Instance.ChangeToScene("LineupFighterSelectScene", null, uiData);
    }

    /// <summary>
    /// Pushes the FighterInfo scene for the selected position's fighter; unlike OnReplace, it keeps
    /// the selection.
    /// </summary>
    public void OnInformation()
    {
        if (m_selectedWingPositonIndex < 0)
        {
            GameObject promptObj = m_scene.InstantiatePrefab(m_scene.RootObject, "UI/Common/prompt", true);
            promptObj.SendMessage("init", TextData.Instance["please_choose_wing_position_fighter"]);
            return;
        }
        PlayerWingPosition playerWingPosition = GameData.Instance.CurrentPlayerData.mPlayerWingPositions;
        string fighterId = playerWingPosition.GetFighterIdByIndex(m_selectedWingPositonIndex);
        Fighter fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId(fighterId);

        Dictionary<string, object> uiData = new Dictionary<string, object>();
        uiData["fighter"] = fighter;
        uiData["op"] = GameOpType.Op_Fighter_Refit_Or_Fuse;
        SceneManager.Instance.PushScene("FighterInfo", null, uiData, true, false);
    }
}
