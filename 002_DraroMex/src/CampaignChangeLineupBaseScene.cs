/*
 * Builds the pre-battle lineup screen for one campaign level: the player's slots fill the left
 * grid, the level's fixed enemies fill the right grid, and the level's victory rule sets the task
 * and star texts. Enter takes the fight callback and the level's JSON, binds the continue button,
 * draws everything through RefreshData and then may start a chain of tutorial dialogs. RefreshData
 * is the single redraw path. It runs on Enter and whenever the scene becomes top again, and it is
 * also handed to each slot pane as its callback. Cell panes are created once and reused on every
 * refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LitJson;
using Britero;
using Britero.Core;

public class CampaignChangeLineupBaseScene : Scene
{
    // ******************************
    //    添加按钮的图片和文字，改变要挑战的关卡
    // ******************************

    //继续挑战的时候触发的事件
    private UnityAction m_doFight;

    //当前关卡的数据
    private JsonData m_currentLevelJsonData;

    //展示左边我方阵容的单元
    private List<CampaignLineupSelfCellPan> m_campaignLineupSelfCellPanList;

    //展示右边敌方阵容单元
    private List<CampaignLineupEnemyCellPan> m_campaignLineupEnemyCellPanList;

    //空格
    private List<CampaignLineupEmptyCellPan> m_campaignLineupEmptyCellPanList;

    public CampaignChangeLineupBaseScene() {
        CacheGroupName = "campaign";
    }

    // 当前拖动的 LineupSlot
    public LineupSlot DragedLineupSlot {
        get; set;
    }

    // 当前位置
    public Vector3 OriginalPosition {
        get; set;
    }

    //提示的文案
    private Text m_txtMissileDesc;
    private Text m_txtStarDesc;

    //装我方阵容选手的单元
    private GameObject m_holderSelf;

    //装敌方阵容选手的单元
    private GameObject m_holderEnemy;

    //回退按钮
    private Button m_btnBack;

    //出击按钮
    private Button m_btnContinue;

    //调整阵容按钮
    private Button m_btnChangeLineup;

    //帮助按钮
    private Button m_btnHelp;

    //初始化界面
    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Campaign/campaign_change_lineup_base");

        //初始化文字描述
        m_txtMissileDesc = FindChildObject("txt_missile_desc").GetComponent<Text>();
        m_txtStarDesc = FindChildObject("txt_star_desc").GetComponent<Text>();

        m_holderSelf = FindChildObject("holder_self");
        m_holderEnemy = FindChildObject("holder_enemy");

        // 按钮
        m_btnBack = FindChildObject("btn_back").GetComponent<Button>();
        m_btnContinue = FindChildObject("btn_continue").GetComponent<Button>();
        m_btnChangeLineup = FindChildObject("btn_change_lineup").GetComponent<Button>();
        m_btnHelp = FindChildObject("btn_help").GetComponent<Button>();

        //点击按钮退出
        AddButtonAction(m_btnBack, () => {
            SceneManager.Instance.GoBack();
        });

        //点击帮助
        AddButtonAction(m_btnHelp, delegate {
            SceneManager.Instance.PushScene("MessageBoxHelpRadar");
        });

        m_campaignLineupSelfCellPanList = new List<CampaignLineupSelfCellPan>();
        m_campaignLineupEnemyCellPanList = new List<CampaignLineupEnemyCellPan>();
        m_campaignLineupEmptyCellPanList = new List<CampaignLineupEmptyCellPan>();

        DragedLineupSlot = null;
        OriginalPosition = Vector3.zero;

        return RootObject;
    }

    //进入界面
    public override void Enter(string option, Dictionary<string, object> data)
    {
        // The two keys are cast without a check, so a non-null data must contain both "callback"
        // and "levelJsonData".
        base.Enter(option, data);

        SceneManager.Instance.AddSharedScene("TopBlackBg");
        SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");

        if (data != null) {
            //h获取继续挑战的回调
            m_doFight = (UnityAction)data["callback"];

            //获取当前要挑战的关卡数据
            m_currentLevelJsonData = (JsonData)data["levelJsonData"];
        }

        //绑定事件
        AddButtonAction(m_btnContinue, m_doFight);
        // Sets only x to 0 in its parent's space and keeps the current y.
        m_btnContinue.transform.localPosition = new Vector2(0, m_btnContinue.transform.localPosition.y);

        //隐藏调整阵容
        m_btnChangeLineup.gameObject.SetActive(false);

        RefreshData();

        //==========做一套简单的教学对话========
        string[] hints = ((string)m_currentLevelJsonData["hint"]).Split(',');
        if(!hints[0].Equals("-1"))
        {
            //当前是第几个对话
            m_currentDialogIndex = 0;

            UnityAction action = null;
            // The closure puts itself first in the dialog's parameters, so the receiver of Init
            // can call it back to open the next line; it stops once the index reaches
            // hints.Length.
            action = delegate
            {
                if(m_currentDialogIndex == hints.Length)
                {
                    return;
                }
                

                // The last two numbers flag the first and last dialog, e.g. with three hints index
                // 0 gives 1,0 and index 2 gives 0,1.
                object[] firstParams = new object[]
                {
                    action,
                    TextData.Instance[hints[m_currentDialogIndex]],
                    "avatar_npc_1", 		//NPC头像
                    0,
                    m_currentDialogIndex == 0 ? 1:0,
					m_currentDialogIndex == hints.Length - 1 ? 1:0
				};

                GameObject go = InstantiatePrefab(Game.Instance.PopupCanvasObject, "UI/Tutorial/tutorial_dialog");
                go.SendMessage("Init", firstParams, SendMessageOptions.DontRequireReceiver);

                m_currentDialogIndex++;
            };

            action();
        }
    }

    /// <summary>
    /// Shared between calls of the dialog closure, so its value carries over from one dialog to the
    /// next.
    /// </summary>
    private int m_currentDialogIndex;

    public override void Exit()
    {
        m_anim.SetTrigger("out");
    }

    /// <summary>
    /// Redraws whenever another scene on top is removed, so lineup changes made elsewhere show up
    /// here.
    /// </summary>
    public override void OnBecomeTop(bool needRefresh)
    {
        RefreshData();
    }

    public void RefreshData()
    {
        // The victory type picks the text keys and the number of format arguments: type 1 takes
        // none, type 6 takes two params and every other type takes param[0].
        int type = (int)m_currentLevelJsonData["victory_requirement"];
        string[] param = ((string)m_currentLevelJsonData["victory_requirement_param"]).Split(',');
        if (type == 1)
        {
            m_txtMissileDesc.text = TextData.Instance["task_desc_title"] + TextData.Instance["task_desc_" + type];
        }
        else if (type == 6)
        {
            m_txtMissileDesc.text = string.Format((TextData.Instance["task_desc_title"] + TextData.Instance["task_desc_" + type]), param[0], param[1]);
        }
        else
        {
            m_txtMissileDesc.text = string.Format((TextData.Instance["task_desc_title"] + TextData.Instance["task_desc_" + type]), param[0]);
        }

        // For types 2 and 6 param[0] is a turn limit, and the star texts use 60%, 80% and 100% of
        // it cut to int, e.g. 10 gives 6, 8 and 10.
        if (type == 2 || type == 6)
        {
            int turn = int.Parse(param[0]);
            m_txtStarDesc.text = string.Format(TextData.Instance["star_desc_" + 2], (int)(turn * 0.6f), (int)(turn * 0.8f), turn);
        }
        else if(type == 7)
        {
            m_txtStarDesc.text = TextData.Instance["star_desc_" + 3];
        }
        else
        {
            m_txtStarDesc.text = TextData.Instance["star_desc_" + 1];
        }

        //刷新我方阵容
        RefreshSelfFighter(type, param);

        //刷新敌方阵容
        RefreshEnemyFighter(type, param);
    }

    //刷新自己的阵容
    public void RefreshSelfFighter(int taskType, string[] taskParam)
    {
        // The holder is only an anchor: its position and size give the grid origin and the cell
        // step.
        RectTransform t = m_holderSelf.transform as RectTransform;
        float pivotX = t.localPosition.x;
        float pivotY = t.localPosition.y;
        float width = t.rect.width;
        float height = t.rect.height;

        //获取当前选手的列表
        List<LineupSlot> lineupSlots = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots.LineupSlots;
        // Panes are reused by index and created only when there are more slots than panes.
        for (int i = 0; i < lineupSlots.Count; i++)
        {
            CampaignLineupSelfCellPan pan;
            CampaignLineupEmptyCellPan emptyPan;
            if (i < m_campaignLineupSelfCellPanList.Count)
            {
                pan = m_campaignLineupSelfCellPanList[i];

                emptyPan = m_campaignLineupEmptyCellPanList[i];
            }
            else
            {
                pan = new CampaignLineupSelfCellPan();
                pan.Create(this, m_holderSelf.transform.parent.gameObject);
                m_campaignLineupSelfCellPanList.Add(pan);

                emptyPan = new CampaignLineupEmptyCellPan();
                emptyPan.Create(this, m_holderSelf.transform.parent.gameObject);
                m_campaignLineupEmptyCellPanList.Add(emptyPan);
            }

            //放置控件的坐标
            pan.ObjectInstance.transform.localPosition = new Vector2(pivotX + (1 - i / 4) * width, pivotY - ((i % 4) * height));

            emptyPan.ObjectInstance.transform.localPosition = new Vector2(pivotX + (1 - i / 4) * width, pivotY - ((i % 4) * height));

            //根据当前格子的数据情况放置空格还是有选手
            LineupSlot lineupSlot = lineupSlots[i];
            // A slot with a null or empty FighterId shows its empty pane, otherwise its fighter
            // pane; the pane that is not used is hidden.
            if (lineupSlot.FighterId != null && lineupSlot.FighterId != string.Empty)
            {
                pan.RefreshData(lineupSlot, this, RefreshData);
                pan.SetActive(true);

                emptyPan.SetActive(false);
            }
            else
            {
                emptyPan.RefreshData(lineupSlot, this, RefreshData);
                pan.SetActive(false);

                emptyPan.SetActive(true);
            }
            
        }
    }

    //刷新敌方的阵容
    public void RefreshEnemyFighter(int taskType, string[] taskParam)
    {
        RectTransform t = m_holderEnemy.transform as RectTransform;
        float pivotX = t.localPosition.x;
        float pivotY = t.localPosition.y;
        float width = t.rect.width;
        float height = t.rect.height;

        string[] charas = ((string)m_currentLevelJsonData["enemy_characteristic"]).Split(',');
        string[] bosses = ((string)m_currentLevelJsonData["boss_location"]).Split(',');
        int bossIndex = 0;
        // Each boss location sets bit (value & 31) in a mask, e.g. "2,5" sets bits 2 and 5; a
        // first entry of "-1" means no bosses.
        if (!bosses [0].Equals ("-1")) {
            for (int i = 0; i < bosses.Length; i++) {
                bossIndex = bossIndex | (1 << (int.Parse (bosses [i]) & 31));
            }
		}

        //敌方的阵容是固定的8个
        for (int i = 0; i < 8; i++)
        {
            CampaignLineupEnemyCellPan pan;
            if (i < m_campaignLineupEnemyCellPanList.Count)
            {
                pan = m_campaignLineupEnemyCellPanList[i];
            }
            else
            {
                pan = new CampaignLineupEnemyCellPan();
                GameObject go = pan.Create(this, m_holderSelf.transform.parent.gameObject);
                m_campaignLineupEnemyCellPanList.Add(pan);

                // The enemy grid mirrors the self grid to the left of its holder, and positions
                // are set only when the pane is first created.
                go.transform.localPosition = new Vector2(pivotX - (1 - i / 4) * width, pivotY - ((i % 4) * height));
            }

            // A value of "-1" in enemyN leaves slot N empty and hides its pane.
            if ((string)m_currentLevelJsonData["enemy" + (i + 1)] != "-1")
            {
                
                // Task types 5 and 6 mark one enemy with a 1-based slot number, type 5 in param[0]
                // and type 6 in param[1].
                bool isTaskCell = (taskType == 5 && int.Parse(taskParam[0]) == i + 1) || (taskType == 6 && int.Parse(taskParam[1]) == i + 1);

                // The boss bits are 1-based, so slot i checks bit i + 1; with "2,5" the panes at i
                // = 1 and i = 4 are bosses.
                bool isBoss = ((bossIndex >> (i + 1)) & 1) == 1;
                
                pan.RefreshData((string)m_currentLevelJsonData["enemy" + (i + 1)], isBoss, isTaskCell, int.Parse(charas[i]));
                pan.SetActive(true);
            }
            else
            {
                pan.SetActive(false);
            }
        }
    }
}
