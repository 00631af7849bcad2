/*
 * Sequences battle presentation as a queue of actions that play one at a time. Attack actions are
 * first collected in a list, either from battle moves or from scripted first-battle data. Start
 * then queues an entrance action and a show action, marks the last attack, moves the list into the
 * queue and plays the first entry. When the queue runs dry the director waits, and the next
 * AddAction resumes it. SkipBattle and Clear empty the queue, skipping or stopping the current
 * action.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleDirector
{
    public BattleDirector()
    { }

    /// <summary>
    /// Picks the presentation for a move: a gun shot when there is no missile, otherwise a small or
    /// full missile sequence. The action is only collected here; nothing plays until Start queues
    /// it.
    /// </summary>
    public void AddAttackActionFromMove(BattleMove move, int[] targetLocations)
    {
        if (move.Missile == null)
        {
            GunAction action = new GunAction();
            action.InitFromBattleMove(move);
            // A counter attack must not chain the next action on a timer, so GunAction advances
            // only after its hit has finished playing.
            if (move.IsCountAttack) {
                action.IsPlayNextSoon = false;
            }
            AddAttackAction(action);
        }
        else
        {
            AttackAction action;
            // Low-rated or early missiles get the short version. For example, rating 5 with fire
            // round 2 is small, while rating 4 with fire round 3 gets the full MissileAction.
            bool isSmallMissile = move.Missile.Rating < 4 || move.Missile.FireRound <= 2;
            // Boss-locked attackers get the full sequence whatever the rating or round.
            if (move.Attacker.FighterData.IsBossLock) {
                isSmallMissile = false;
            }

            if (isSmallMissile)
            {
                action = new SmallMissileAction(move.Missile, targetLocations);
            }
            else
            {
                action = new MissileAction(move.Missile, targetLocations);
            }
            action.InitFromBattleMove(move);
            AddAttackAction(action);
        }
    }

    public void AddAttackAction(BattleAction action)
    {
        // Collected here rather than queued, so Start can place these after the entrance and show
        // actions and find the last attack.
        m_attackActionList.Add(action);
    }

    public void AddAction(BattleAction action)
    {
        // If the queue had run empty, playback is stalled, so a new action restarts it at once.
        m_actionQueue.Enqueue(action);
        if (m_isWaitingAction)
        {
            m_isWaitingAction = false;
            PlayNextAction();
        }
    }

    public BattleAction GetNextAction()
    {
        // Returns null on an empty queue instead of letting Dequeue throw, and PlayNextAction and
        // SkipBattle treat that null as the end.
        if (m_actionQueue.Count > 0)
            return m_actionQueue.Dequeue();
        return null;
    }

    public BattleAction PeekNextAction()
    {
        if (m_actionQueue.Count > 0) {
            return m_actionQueue.Peek();
        }
        return null;
    }

    public void Start()
    {
        // Clearing the waiting flag first means the AddAction calls below only enqueue and cannot
        // start playback before the queue is complete.
        m_isSkipping = false;
        m_isWaitingAction = false;
        m_actionQueue.Clear();

        BattleFighterGroup groupMy = BattleManager.Instance.GetBattleFighterGroup(0);
        BattleFighterGroup groupEnemy = BattleManager.Instance.GetBattleFighterGroup(1);

        {
            // 入场动画
            var action = new EnterAction();
            int index = BattleManager.Instance.EnterActionIndex;
            // For index 3 this gives "3d/missile_actions/enter_3/enter_3".
            string prefabName = "3d/missile_actions/enter_" + index+ "/enter_" + index;
            action.SetPrefabName(prefabName);
            AddAction(action);
        }

        // show action
        AddAction(new ShowAction());

        // Scans backwards for the last AttackAction and passes over trailing non-attack entries
        // such as FadeBlackAction. With [gun, missile, fade] the missile is marked, so
        // MissileAction uses its final prefab unless a prefab is forced.
        for (int i = m_attackActionList.Count - 1; i >= 0; --i)
        {
            BattleAction a = m_attackActionList[i];
            AttackAction attack = a as AttackAction;
            if (attack != null)
            {
                attack.IsLastAttack = true;
                break;
            }
        }
        
        // attack actions
        for (int i = 0, count = m_attackActionList.Count; i < count; ++i)
        {
            BattleAction action = m_attackActionList[i];
            m_actionQueue.Enqueue(action);
        }

        m_attackActionList.Clear();

        // init fighters
        InitForPlay(groupMy, groupEnemy);

        PlayNextAction();
    }

    public void PlayNextAction()
    {
        // PlayNextAction calls made while SkipBattle drains the queue are refused, so skipped
        // actions cannot start new ones.
        if (m_isSkipping)
        {
            GameUtils.LogError("play when skip");
            return;
        }

        m_currentAction = GetNextAction();
        if (m_currentAction != null)
        {
            m_currentAction.Play();
        }
        else
        {
            // Marks the director as stalled so the next AddAction resumes playback.
            m_isWaitingAction = true;
        }
    }

    public void Clear()
    {
        // Only the current action is stopped. Queued ones are dropped without Stop or Skip, and
        // the collected attack list is kept.
        if (m_currentAction != null)
            m_currentAction.Stop();
        m_actionQueue.Clear();
    }

    public void SkipBattle()
    {
        m_isSkipping = true;
        if (m_currentAction != null)
        {
            m_currentAction.Skip();
        }

        BattleAction a;
        // Skips each queued action in order, letting each apply its end state without animation.
        while ((a = GetNextAction()) != null)
        {
            a.Skip();
        }
        m_isSkipping = false;
    }

    public void InitForPlay(BattleFighterGroup groupMy, BattleFighterGroup groupEnemy)
    {
        groupMy.GroupPlayer.Init();
        groupEnemy.GroupPlayer.Init();
        BattleScene bs = BattleManager.Instance.mBattleScene;
        // Index 0 is the player's group and 1 the enemy's, matching the group indexes used in
        // Start.
        bs.SetNickname(0, groupMy.Nickname);
        bs.SetNickname(1, groupEnemy.Nickname);
        bs.SetMomentum(0, groupMy.MomentumValue);
        bs.SetMomentum(1, groupEnemy.MomentumValue);
        bs.SetSliderValue(0, 1.0f);
        bs.SetSliderValue(1, 1.0f);
    }

    public void FillFirstBattleAttackActions()
    {
        // Each entry gives a type (0 gun, 1 missile, anything else small missile), an attacker
        // side and index, and comma-separated defender and damage lists passed on as strings.
        LitJson.JsonData actions = BattleDataMgr.Instance.FirstBattleAction;
        for (int i = 0, len = actions.Count; i < len; ++i)
        {
            LitJson.JsonData item = actions[i];
            int type = (int)item["type"];
            int attackerSide = (int)item["attacker_side"];
            int attacker = (int)item["attacker"];
            string[] defenders = ((string)item["defenders"]).Split(',');
            string[] damages = ((string)item["damages"]).Split(',');

            switch (type)
            {
                case 0: // gun
                {
                    var action = new GunAction();
                    action.InitFromFakeData(attackerSide, attacker, defenders, damages);
                    AddAttackAction(action);
                }
                break;
                case 1: // missile
                {
                    var action = new MissileAction();
                    action.InitFromFakeData(attackerSide, attacker, defenders, damages);
                    // Scripted missiles use the attacker's first missile data.
                    action.SetMissile(action.m_attacker.MissileDatas[0]);

                    int idx = (int)item["action"];
                    // Action 0 selects the final prefab, and any other value n selects
                    // "3d/missile_actions/action_n/action_n". MissileAction then uses this name
                    // instead of choosing its own.
                    if (idx == 0)
                    {
                        action.ForceUseActionPrefabName = "3d/missile_actions/action_final_1/action_final_1";
                    }
                    else
                    {
                        action.ForceUseActionPrefabName = "3d/missile_actions/action_" + idx + "/action_" + idx;
                    }
                    AddAttackAction(action);
                }
                break;
                default: // small missile
                {
                    var action = new SmallMissileAction();
                    action.InitFromFakeData(attackerSide, attacker, defenders, damages);
                    action.SetMissile(action.m_attacker.MissileDatas[0]);
                    AddAttackAction(action);
                }
                break;
            }
        }
        // 在第一场结束的时候把屏幕整体到黑色了
        var blackAction = new FadeBlackAction();
        AddAttackAction(blackAction);
    }
    
    #region Private Members
    private List<BattleAction> m_attackActionList = new List<BattleAction>();
    private BattleAction m_currentAction;
    private Queue<BattleAction> m_actionQueue = new Queue<BattleAction>();

    private bool m_isWaitingAction;
    private bool m_isSkipping;
    
    #endregion
}
