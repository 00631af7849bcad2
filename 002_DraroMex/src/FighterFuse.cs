/*
 * Shows the fuse screen, where a second fighter is consumed to raise a main fighter's level. The
 * screen keeps three pieces of shared state: the main fighter, the fighter to be fused, and the
 * crystal item chosen. Enter takes the fighters from its data and picks a crystal if none usable
 * is held. It then calls RefreshData, which draws the crystal panel, both fighter cells, the
 * current stats and, through FillPreviewData, the predicted level, stats and returned materials.
 * Choosing the fused fighter changes to the FuseList scene, and choosing a crystal pushes
 * FuseChooseSpar. SetFuseSpar lets outside code set the crystal and redraw. OnFuse checks the
 * inputs, sends the fuse request, and on success updates player data, clears the fused fighter,
 * redraws and pushes FuseComplete.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using LitJson;
using Britero;

public class FighterFuse : Scene {
    /// <summary>
    /// Shown in place of the crystal button when no usable crystal is selected. It is also wired to
    /// open the crystal chooser.
    /// </summary>
    private GameObject m_panFuseSparNotEnough   = null;
    private Button m_btnFuseSpar                = null;
    private Image m_imgFuseSparBg               = null;
    private Image m_imgFuseSpar                 = null;
    private Text m_txtFuseSpar                  = null;
    private Text m_txtFuseSparNum               = null;
    
    private GameObject m_panBtnFighter          = null;
    /// <summary>
    /// Cell for the main fighter.
    /// </summary>
    private FighterButton m_fighterButtonObj    = null;

    private GameObject m_panBtnChooseFuse         = null;
    private Button m_btnChooseFusedFighter        = null;

    private GameObject m_panBtnFusedFighter       = null;
    private FighterButton m_fusedFighterButtonObj = null;
    /// <summary>
    /// The instantiated cell root for the fused fighter. It is kept so the whole cell can be
    /// toggled against the choose button.
    /// </summary>
    private GameObject m_fusedFighterButtonRoot   = null;

    private GameObject m_panFighterInfo         = null;
    private Text m_txtLevelNow                  = null;
    private Text m_txtLevelNew                  = null;
    private Slider m_sliderExp                  = null;
    private Text m_txtExp                       = null;
    private Text m_txtExpNew                    = null;
    private Text m_txtHp                        = null;
    private Text m_txtHpNew                     = null;
    private Text m_txtEnergy                    = null;
    private Text m_txtEnergyNew                 = null;
    private Text m_txtAttack                    = null;
    private Text m_txtAttackNew                 = null;
    private Text m_txtDefence                   = null;
    private Text m_txtDefenceNew                = null;

    private GameObject m_panFuseInfo            = null;
    private GameObject m_panFuseGet             = null;
    private Text m_txtGetMaterialName           = null;
    private Text m_txtRefitMetalCount           = null;


    private Fighter m_fighter                   = null;
    private Fighter m_fusedFighter              = null;

    /// <summary>
    /// The selected crystal. It persists across Enter calls and is null when neither of the two
    /// type ids below is held.
    /// </summary>
    private Item m_fuseSparItem                 = null;

    public FighterFuse() {
        CacheGroupName = "fighter";
    }

    public override GameObject Create() {

        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Fighter/fighter_fuse");

        m_panFuseSparNotEnough = FindChildObject("pan_fuse_spar_not_enough");
        m_btnFuseSpar = FindChildObject("btn_fuse_spar").GetComponent<Button>();
        // The same object as m_btnFuseSpar. Its Image serves as the item background, swapped for
        // each crystal.
        m_imgFuseSparBg = FindChildObject("btn_fuse_spar").GetComponent<Image>();
        m_imgFuseSpar = FindChildObject("img_fuse_spar").GetComponent<Image>();
        m_txtFuseSpar = FindChildObject("txt_fuse_spar").GetComponent<Text>();
        m_txtFuseSparNum = FindChildObject("txt_fuse_spar_num").GetComponent<Text>();

        m_panBtnFighter = FindChildObject("pan_btn_fighter");
        // The main and fused cells are two separate instances of the same prefab, each wrapped in
        // its own FighterButton.
        GameObject tmpBtnObj = InstantiatePrefab(m_panBtnFighter, "UI/Fighter/pan_btn_fighter");
        m_fighterButtonObj = new FighterButton();
        m_fighterButtonObj.Create(tmpBtnObj);

        m_panBtnChooseFuse = FindChildObject("pan_btn_choose_fuse");
        m_btnChooseFusedFighter = Scene.FindChildObject(m_panBtnChooseFuse, "btn_choose_fused_fighter").GetComponent<Button>();

        m_panBtnFusedFighter = FindChildObject("pan_btn_fused_fighter");

        
        m_fusedFighterButtonRoot = InstantiatePrefab(m_panBtnFusedFighter, "UI/Fighter/pan_btn_fighter");
        m_fusedFighterButtonObj = new FighterButton();
        m_fusedFighterButtonObj.Create(m_fusedFighterButtonRoot);

        m_panFighterInfo = FindChildObject("pan_fighter_info");
        m_txtLevelNow = Scene.FindChildObject(m_panFighterInfo, "txt_level").GetComponent<Text>();
        m_txtLevelNew = Scene.FindChildObject(m_panFighterInfo, "txt_level_new").GetComponent<Text>();
        m_sliderExp = Scene.FindChildObject(m_panFighterInfo, "slider_exp").GetComponent<Slider>();
        m_txtExp = Scene.FindChildObject(m_panFighterInfo, "txt_exp").GetComponent<Text>();
        m_txtExpNew = Scene.FindChildObject(m_panFighterInfo, "txt_exp_new").GetComponent<Text>();
        m_txtHp = Scene.FindChildObject(m_panFighterInfo, "txt_hp").GetComponent<Text>();
        m_txtHpNew = Scene.FindChildObject(m_panFighterInfo, "txt_hp_new").GetComponent<Text>();
        m_txtEnergy = Scene.FindChildObject(m_panFighterInfo, "txt_energy").GetComponent<Text>();
        m_txtEnergyNew = Scene.FindChildObject(m_panFighterInfo, "txt_energy_new").GetComponent<Text>();
        m_txtAttack = Scene.FindChildObject(m_panFighterInfo, "txt_attack").GetComponent<Text>();
        m_txtAttackNew = Scene.FindChildObject(m_panFighterInfo, "txt_attack_new").GetComponent<Text>();
        m_txtDefence = Scene.FindChildObject(m_panFighterInfo, "txt_defence").GetComponent<Text>();
        m_txtDefenceNew = Scene.FindChildObject(m_panFighterInfo, "txt_defence_new").GetComponent<Text>();

        m_panFuseInfo = FindChildObject("pan_fuse_info");
        m_panFuseGet = Scene.FindChildObject(m_panFuseInfo, "pan_fuse_get");
        m_txtGetMaterialName = Scene.FindChildObject(m_panFuseInfo, "txt_get_material_name").GetComponent<Text>();
        m_txtRefitMetalCount = Scene.FindChildObject(m_panFuseInfo, "txt_refit_metal_count").GetComponent<Text>();

        AddButtonAction(m_btnFuseSpar, OnChooseSpar, true);
        // Both the crystal button and the not-enough panel lead to the same chooser.
        AddButtonAction(m_panFuseSparNotEnough.GetComponent<Button>(), OnChooseSpar, true);
        AddButtonAction("btn_fuse", OnFuse, true);

        AddButtonAction("btn_back", () => {
            SceneManager.Instance.GoBack();
        }, true);

        AddButtonAction("btn_help", () => {
            UIUtils.ShowHelp("help_fuse");
        }, true);

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data) {
        base.Enter(option, data);

        RootObject.transform.SetAsLastSibling();

        SceneManager.Instance.AddSharedScene("TopBlackBg");
        SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");

        // Cleared on every entry so an earlier pick is not kept unless the caller passes
        // "fused_fighter" again.
        m_fusedFighter = null;

        // data may be null. m_fighter is only replaced when a "fighter" key exists, otherwise it
        // keeps its last value.
        if (data != null) {
            if (data.ContainsKey("fighter")) {
                m_fighter = (Fighter)data["fighter"];
            }

            if (data.ContainsKey("fused_fighter")) {
                m_fusedFighter = (Fighter)data["fused_fighter"];
            }
        }

        // A crystal the player already picked survives re-entry; auto-selection runs only while
        // none is set or the one set has run out.
        if (m_fuseSparItem == null || m_fuseSparItem.Count <= 0) {
            AutoChooseFuseType();
        }

        RefreshData();

    }
   
    public override void Exit() {
        m_anim.SetTrigger("out");
    }

    /// <summary>
    /// Prefers type 210013 over 210014. Only null is tested here. Count is checked by the callers
    /// and again by RefreshData, which shows the not-enough panel for an empty item.
    /// </summary>
    void AutoChooseFuseType() {
        PlayerItems items = GameData.Instance.CurrentPlayerData.mPlayerItems;
        Item spar1 = items.GetItemByTypeId("210013");
        Item spar2 = items.GetItemByTypeId("210014");

        if (spar1 != null) {
            m_fuseSparItem = spar1;
        }
        else if (spar2 != null) {
            m_fuseSparItem = spar2;
        }
        else {
            m_fuseSparItem = null;
        }
    }

    /// <summary>
    /// spar must not be null, because its Count is read straight away. An exhausted crystal falls
    /// back to the automatic choice.
    /// </summary>
    public void SetFuseSpar(Item spar) {
        m_fuseSparItem = spar;
        if (m_fuseSparItem.Count <= 0) {
            AutoChooseFuseType();
        }

        RefreshData();
    }

    // 基本信息
    void RefreshData() {
        // Nothing is drawn until a main fighter is set.
        if (m_fighter == null) return;


        // 曜石數量
        if (m_fuseSparItem == null || m_fuseSparItem.Count <= 0) {
            m_panFuseSparNotEnough.SetActive(true);
            m_btnFuseSpar.gameObject.SetActive(false);
        }
        else {
            m_panFuseSparNotEnough.SetActive(false);
            m_btnFuseSpar.gameObject.SetActive(true);
            m_imgFuseSparBg.sprite = UIUtils.GetItemBgSprite(m_fuseSparItem);
            m_imgFuseSparBg.SetNativeSize();
            m_imgFuseSpar.sprite = UIUtils.GetItemIconSprite(m_fuseSparItem);
            m_imgFuseSpar.SetNativeSize();
            m_txtFuseSpar.text = GameUtils.GetNameByTypeId(m_fuseSparItem.ItemKey);
            // Shows a fixed 1 over the held count. For example, 4 held shows "1/4".
            m_txtFuseSparNum.text = "1/" + m_fuseSparItem.Count;
        }

        // 主選手
        m_fighterButtonObj.RefreshData(m_fighter);

        // 副選手
        FillFusedFighterInfo();

        // 選手資訊
        m_txtLevelNow.text = "<size=\"12\">Lv .</size>" + m_fighter.Level;

        // These show the current state. FillPreviewData may overwrite the slider with the
        // predicted progress.
        m_sliderExp.value = m_fighter.GetExpPercent();
        m_txtExp.text = m_fighter.ExpInCurrentLevel + " / " + m_fighter.GetNextLevelNeedExp();
        m_txtHp.text = "" + m_fighter.Hp;
        m_txtEnergy.text = "" + m_fighter.Energy;
        m_txtAttack.text = "" + m_fighter.Attack;
        m_txtDefence.text = "" + m_fighter.Defence;

        FillPreviewData();
    }

    /// <summary>
    /// Shows either the fused fighter's cell or the choose button. Both get the same action, which
    /// opens FuseList with the main fighter as "dest_fighter".
    /// </summary>
    void FillFusedFighterInfo() {
        if (m_fusedFighter != null) {
            m_fusedFighterButtonRoot.SetActive(true);
            m_panBtnChooseFuse.SetActive(false);
            m_fusedFighterButtonObj.RefreshData(m_fusedFighter);
        }
        else {
            m_panBtnChooseFuse.SetActive(true);
            m_fusedFighterButtonRoot.SetActive(false);
        }
        
        // The lambda reads m_fighter when clicked, not when it is built.
        UnityAction onChooseFusedFighter = () => {
            Dictionary<string, object> userData = new Dictionary<string, object>();
            userData["dest_fighter"] = m_fighter;
            SceneManager.Instance.ChangeToScene("FuseList", null, userData);
        };

        Scene.AddButtonAction(m_btnChooseFusedFighter, onChooseFusedFighter, true);

        m_fusedFighterButtonObj.SetButtonAction(onChooseFusedFighter);
    }

    /// <summary>
    /// Predicts the outcome without changing the fighter: it adds the fused fighter's total Exp to
    /// the main fighter's exp within its current level and walks up levels.
    /// </summary>
    void FillPreviewData() {
        if (m_fusedFighter != null) {

            int level = m_fighter.Level;
            // For example, level 5 with 30 exp, fused Exp 100, and 80 needed at level 5 and 90 at
            // level 6. 130 ≥ 80 leaves 50 at level 6. Then 50 < 90 stops the loop, showing Lv 6
            // and "50 / 90".
            long currentExp = m_fighter.ExpInCurrentLevel + m_fusedFighter.Exp;
            long levelUpExp = m_fighter.GetLevelUpNeedExp(level);

            while (currentExp >= levelUpExp) {
                currentExp -= levelUpExp;
                level += 1;
                levelUpExp = m_fighter.GetLevelUpNeedExp(level);
            }

            m_txtLevelNew.gameObject.SetActive(true);
            m_txtLevelNew.text = "<size=\"12\">Lv .</size>" + level;

            // The slider shows the predicted progress within the predicted level.
            m_sliderExp.value = (float)currentExp / (float)m_fighter.GetLevelUpNeedExp(level);
            m_txtExpNew.gameObject.SetActive(true);
            m_txtExpNew.text =  currentExp + " / " + m_fighter.GetLevelUpNeedExp(level);

            int hp = 0;
            int energy = 0;
            int attack = 0;
            int defence = 0;
            // Returns the stat gains for reaching level. These are added to the current stats to
            // give the "new" column.
            m_fighter.GetNewLevelAttributesAdd(level, out hp, out energy, out attack, out defence);

            m_txtHpNew.gameObject.SetActive(true);
            m_txtHpNew.text = "" + (m_fighter.Hp + hp);
            m_txtEnergyNew.gameObject.SetActive(true);
            m_txtEnergyNew.text = "" + (m_fighter.Energy + energy);
            m_txtAttackNew.gameObject.SetActive(true);
            m_txtAttackNew.text = "" + (m_fighter.Attack + attack);
            m_txtDefenceNew.gameObject.SetActive(true);
            m_txtDefenceNew.text = "" + (m_fighter.Defence + defence);

            
            // 可取得
            m_panFuseGet.SetActive(true);
            int fusedFighterRating = (int)m_fusedFighter.StaticData["rating"];
            // Multiplier for returned materials. It is 1 without a crystal, otherwise the
            // crystal's "param" divided by 100. For example, a param of 50 gives 0.5.
            float bg =  1f;
            if (m_fuseSparItem != null && m_fuseSparItem.Count > 0) {
                bg = (int)m_fuseSparItem.StaticData["param"] / 100f;
            }
            
            // Base materials are the collection need for the fused fighter's rating plus those
            // spent on its advances, then scaled and rounded. For example, (10 + 6) × 0.5 gives 8.
            int getMaterialCount = PlayerFighters.GetMaterialCollectNeedByRating(fusedFighterRating);
            getMaterialCount += PlayerFighters.GetAdvanceUsedMaterialCountByRating(fusedFighterRating, m_fusedFighter.AdvanceTime);
            getMaterialCount = Mathf.RoundToInt(getMaterialCount * bg);
            // The material name takes the rating colour, while the " X n" part is forced to white
            // by a rich-text tag.
            m_txtGetMaterialName.text = m_fusedFighter.GetMaterialName() + "<color=#ffffff> X " + getMaterialCount + "</color>";
            m_txtGetMaterialName.color = UIUtils.GetRatingColor(fusedFighterRating);

            // Returned refit metal is the fused fighter's RefitTime scaled by the same multiplier.
            int getRefitMetalCount = m_fusedFighter.RefitTime;
            getRefitMetalCount = Mathf.RoundToInt(getRefitMetalCount * bg);
            m_txtRefitMetalCount.text = "X " + getRefitMetalCount;
        }
        else {
            // With no fused fighter all "new" texts and the gain panel are hidden. The slider
            // keeps the current value set by RefreshData.
            m_txtLevelNew.gameObject.SetActive(false);
            m_txtExpNew.gameObject.SetActive(false);
            m_txtHpNew.gameObject.SetActive(false);
            m_txtEnergyNew.gameObject.SetActive(false);
            m_txtAttackNew.gameObject.SetActive(false);
            m_txtDefenceNew.gameObject.SetActive(false);

            m_panFuseGet.SetActive(false);
        }
        
    }

    // 選擇擬態 曜石
    void OnChooseSpar() {
        Dictionary<string, object> userData = new Dictionary<string, object>();
        // The current crystal's key is passed as "fuse_spar_type" only when one is selected.
        if (m_fuseSparItem != null) {
            userData["fuse_spar_type"] = m_fuseSparItem.ItemKey;
        }
        SceneManager.Instance.PushScene("FuseChooseSpar", data: userData);
    }

    /// <summary>
    /// The crystal is checked before the fused fighter, so with neither set the player sees the buy
    /// prompt first.
    /// </summary>
    void OnFuse() {
        if (m_fuseSparItem == null || m_fuseSparItem.Count <= 0) {
            // Confirming the prompt returns to HomeScene and changes to BlackmarketBaseScene with
            // "reinit" set to 1.
            UIUtils.ShowMessageBoxTwoButton(TextData.Instance["fuse_spar_if_buy"], () => {
                Dictionary<string, object> data = new Dictionary<string, object>();
                data["reinit"] = 1;
                SceneManager.Instance.BackToAndChangeToScene("HomeScene", "BlackmarketBaseScene", data: data);
            });

            return;
        }

        if (m_fusedFighter == null) {
            UIUtils.ShowMessageBox(TextData.Instance["pls_choose_fuse_fighter"]);
            return;
        }

        // The flag sent to the server is 1 only for type 210013 and 0 for any other crystal.
        int isUseMetal = 0;
        if (m_fuseSparItem.ItemKey == "210013") {
            isUseMetal = 1;
        }

        // UpdateAll runs before Count is read so that any count change that call applies is seen.
        // m_fusedFighter is cleared before RefreshData, so the preview hides and the choose button
        // returns.
        HttpManager.SuccessHandler callback = (JsonData data) => {
            GameData.Instance.CurrentPlayerData.UpdateAll(data);

            m_fusedFighter = null;
            if (m_fuseSparItem.Count <= 0) {
                AutoChooseFuseType();
            }
            RefreshData();

            Dictionary<string, object> userData = new Dictionary<string, object>();
            userData["fighter"] = m_fighter;
            // FuseComplete receives only the main fighter.
            SceneManager.Instance.PushScene("FuseComplete", data: userData);
        };

        // The request uses the two fighters' ids. All state changes wait for the success callback.
        HttpClient.fuseFighter(m_fighter.Id, m_fusedFighter.Id, isUseMetal, callback);
    }

}
