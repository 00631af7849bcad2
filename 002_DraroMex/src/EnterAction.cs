/*
 * Plays a full-screen entrance cutscene from the prefab named by SetPrefabName, which must be set
 * before Play. Fighter meshes of group 0 and group 1 are moved into the prefab's "a_" and "b_"
 * nodes, and the UI state and scene mode are switched. When the AnimHelper raises AnimEndEvent,
 * ExitAnimation moves the meshes back and destroys the prefab, then the action ends and advances.
 */
using LitJson;
using UnityEngine;
using System.Timers;

public class EnterAction : BattleAction {
	private string m_actionPrefabName;
	
	private BattleScene m_battleScene;
	private GameObject m_actionObj;
	private AnimHelper m_actionAnimHelper;
	/// <summary>
	/// Records which fighter went into each of the eight nodes per side, so ExitAnimation can put
	/// it back.
	/// </summary>
	private BattleFighter[] m_myFighters = new BattleFighter[8];
	private BattleFighter[] m_enemyFighters = new BattleFighter[8];

	public EnterAction() {
	}
	
	public void SetPrefabName(string prefab) {
		m_actionPrefabName = prefab;
	}

	public override void Play() {
		m_isPlaying = true;
		m_battleScene = BattleManager.Instance.mBattleScene;
		
		EnterAnimation ();
	}
	
	private void EnterAnimation() {
		BattleManager.Instance.mBattleScene.ChangeState(BattleScene.UIState.State_Action);

		GameObject root = BattleManager.Instance.BattleSceneRoot;
		
	    m_actionObj = m_battleScene.InstantiatePrefab(root, m_actionPrefabName, false);
	    m_actionAnimHelper = m_actionObj.GetComponent<AnimHelper>();
		m_actionAnimHelper.AnimEndEvent += OnAnimEnd;
		
		BattleFighterGroup bfgMy = BattleManager.Instance.BattleFighterGroups[0];
		int myFighterIndex = 0;
		// Fighters fill nodes in group order, skipping null group entries: group [A, null, B] with
		// nodes a_1 to a_3 puts A in a_1 and B in a_2, and hides a_3. A node missing from the
		// prefab uses up no fighter.
		for (int i = 0; i < 8; i++) {
			m_myFighters[i] = null;
			GameObject fighterNode = Britero.Scene.FindChildObject(m_actionObj, "a_" + (i + 1));
			if (fighterNode != null) {
				Britero.Scene.RemoveChildrenWithTag(fighterNode, "EditorOnly");
				BattleFighter fighter = null;
				while (fighter == null && myFighterIndex < bfgMy.GetFighterCount()) {
					fighter = bfgMy.GetBattleFighter(myFighterIndex);
					myFighterIndex++;
				}
				if (fighter != null) {
					m_myFighters[i] = fighter;
					// SetParent with false keeps the mesh's local transform, so the mesh takes the
					// node's placement.
					m_myFighters[i].FighterPlayer.FighterMesh.transform.SetParent(fighterNode.transform, false);
					AdjustFighterAttachNodes(fighterNode, fighter);
					BattleManager.Instance.SetFighterLayerAction(fighter);
				} else {
					fighterNode.SetActive(false);
				}
			}
		}
		
		BattleFighterGroup bfgEnemy = BattleManager.Instance.BattleFighterGroups[1];
		myFighterIndex = 0;
		for (int i = 0; i < 8; i++) {
			m_enemyFighters[i] = null;
			GameObject fighterNode = Britero.Scene.FindChildObject(m_actionObj, "b_" + (i + 1));
			if (fighterNode != null) {
				Britero.Scene.RemoveChildrenWithTag(fighterNode, "EditorOnly");
				BattleFighter fighter = null;
				while (fighter == null && myFighterIndex < bfgEnemy.GetFighterCount()) {
					fighter = bfgEnemy.GetBattleFighter(myFighterIndex);
					myFighterIndex++;
				}
				if (fighter != null) {
					m_enemyFighters[i] = fighter;
					m_enemyFighters[i].FighterPlayer.FighterMesh.transform.SetParent(fighterNode.transform, false);
					AdjustFighterAttachNodes(fighterNode, fighter);
					BattleManager.Instance.SetFighterLayerAction(fighter);
				} else {
					fighterNode.SetActive(false);
				}
			}
		}
		BattleManager.Instance.SetSceneMode(BattleManager.SceneMode.Mode_FullScreenAction);
		
		AudioManager.Instance.PlayVox();
	}
	
	/// <summary>
	/// Copies the local position and rotation of each listed attach node from the fighter's own
	/// node to the same-named node in the cutscene, skipping names missing on either side; scale is
	/// left unchanged.
	/// </summary>
	private void AdjustFighterAttachNodes(GameObject fighterNode, BattleFighter bf) {
		string[] nodeNames = {
			"node_a1", "node_a2", "node_b1", "node_b2", "node_c1", "node_c2", "node_d",
			"node_e1", "node_e2", "node_f"
		};
		for (int i = 0; i < nodeNames.Length; i++) {
			GameObject attachNodeAction = Britero.Scene.FindChildObject(fighterNode, nodeNames[i]);
			if (attachNodeAction == null) {
				continue;
			}
			GameObject attachNodeFlee = bf.FighterPlayer.GetAttachNode(nodeNames[i]);
			if (attachNodeFlee != null) {
				attachNodeAction.transform.localPosition = attachNodeFlee.transform.localPosition;
				attachNodeAction.transform.localRotation = attachNodeFlee.transform.localRotation;
			}
		}
	}
	
	private void OnAnimEnd() {
		ExitAnimation();
		
		OnEnd();
		Next();
	}
	
	private void ExitAnimation() {
		BattleManager.Instance.mBattleScene.ChangeState(BattleScene.UIState.State_VS);
		
		BattleFighterGroup bfgMy = BattleManager.Instance.BattleFighterGroups[0];
		for (int i = 0; i < 8; i++) {
			if (m_myFighters[i] != null) {
				m_myFighters[i].FighterPlayer.FighterMesh.transform.SetParent(m_myFighters[i].FighterPlayer.FighterSlot.transform, false);
				BattleManager.Instance.ResetFighterLayer(m_myFighters[i]);
				m_myFighters[i] = null;
			}
		}
		
		BattleFighterGroup bfgEnemy = BattleManager.Instance.BattleFighterGroups[1];
		for (int i = 0; i < 8; i++) {
			if (m_enemyFighters[i] != null) {
				m_enemyFighters[i].FighterPlayer.FighterMesh.transform.SetParent(m_enemyFighters[i].FighterPlayer.FighterSlot.transform, false);
				BattleManager.Instance.ResetFighterLayer(m_enemyFighters[i]);
				m_enemyFighters[i] = null;
			}
		}
		
		// Destroy takes effect later in the frame, so the object is deactivated first to hide it
		// now; nulling m_actionObj keeps Stop from running the exit a second time.
		m_actionObj.SetActive(false);
		GameObject.Destroy(m_actionObj);
		m_actionObj = null;
		m_actionAnimHelper.AnimEndEvent -= OnAnimEnd;
		BattleManager.Instance.SetSceneMode(BattleManager.SceneMode.Mode_VS);
	}
	
	/// <summary>
	/// Stop and Skip restore the fighters but do not call OnEnd or Next.
	/// </summary>
	public override void Stop() {
		if (m_actionObj != null) {
			ExitAnimation();
		}
	}

	public override void Skip() {
		if (m_isPlaying) {
			Stop();
		}
	}
}
