/*
 * Drives the slot upgrade panel for one slot type. Start finds and wires the UI children once,
 * guarded by m_bInit. Init then reads the slot's current level row and next level row from the
 * element's level table, and fills in the stat comparison, success chance, gold cost and up to
 * three material requirements, setting m_bNotReady when any material is short. Pressing upgrade
 * runs the gold check and the local database upgrade, and then a coroutine animates a slider and
 * snapshots the stat panel before Init refreshes it. It then shows success or failure until the
 * check button dismisses the result overlay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Form_SlotUpgrade : Form_Base { 
	private MIButton bt_Close;
	private MIButton bt_Upgrade;
	private MIButton bt_ResultCheck;
	private MIButton bt_Info;
	/// <summary>
	/// Set on the first Start so the lookups and event hookups run only once, even when Init calls
	/// Start itself.
	/// </summary>
	private bool m_bInit;
	/// <summary>
	/// True when Init found at least one material with fewer items in inventory than needed; the
	/// upgrade button then shows a notice instead of upgrading.
	/// </summary>
	private bool m_bNotReady;
	/// <summary>
	/// Slot type string passed to Init, reused by the upgrade call and by the result coroutine to
	/// re-run Init.
	/// </summary>
	private string m_MyType;
	
	private Form_UnitListView m_UnitListViewForm;
	private GameObject m_gRightInfo;
	private GameObject m_gResult;
	private GameObject m_gSuccess;
	private GameObject m_gFail;
	private GameObject m_gResultInfo;
	/// <summary>
	/// Clone of m_gRightInfo made for each upgrade result; the check button destroys it.
	/// </summary>
	private GameObject m_gResultPopup;
	private GameObject m_gInformation;
	private GameObject m_gMaterialTab;
	
	private UILabel lb_Level;
	private UILabel lb_SlotName;
	private UILabel lb_Percent;
	private UILabel lb_Result;
	private UILabel lb_ItemName;
	private UILabel lb_ItemInfo;
	private UISprite sp_Slot;
	private UISprite sp_ResultSlot;
	private UISprite sp_ResultEffect;
	private UISprite sp_ResultCircle;
	private UISlider m_ResultSlider;

	private List<UILabel> lb_Stat = new List<UILabel>();
	private List<UILabel> lb_Before = new List<UILabel>();
	private List<UILabel> lb_After = new List<UILabel>();
	/// <summary>
	/// Three material slots in display order; materials fill them from index 0 with no gaps.
	/// </summary>
	private List<Item> m_ItemList = new List<Item>();
	private List<UISprite> sp_Arrow = new List<UISprite>();
	
	private UILabel lb_DamageBefore;
	private UILabel lb_DamageAfter;
	/// <summary>
	/// Gold cost of the next level, copied from the next level row in Init and passed to the gold
	/// check and the upgrade call.
	/// </summary>
	private int m_iNeedGold;
	/// <summary>
	/// Material item info appended by SetStuff and read by the material buttons' press handlers.
	/// </summary>
	private List<gStruct.BaseItemInfo> m_ItemInfoList = new List<gStruct.BaseItemInfo>();
	
	/// <summary>
	/// Groups the sprite, count label and button of one material slot.
	/// </summary>
	private struct Item
	{
		public UILabel lb_Count;
		public UISprite sp_Item;
		public MIButton bt_Item;
	}
	public Form_SlotUpgrade()
	{
	}

	public void Start()
	{
		if (!m_bInit)
		{
            // Shows the form with a bounce-in tween; the labels are localized before the child
            // lookups below.
            StartShowAnimation(false, 0.6f, 0.0f, UITweener.Method.BounceIn);
            InitLabel();

			m_bInit = true;
			
			m_gRightInfo = GetGameObject("SlotInfo/Right_Info");
			m_gResult = GetGameObject("UpgradeResult");
			m_gResultPopup = GetGameObject("UpgradeResult/Result");
			m_gSuccess = GetGameObject("UpgradeResult/Result/Title/lb_Title_Success");
			m_gFail = GetGameObject("UpgradeResult/Result/Title/lb_Title_Fail");
			m_gMaterialTab = GetGameObject("MaterialTab");
			m_gInformation = GetGameObject("Information");
			
			// The information panel (depth 2) draws above the material tab (depth 1) when both are
			// open.
			SetSubPanelDepth(m_gInformation, 2);
			SetSubPanelDepth(m_gMaterialTab, 1);

			m_ResultSlider = transform.FindChild("UpgradeResult/Waiting/Slider").GetComponent<UISlider>();

			bt_Close = GetButton("bt_Close");
			bt_Upgrade = GetButton("bt_Upgrade");
			bt_Info = GetButton("bt_Info");
			bt_ResultCheck = GetButton("UpgradeResult/Result/MessageBox/bt_Check");

			lb_Level = GetLabel("SlotInfo/lb_Level");
			lb_SlotName = GetLabel("SlotInfo/lb_SlotName");
			lb_Percent = GetLabel("MaterialInfo/lb_Percent");
			lb_Result = GetLabel("UpgradeResult/Result/Title/lb_Result");
			lb_ItemInfo = GetLabel("MaterialTab/lb_ItemInfo");
			lb_ItemName = GetLabel("MaterialTab/lb_ItemName");
			
			sp_Slot = GetSprite("SlotInfo/sp_Slot");
			sp_ResultSlot = GetSprite("UpgradeResult/sp_ResultSlot");
			sp_ResultEffect = GetSprite("UpgradeResult/sp_Effect");
			sp_ResultCircle = GetSprite("UpgradeResult/sp_Circle");

			// Builds three material slots and three stat rows from indexed child paths, so i = 1
			// reads "MaterialInfo/MaterialItem_1/sp_Item" and
			// "SlotInfo/Right_Info/Labels_Stat/lb_Stat1".
			for(int i = 0; i < 3; i++)
			{
				Item temp = new Item();
				temp.sp_Item = GetSprite("MaterialInfo/MaterialItem_"+i+"/sp_Item");
				temp.lb_Count = GetLabel("MaterialInfo/MaterialItem_"+i+"/lb_Count");
				temp.bt_Item = GetButton("MaterialInfo/MaterialItem_"+i);
				m_ItemList.Add(temp);
				lb_Stat.Add(GetLabel("SlotInfo/Right_Info/Labels_Stat/lb_Stat"+i));
				lb_Before.Add(GetLabel("SlotInfo/Right_Info/Labels_Before/lb_Before"+i));
				lb_After.Add(GetLabel("SlotInfo/Right_Info/Labels_After/lb_After"+i));
				sp_Arrow.Add(GetSprite("SlotInfo/Right_Info/Sprites_Arrow/sp_Arrow"+i));
			}

			lb_DamageBefore = GetLabel("SlotInfo/Right_Info/Damage/lb_Before");
			lb_DamageAfter  = GetLabel("SlotInfo/Right_Info/Damage/lb_After");

			bt_Close.ButtonClicked += CloseButtonClicked;
			bt_Upgrade.ButtonClicked += (arg, obj) =>
			{
				// Resets the circle tint, which a failed result sets to translucent black.
				sp_ResultCircle.color = Color.white;
				if(m_bNotReady)
				{
					MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_SlotUpgrade18"), "Notice", false, 0, string.Empty, false);
				}else{
				  SlotUpgrade();
				}
				arg.Button.ClickFinish();
			};
			bt_ResultCheck.ButtonClicked += (arg, obj) =>
			{
				// Dismisses the result by destroying the snapshot panel and hiding the overlay,
				// effect and popup; the slider is shown again so the next attempt starts from the
				// waiting view.
				Destroy(m_gResultInfo.gameObject);
				m_gResult.SetActive(false);
				sp_ResultEffect.gameObject.SetActive(false);
				m_gResultPopup.SetActive(false);
				m_ResultSlider.gameObject.SetActive(true);
				arg.Button.ClickFinish();
			};
			bt_Info.ButtonPressed += (arg, obj) =>
			{
				// Uses ButtonPressed rather than ButtonClicked and toggles the information panel
				// on each press.
				m_gInformation.SetActive(!m_gInformation.activeSelf);
				arg.Button.ClickFinish();
			};
		}
	}

    private void InitLabel()
    {
        // Fills the fixed captions from the language table; the keys are looked up once from
        // Start.
        GetLabel("UpgradeResult/Result/MessageBox/bt_Check/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("buttonOk");
        GetLabel("bt_Close/Label").text   = GameDataManager.Instance.m_LanguageControl.XMLGetText("buttonCancel");
        GetLabel("bt_Upgrade/lb_Upgrade") .text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_SlotUpgrade1");
        GetLabel("Information/lb_Info").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_SlotUpgrade2");
        GetLabel("Information/lb_Title").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_SlotUpgrade3");
        GetLabel("lb_Title").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_SlotUpgrade19");
        GetLabel("MaterialInfo/lb_PercentName").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_SlotUpgrade4");
        GetLabel("MaterialInfo/lb_Title").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_SlotUpgrade5");
        GetLabel("SlotInfo/lb_NameLabel").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_SlotUpgrade6");
        GetLabel("UpgradeResult/Result/Title/lb_Title_Fail").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_SlotUpgrade8");
        GetLabel("UpgradeResult/Result/Title/lb_Title_Success").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_SlotUpgrade9");
        GetLabel("UpgradeResult/Waiting/lb_Wait").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_SlotUpgrade10");
        GetLabel("SlotInfo/Right_Info/Damage/lb_Stat").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_SlotUpgrade21");
    }


    public void Init(string type, Form_UnitListView form)
    {
        if (!m_bInit)
        {
            // Init can run before Unity calls Start, so it runs the setup itself; m_bInit stops a
            // second run.
            Start();
        }
        
        m_UnitListViewForm = form;
        // Cleared here because SetStuff only ever sets it, so each refresh judges the materials
        // again.
        m_bNotReady = false;
        m_MyType = type;
        gStruct.SlotInfo info = GameDataManager.Instance.SlotInfoList.Find(obj => obj.sSlotType == type);
        // check is the row for the current level and before is the row for the next level; both
        // come from the table picked by the slot's element.
        gStruct.SlotLevelTable check = GameDataManager.Instance.SlotLevelTableList[(int)gFunction.ReturnElemetal(type)].Find(obj => obj.iSlotEnchantLevel == info.iSlotLevel);
        gStruct.SlotLevelTable before = GameDataManager.Instance.SlotLevelTableList[(int)gFunction.ReturnElemetal(type)].Find(obj => obj.iSlotEnchantLevel == info.iSlotLevel + 1);
        for (int i = 0; i < 3; i++)
        {
            m_ItemList[i].sp_Item.gameObject.SetActive(false);
            m_ItemList[i].lb_Count.gameObject.SetActive(false);
        }

        lb_SlotName.text = GetSlotName(info.sSlotType);
        m_iNeedGold = before.iNeedGold;
        // Level 10 or above counts as maxed: all three stat columns use the current row, the after
        // column reads MAX, and the upgrade button is disabled.
        if ( 10 <= check.iSlotEnchantLevel)
        {
            SetStat(check, check, check, true);
            lb_Percent.text = "MAX";
            bt_Upgrade.collider.enabled = false;
            bt_Upgrade.Label.text = "MAX";
        }else{
            // At level 0 the next level row decides which stats get a row, while the before values
            // still come from the level 0 row.
            if(check.iSlotEnchantLevel == 0)
            {
                SetStat(before, check, before);
            }
            else
            {
                SetStat(check, check, before);
            }
            // The success chance is hidden above +5, so going from +5 to +6 shows "?%" while +4 to
            // +5 shows the table's chance.
            lb_Percent.text = before.iSlotEnchantLevel > 5 ? "?%" : before.iSuccessChance + "%";
            // The "#,##" format adds thousands separators, so a cost of 15000 shows as "15,000".
            bt_Upgrade.Label.text = before.iNeedGold.ToString("#,##");
            int count = 0;
            // Each call returns the next free slot index, so a missing material leaves no gap and
            // later ones move left.
            count = SetStuff(count, before.sStuffA, before.iNeedCountA);
            count = SetStuff(count, before.sStuffB, before.iNeedCountB);
            count = SetStuff(count, before.sStuffC, before.iNeedCountC);
        }

        lb_Level.text = "+"+check.iSlotEnchantLevel;
        sp_Slot.spriteName = "Block_" + gFunction.ReturnElemetal(info.sSlotType);
        sp_ResultSlot.spriteName = "Block_" + gFunction.ReturnElemetal(m_MyType);
    }

    /// <summary>
    /// Fills material slot count for one material code and returns count + 1, or count unchanged
    /// when the code is null, empty or "NULL" in any case.
    /// </summary>
    private int SetStuff(int count, string stuff, int needcount)
    {
      if (stuff != null && stuff != string.Empty && stuff.ToUpper() != "NULL")
      {
          m_ItemList[count].sp_Item.gameObject.SetActive(true);
          m_ItemList[count].lb_Count.gameObject.SetActive(true);
          m_ItemList[count].sp_Item.spriteName = stuff;
          m_ItemInfoList.Add(GameDataManager.Instance.BaseItemInfoList.Find(obj => obj.sItemCode == stuff));
          // count is captured and incremented below, so count - 1 inside the handler is this
          // slot's index. Each press toggles the material tab, moves it just above the pressed
          // button and shows that material's name and description.
          m_ItemList[count].bt_Item.ButtonPressed += (arg, obj) =>
          {
              m_gMaterialTab.SetActive(!m_gMaterialTab.activeSelf);
              m_gMaterialTab.transform.position = arg.Button.transform.position + new Vector3(0, 0.05f, 0);
              lb_ItemName.text = m_ItemInfoList[count-1].sItemName;
              lb_ItemInfo.text = m_ItemInfoList[count-1].sDescription;
          };
          // An item missing from the inventory counts as zero held.
          int invenCount = 0;
          if (GameDataManager.Instance.InventoryInfoList.Exists(obj => obj.sItemCode == stuff))
          {
              invenCount = GameDataManager.Instance.InventoryInfoList.Find(obj => obj.sItemCode == stuff).iCount;
          }
          if (invenCount >= needcount)
          {
              m_ItemList[count].lb_Count.text = invenCount + "/" + needcount;
          }else{
              // A short count is wrapped in NGUI color tags to show it in red, e.g. 2 held of 5
              // shows "[ff8888]2[-]/5", and the upgrade is blocked.
              m_ItemList[count].lb_Count.text = "[ff8888]" + invenCount + "[-]/" + needcount;
              m_bNotReady = true;
          }
          count++;
      }
      return count;
    }
    /// <summary>
    /// The check row decides which stats appear, before gives the left column and after the right
    /// column, and max replaces the right column and the damage value with MAX.
    /// </summary>
    private void SetStat(gStruct.SlotLevelTable check, gStruct.SlotLevelTable before, gStruct.SlotLevelTable after, bool max = false)
    {
        int count = 0;
        for (int i = 0; i < 3; i++)
        {
            lb_Stat[i].gameObject.SetActive(true);
            lb_Before[i].gameObject.SetActive(true);
            lb_After[i].gameObject.SetActive(true);
            sp_Arrow[i].gameObject.SetActive(true);            
        }
        // Stats go in a fixed order (attack power, range, speed, defence, health, move speed), and
        // only those nonzero in check take a row. If only attack power and health are nonzero,
        // count ends at 2 and row 2 is hidden below.
        count = SetStatLabel(count, check.iAttackPower, GameDataManager.Instance.m_LanguageControl.XMLGetText("Stat1"), before.iAttackPower, after.iAttackPower, max);
        count = SetStatLabel(count, check.iAttackRange, GameDataManager.Instance.m_LanguageControl.XMLGetText("Stat2"), before.iAttackRange, after.iAttackRange, max);
        count = SetStatLabel(count, check.iAttackSpeed, GameDataManager.Instance.m_LanguageControl.XMLGetText("Stat3"), before.iAttackSpeed, after.iAttackSpeed, max);
        count = SetStatLabel(count, check.iDefencePower, GameDataManager.Instance.m_LanguageControl.XMLGetText("Stat4"), before.iDefencePower, after.iDefencePower, max);
        count = SetStatLabel(count, check.iHealthPoint, GameDataManager.Instance.m_LanguageControl.XMLGetText("Stat5"), before.iHealthPoint, after.iHealthPoint, max);
        count = SetStatLabel(count, check.iMoveSpeed, GameDataManager.Instance.m_LanguageControl.XMLGetText("Stat6"), before.iMoveSpeed, after.iMoveSpeed, max);

        if (count < 3)
        {
            for (; count < 3; count++)
            {
                lb_Stat[count].gameObject.SetActive(false);
                lb_Before[count].gameObject.SetActive(false);
                lb_After[count].gameObject.SetActive(false);
                sp_Arrow[count].gameObject.SetActive(false);
            }
        }
        
        lb_DamageBefore.text  = before.iSlotPower.ToString();
        lb_DamageAfter.text   = max ? "MAX" : after.iSlotPower.ToString();
    }
    /// <summary>
    /// Writes one stat row with values suffixed by "%" and returns the next row index; a zero check
    /// value writes nothing and leaves count unchanged.
    /// </summary>
    private int SetStatLabel(int count, int check, string stat, int before, int after, bool max)
    {
        if( check != 0)
        {
            lb_Stat[count].text = stat;
            lb_Before[count].text = before + "%";
            if (max)
            {
                lb_After[count].text = "MAX";
            }else{
                lb_After[count].text = after + "%";
            }
            
            count++;
        }
        return count;
    }
    private string GetSlotName(string type)
    {
        // Any type not in the switch returns an empty name.
        string temp = string.Empty;
        switch (type)
        {
            case "BOW": 
                temp =GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_SlotUpgrade13");
                break;
            case "SWORD": 
                temp = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_SlotUpgrade14");
                break;
            case "SPEAR": 
                temp = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_SlotUpgrade15");
                break;
            case "MAGIC":
                temp = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_SlotUpgrade16");
                break;
            case "HAMMER":
                temp = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_SlotUpgrade17");
                break;
            default: break;
        }
        return temp;
    }
    

    private void SlotUpgrade()
    {
        // The result overlay opens and the slider restarts from 0 only when the gold check passes.
        if (gFunction.CheckMoneyPakage("GOLD", m_iNeedGold, true))
        {
            m_gResult.gameObject.SetActive(true);
            m_ResultSlider.value = 0;
            SlotUpgradeFromSL(m_MyType, m_iNeedGold);
        }
    }

    IEnumerator SetResultAnimation(JSONObject json)
    {
        yield return StartCoroutine(gFunction.SliderAnimation(m_ResultSlider, 0f, 1f, 0));

        m_gResultInfo = Instantiate(m_gRightInfo) as GameObject;
        Transform ts = m_gResultInfo.transform;
        ts.parent = m_gResult.transform;
        ts.localScale = Vector3.one;
        ts.localPosition = new Vector3(-110f, -370f, 0f);
        m_gResultInfo.AddComponent<UIPanel>();
        SetSubPanelDepth(m_gResultInfo, 1);

        Init(m_MyType, m_UnitListViewForm);
        m_UnitListViewForm.RefreshSlotInfo();

        bool EnchantSuccess = json.GetField("EnchantSuccess").b;
        m_gResultPopup.SetActive(true);
        m_ResultSlider.gameObject.SetActive(false);
        m_gSuccess.gameObject.SetActive(EnchantSuccess);
        m_gFail.gameObject.SetActive(!EnchantSuccess);
        gStruct.SlotInfo info = GameDataManager.Instance.SlotInfoList.Find(ob => ob.sSlotType == m_MyType);

        if (!EnchantSuccess)
        {
            lb_Result.text = "+" + (info.iSlotLevel + 1) + " " + GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_SlotUpgrade11");
            Destroy(m_gResultInfo.transform.FindChild("Sprites_Arrow").gameObject);
            Destroy(m_gResultInfo.transform.FindChild("Labels_After").gameObject);
            Destroy(m_gResultInfo.transform.FindChild("Damage").gameObject);
            sp_ResultCircle.color = new Color32(000,000,000,200);
            m_gResultInfo.transform.FindChild("Labels_Before").localPosition = new Vector3(225f, 120f, 0f);
        }else{
            lb_Result.text = "+" + (info.iSlotLevel) + " " + GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_SlotUpgrade12");
            sp_ResultEffect.gameObject.SetActive(true);    
        }
    }
    public override void Close()
    {
        // Close does nothing while the result overlay is up; the check button has to hide it
        // first.
        if(!m_gResult.activeSelf)
        {
            base.Close();
        }
    }

    // 슬롯 강화 로컬 db
    void SlotUpgradeFromSL(string slotType, int needMoney)
    {
        // The upgrade call reports through its ref arguments whether the enchant succeeded. The
        // result animation starts only when the call returns true, after main info is refreshed.
        bool bEnchantSuccess = false;
        int iEnchant = 0;
        bool mySlotUpgradeResult = MonoSingleton<SLDatabase>.Instance.tbSlot.SlotUpgrade(slotType, needMoney, ref bEnchantSuccess, ref iEnchant);
        if(mySlotUpgradeResult)
        {
            MonoSingleton<SLDatabase>.Instance.SetMainInfo();
            StartCoroutine(SetResultAnimationFromSL(bEnchantSuccess, iEnchant));
        }
    }

    IEnumerator SetResultAnimationFromSL(bool enchantSuccess, int enchantValue)
    {
        // Waits for the slider to fill from 0 to 1 before any result is shown.
        yield return StartCoroutine(gFunction.SliderAnimation(m_ResultSlider, 0f, 1f, 0));

        // The stat panel is cloned before Init refreshes it, so the snapshot keeps the pre-upgrade
        // before/after values. It gets its own UIPanel at depth 1 under the result overlay.
        m_gResultInfo = Instantiate(m_gRightInfo) as GameObject;
        Transform ts = m_gResultInfo.transform;
        ts.parent = m_gResult.transform;
        ts.localScale = Vector3.one;
        ts.localPosition = new Vector3(-110f, -370f, 0f);
        m_gResultInfo.AddComponent<UIPanel>();
        SetSubPanelDepth(m_gResultInfo, 1);

        // Re-reads the slot's level and materials, then refreshes the list view that opened this
        // form.
        Init(m_MyType, m_UnitListViewForm);
        m_UnitListViewForm.RefreshSlotInfo();

        m_gResultPopup.SetActive(true);
        m_ResultSlider.gameObject.SetActive(false);
        m_gSuccess.gameObject.SetActive(enchantSuccess);
        m_gFail.gameObject.SetActive(!enchantSuccess);
        gStruct.SlotInfo info = GameDataManager.Instance.SlotInfoList.Find(ob => ob.sSlotType == m_MyType);

        // The level comes from the refreshed slot info. A fail keeps the level, so from +3 it
        // shows "+4" with the fail text; a success raises it, so "+4" shows with the success text.
        if (!enchantSuccess)
        {
            lb_Result.text = "+" + (info.iSlotLevel + 1) + " " + GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_SlotUpgrade11");
            // On failure the snapshot drops its arrows, after column and damage block, the before
            // column moves into their place, and the circle turns translucent black.
            Destroy(m_gResultInfo.transform.FindChild("Sprites_Arrow").gameObject);
            Destroy(m_gResultInfo.transform.FindChild("Labels_After").gameObject);
            Destroy(m_gResultInfo.transform.FindChild("Damage").gameObject);
            sp_ResultCircle.color = new Color32(000, 000, 000, 200);
            m_gResultInfo.transform.FindChild("Labels_Before").localPosition = new Vector3(225f, 120f, 0f);
        }
        else
        {
            lb_Result.text = "+" + (info.iSlotLevel) + " " + GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_SlotUpgrade12");
            sp_ResultEffect.gameObject.SetActive(true);
        }
    }
}
