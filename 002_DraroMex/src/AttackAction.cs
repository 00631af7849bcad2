/*
 * Shows the outcome of one attack on one or more defenders. The per-defender arrays come either
 * from a BattleMove or from parsed strings. Subclasses call ShowFloatInfos for each hit to float
 * the texts, lower the displayed HP and trigger death. Skip applies any damage not yet shown, and
 * m_displayHpUpdated keeps the two paths from subtracting the same damage twice.
 */
using LitJson;
using UnityEngine;
using System.Collections.Generic;

public class AttackAction : BattleAction {
	public BattleFighter m_attacker;
	/// <summary>
	/// Parallel arrays indexed by defender position; Skip and ShowSlotMissileAttack pass over null
	/// defenders.
	/// </summary>
	protected BattleFighter[] m_defenders;
	protected int[] m_damages;
	protected bool[] m_isEvades;
	protected bool[] m_isCris;
	protected bool[] m_isBlocks;
	
	/// <summary>
	/// One flag per defender, set once that defender's damage has been applied to the displayed HP.
	/// </summary>
	private bool[] m_displayHpUpdated;
	
	private List<string> m_floatInfos = new List<string>();
	
	public AttackAction() {
		IsLastAttack = false;
	}

	public bool IsEvade {
		get;
		set;
	}
	
	public bool IsCri {
		get;
		set;
	}
	
	public bool IsBlock {
		get;
		set;
	}
	
	public bool IsLastAttack {
		get;
		set;
	}
	
	/// <summary>
	/// The move's arrays are shared by reference, so each must hold one entry per defender.
	/// </summary>
	public void InitFromBattleMove(BattleMove move) {
		m_attacker = move.Attacker;
		m_defenders = move.Defenders;
		m_damages = move.Damages;
		m_isEvades = move.IsEvades;
		m_isCris = move.IsCris;
		m_isBlocks = move.IsBlocks;
		
		m_displayHpUpdated = new bool[m_defenders.Length];
		for (int i = 0; i < m_displayHpUpdated.Length; i++) {
			m_displayHpUpdated[i] = false;
		}
	}

	/// <summary>
	/// Defenders are slot locations on the opposite side; a non-numeric string makes int.Parse
	/// throw, and a damages array shorter than defenders throws on indexing. No hit is evaded,
	/// critical or blocked.
	/// </summary>
	public void InitFromFakeData(int attackerSide, int attacker, string[] defenders, string[] damages) {
		int defenderSide = attackerSide == 0 ? 1 : 0;
		BattleFighterGroup attackerGroup = BattleManager.Instance.GetBattleFighterGroup(attackerSide);
		BattleFighterGroup defenderGroup = BattleManager.Instance.GetBattleFighterGroup(defenderSide);

		m_attacker = attackerGroup.GetBattleFighter(attacker);

		int defenderNum = defenders.Length;
		m_defenders = new BattleFighter[defenderNum];
		for (int i = 0; i < defenderNum; i++) {
			int defenderLocation = int.Parse(defenders[i]);
			m_defenders[i] = defenderGroup.GetBattleFighter(defenderLocation);
		}

		m_damages = new int[defenderNum];
		for (int i = 0; i < defenderNum; i++) {
			m_damages[i] = int.Parse(damages[i]);
		}

		m_isEvades = new bool[defenderNum];
		m_isCris = new bool[defenderNum];
		m_isBlocks = new bool[defenderNum];
		
		m_displayHpUpdated = new bool[m_defenders.Length];
		for (int i = 0; i < m_displayHpUpdated.Length; i++) {
			m_displayHpUpdated[i] = false;
		}
	}
	
	protected void ShowFloatInfos(int index, BattleFighter bf, GameObject startPosObj) {
		m_floatInfos.Clear();
		if (m_isEvades[index]) {
			m_floatInfos.Add(TextData.Instance["evade"]);
		} else {
			if (m_isCris[index]) {
				m_floatInfos.Add(TextData.Instance["cri_attack"]);
			}
			// Checked against HP before this damage is applied, so the block text shows only if
			// the defender survives: 100 HP against 40 damage shows it, 40 against 40 does not.
			if (m_isBlocks[index] && m_defenders[index].FighterPlayer.HpDisplay > m_damages[index]) {
				m_floatInfos.Add(TextData.Instance["block"]);
			}
			m_floatInfos.Add("-" + m_damages[index]);
		}
		
		BattleScene scene = BattleManager.Instance.mBattleScene;
		float delay = 0f;
		// Texts appear 0.5 s apart, for example critical at 0, block at 0.5 and damage at 1.0;
		// info is a per-iteration local, so each callback shows its own text.
		for (int i = 0; i < m_floatInfos.Count; i++) {
			string info = m_floatInfos[i];
			scene.DelayCallFunc(delay, () => {
				ShowFloatText(bf.Side, info, startPosObj.transform.position);
			});
			delay += 0.5f;
		}
		
		if (!m_displayHpUpdated[index]) {
			bf.FighterPlayer.UpdateDisplayHp(m_damages[index]);
			// A gun attack waits 1 s, clears the effects under "node_d", dies with an explosion
			// and hides the mesh 1.5 s later; any other attack plays die at once and hides the
			// mesh after 1.5 s.
			if (bf.FighterPlayer.HpDisplay == 0) {
				GunAction ga = this as GunAction;
				if (ga != null) {
					scene.DelayCallFunc(1f, () => {
						HideHurtEffects(bf);
						bf.FighterPlayer.PlayAnimation("die");
						AudioManager.Instance.PlaySoundExplode();
						bf.FighterPlayer.PlayEffect("node_d", "explosion_rocket", 4f, true);

						scene.DelayCall(1.5f, data => {
							bf.FighterPlayer.FighterMesh.SetActive(false);
						}, null);
					});
				} else {
					bf.FighterPlayer.PlayAnimation("die");
					scene.DelayCall(1.5f, data => {
						bf.FighterPlayer.FighterMesh.SetActive(false);
					}, null);
				}
			}
			// The float casts keep the ratio from truncating: 300 of 1200 gives 0.25, not 0.
			scene.SetSliderValue(bf.Side, (float)bf.FighterGroup.GroupPlayer.TotalDisplayHp / (float)bf.FighterGroup.GroupPlayer.TotalDisplayHpMax);
			
			m_displayHpUpdated[index] = true;
		}
	}
	
	/// <summary>
	/// Deactivates every child of the fighter's "node_d" but does not destroy them.
	/// </summary>
	private void HideHurtEffects(BattleFighter bf) {
		string nodeName = "node_d";
		GameObject attachNode = bf.FighterPlayer.GetAttachNode(nodeName);
		for (int i = 0; i < attachNode.transform.childCount; i++) {
			Transform trans = attachNode.transform.GetChild(i);
			trans.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Plays "eff_hurt_2" on each targeted enemy slot whose index holds no defender. The delay
	/// grows 0.2 s per target even for skipped ones, so targets [0,3,5] play at 0, 0.2 and 0.4 s.
	/// </summary>
	protected void ShowSlotMissileAttack(int[] targetLocations) {
		if (targetLocations != null) {
			BattleManager bm = BattleManager.Instance;
			BattleScene scene = bm.mBattleScene;
			int defender_side = m_attacker.Side == 0 ? 1 : 0;
			GameObject[] slots = defender_side == 0 ? bm.m_groupMySlots : bm.m_groupEnemySlots;
			float delay = 0;
			for (int i = 0; i < targetLocations.Length; i++) {
				int location = targetLocations[i];
				bool isExist = false;
				for (int j = 0; j < m_defenders.Length; j++) {
					if (m_defenders[j] != null && j == location) {
						isExist = true;
						break;
					}
				}
				if (!isExist) {
					int locc = location;
					scene.DelayCallFunc(delay, () => {
						FighterPlayer.PlayEffect3D(defender_side, slots[locc], "eff_hurt_2", 5f, false);
					});
				}
				delay += 0.2f;
			}
		}
	}

	/// <summary>
	/// Applies pending damage at once. A defender at zero HP gets the hurt effect after 1 s, die
	/// after another 1 s, and its mesh is hidden 1.5 s later. OnEnd and Next are not called.
	/// </summary>
	public override void Skip() {
		BattleScene scene = BattleManager.Instance.mBattleScene;
		for (int i = 0; i < m_defenders.Length; i++) {
			BattleFighter bf = m_defenders[i];
			if (bf == null) {
				continue;
			}
			FighterPlayer fp = bf.FighterPlayer;
			if (!m_displayHpUpdated[i]) {
				m_displayHpUpdated[i] = true;
				fp.UpdateDisplayHp(m_damages[i]);
				scene.SetSliderValue(bf.Side, (float)bf.FighterGroup.GroupPlayer.TotalDisplayHp / (float)bf.FighterGroup.GroupPlayer.TotalDisplayHpMax);
				if (fp.HpDisplay == 0) {
					scene.DelayCallFunc(1f, () => {
						fp.PlayEffect("node_d", "eff_hurt_2", 5f, false);
						scene.DelayCallFunc(1f, () => {
							fp.PlayAnimation("die");
							scene.DelayCallFunc(1.5f, () => {
                                fp.FighterMesh.SetActive(false);
							});
						});
					});
				}
			}
		}
	}
}
