/*
 * Drives the ten-slot attendance reward board. Start looks up the widgets, wires the close and
 * reset buttons, builds one Item per slot and then calls Init. Init reads the attendance table in
 * GameDataManager and fills each slot's date, reward, stamp, background and X marker, and it
 * rebinds the info-popup press handlers. The reset button runs ResetAttendance, which shows a
 * confirmation box; on OK, ResetAttendanceTableFromSL spends one "IUSE0009" item or gold, asks
 * SLDatabase to reset the table and then re-runs Init. SetAttendanceInfo is a static entry point
 * that rebuilds the shared table from server JSON.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Form_Attendance : Form_Base {

	/// <summary>
	/// Reward info popup; the slot press handlers toggle it, move it and fill it.
	/// </summary>
	private GameObject m_gInformation;

	private MIButton bt_Close;
	private MIButton bt_Reset;

	private UILabel lb_Count;
	private UILabel lb_Date;
	private UILabel lb_OneCount;
	private UILabel lb_InfoName;
	private UILabel lb_InfoDesc;

	private UISprite sp_Dice;

	private List<Item> m_ItemList;

	/// <summary>
	/// One press handler per slot, indexed by slot (iDay-1). They are kept so that Init can
	/// unsubscribe them before binding new ones when it runs again after a reset.
	/// </summary>
	private PritaDor.MIEventHandler<PritaDor.ButtonClickEventArgs>[] m_PressHandlers = new PritaDor.MIEventHandler<PritaDor.ButtonClickEventArgs>[10];

	/// <summary>
	/// Widget references for one board slot, resolved under "Items/Item_N" in Start.
	/// </summary>
	public struct Item
	{
		public UILabel lb_Count;
		public UILabel lb_Date;
		public UILabel lb_Name;
		public UISprite sp_Bg;
		public UISprite sp_Item;
		public UISprite sp_Mark;
		public UISprite sp_Unit;
		public UISprite sp_X;
		public MIButton bt_Item;
	}

	/// <summary>
	/// Static, so it outlives this form instance: once the stamp animation has played, reopening
	/// the board shows stamps without animating. ResetAttendanceTableFromSL clears it so a fresh
	/// table animates again.
	/// </summary>
	public static bool m_bFirstOpen = false;

	public void Start()
	{
		// OnEnable is called by hand here, ahead of the show animation and the widget lookups.
		OnEnable ();
		StartShowAnimation(false,0.6f,0f,UITweener.Method.BounceIn);

		InitLabel();

		m_gInformation = GetGameObject("Information");

		// Depths are set relative to the form: the modal backdrop goes one below and the info
		// popup one above, so the popup draws over the slots.
		SetSubPanelDepth(gameObject , 300);
		SetSubPanelDepth(gModalBox , -1);
		SetSubPanelDepth(m_gInformation , 1);

		lb_Count = GetLabel ("Info_Bottom/lb_Count");
		lb_Date = GetLabel ("Date/lb_Date");
		lb_InfoName = GetLabel ("Information/lb_ItemName");
		lb_InfoDesc = GetLabel ("Information/lb_ItemInfo");
		lb_OneCount = GetLabel ("Info_Bottom/bt_Reset/lb_OneCount");

		sp_Dice = GetSprite ("Info_Bottom/bt_Reset/Sprite");

		bt_Close = GetButton ("bt_Close");
		bt_Reset = GetButton ("Info_Bottom/bt_Reset");

		bt_Close.ButtonClicked += new PritaDor.MIEventHandler<PritaDor.ButtonClickEventArgs>(CloseButtonClicked);
		// Passes true ("pay with gold") only when the inventory holds zero "IUSE0009"; otherwise
		// that item is spent.
		bt_Reset.ButtonClicked += 
			(PritaDor.ButtonClickEventArgs arg2 , System.Object obj2) =>
		{
			ResetAttendance(GameDataManager.Instance.InventoryInfoList.Find(ob=>ob.sItemCode == "IUSE0009").iCount == 0);
			arg2.Button.ClickFinish ();
		};

		m_ItemList = new List<Item>();
		// Ten slots is a fixed count that matches the size of m_PressHandlers and the 10 used in
		// Init's arithmetic.
		for(int i=0;i<10;i++)
		{
			Item item = new Item();
			
			item.lb_Count = GetLabel ("Items/Item_"+i+"/lb_Count");
			item.lb_Date = GetLabel ("Items/Item_"+i+"/lb_Date");
			item.lb_Name = GetLabel ("Items/Item_"+i+"/lb_Name");
			
			item.sp_Item = GetSprite ("Items/Item_"+i+"/sp_Item");
			item.sp_Bg = GetSprite ("Items/Item_"+i+"/sp_Bg");
			item.sp_Mark = GetSprite ("Items/Item_"+i+"/sp_Mark");
			item.sp_Unit = GetSprite ("Items/Item_"+i+"/sp_Unit");
			item.sp_X = GetSprite ("Items/Item_"+i+"/sp_X");
			
			item.bt_Item = GetButton ("Items/Item_"+i);
			
			m_ItemList.Add(item);
		}

		// Init runs last because it needs every label, sprite and slot reference set above.
		Init();
	}

	private void InitLabel()
	{
		LanguageManager mgr = GameDataManager.Instance.m_LanguageControl;
		GetLabel ("Info_Top/lb_Info_0").text = mgr.XMLGetText ("Attendance1");
		GetLabel ("Info_Top/lb_Info_1").text = mgr.XMLGetText ("Attendance2");

		GetLabel ("Date/lb_Info").text = mgr.XMLGetText ("Attendance4");
		GetLabel ("Date/lb_Day").text = mgr.XMLGetText ("Attendance3");

		GetLabel ("Info_Bottom/bt_Reset/Label").text = mgr.XMLGetText ("Attendance5");
		GetLabel ("Info_Bottom/lb_Info").text = mgr.XMLGetText ("Attendance10");

		// Each slot's stamp and X overlays get the same localized captions.
		for(int i=0;i<10;i++)
		{
			GetLabel ("Items/Item_"+i+"/sp_Mark/Label").text = mgr.XMLGetText ("Form_Attendance1");
			GetLabel ("Items/Item_"+i+"/sp_X/Label").text = mgr.XMLGetText ("Form_Attendance2");
			GetLabel ("Items/Item_"+i+"/sp_X/Label1").text = mgr.XMLGetText ("Form_Attendance3");
		}
	}

	/// <summary>
	/// Redraws the whole board from AttendanceInfo and the inventory. Start calls it once and
	/// ResetAttendanceTableFromSL calls it again after a successful reset.
	/// </summary>
	private void Init()
	{
		int date = gFunction.CalcServerTime (GameDataManager.Instance.UserInfo.dtAttendanceCreated).Day;
		// Example: RemainDay 7 gives day 3, which is shown in lb_Date.
		int day = 10 - GameDataManager.Instance.AttendanceInfo.RemainDay;
		lb_Date.text = day.ToString();

		int stackCnt = 0;

		// Removes the handlers from any earlier Init pass, so a redraw does not stack duplicate
		// popups on a single press.
		for(int i=0;i<m_ItemList.Count;i++)
		{
			if(m_PressHandlers[i] != null){
				m_ItemList[i].bt_Item.ButtonPressed -= m_PressHandlers[i];
				m_PressHandlers[i] = null;
			}
		}

		// A table row is drawn into slot t.iDay-1, not slot i, so iDay must be 1 to 10. Slots with
		// no row are left as they are.
		for(int i=0;i<m_ItemList.Count;i++)
		{
			if(GameDataManager.Instance.AttendanceInfo.UserAttendanceTable.Count > i){
				gStruct.UserAttendanceTable t = GameDataManager.Instance.AttendanceInfo.UserAttendanceTable[i];

				if(t.sType == "ITEM"){
					gStruct.BaseItemInfo itemInfo = GameDataManager.Instance.BaseItemInfoList.Find(obj=>obj.sItemCode==t.sContent);
					m_ItemList[t.iDay-1].lb_Date.text = t.iDay+GameDataManager.Instance.m_LanguageControl.XMLGetText ("Attendance3");
					m_ItemList[t.iDay-1].lb_Count.gameObject.SetActive(true);
					m_ItemList[t.iDay-1].lb_Name.text = itemInfo.sItemName;
					m_ItemList[t.iDay-1].lb_Count.text = "x" + t.iCount;
					m_ItemList[t.iDay-1].sp_Item.gameObject.SetActive(true);
					m_ItemList[t.iDay-1].sp_Unit.gameObject.SetActive(false);
					m_ItemList[t.iDay-1].sp_Item.spriteName = t.sContent;
					// The press handler opens the popup only while the slot's stamp is hidden. It
					// moves the popup to the pressed button and clamps its local x to between -130
					// and 130 so it stays on the board.
					m_PressHandlers[t.iDay-1] = 
						(PritaDor.ButtonClickEventArgs arg , System.Object obj) =>
					{
						if(!m_ItemList[t.iDay-1].sp_Mark.gameObject.activeSelf){
							m_gInformation.SetActive(!m_gInformation.activeSelf);
							Transform infoPos = m_gInformation.transform;
							infoPos.position = arg.Button.transform.position;
							if(infoPos.localPosition.x <= -130)
							{
								infoPos.localPosition = new Vector3(-130,infoPos.localPosition.y,0);
							}
							else if(infoPos.localPosition.x >= 130)
							{
								infoPos.localPosition = new Vector3(130,infoPos.localPosition.y,0);
							}
							lb_InfoName.text = itemInfo.sItemName;
							lb_InfoDesc.text = itemInfo.sDescription;
						}
					};
					m_ItemList[t.iDay-1].bt_Item.ButtonPressed += m_PressHandlers[t.iDay-1];
				}else if(t.sType == "UNIT"){
					gStruct.BaseUnitInfo unitInfo = gFunction.SearchUnitInfo(t.sContent);
					m_ItemList[t.iDay-1].lb_Date.text = t.iDay+GameDataManager.Instance.m_LanguageControl.XMLGetText ("Attendance3");
					m_ItemList[t.iDay-1].lb_Count.gameObject.SetActive(true);
					m_ItemList[t.iDay-1].lb_Name.text = unitInfo.sUnitName;
					m_ItemList[t.iDay-1].lb_Count.text = "x" + t.iCount;
					m_ItemList[t.iDay-1].sp_Item.gameObject.SetActive(false);
					m_ItemList[t.iDay-1].sp_Unit.gameObject.SetActive(true);
					m_ItemList[t.iDay-1].sp_Unit.spriteName = t.sContent;
					// Same popup behaviour as the ITEM branch, but filled with the unit's name and
					// description.
					m_PressHandlers[t.iDay-1] = 
						(PritaDor.ButtonClickEventArgs arg , System.Object obj) =>{
						if(!m_ItemList[t.iDay-1].sp_Mark.gameObject.activeSelf){
							m_gInformation.SetActive(!m_gInformation.activeSelf);
							Transform InfoPos = m_gInformation.transform;
							InfoPos.position = arg.Button.transform.position;
							if(InfoPos.localPosition.x <= -130)
							{
								InfoPos.localPosition = new Vector3(-130,InfoPos.localPosition.y,0);
							}
							else if(InfoPos.localPosition.x >= 130)
							{
								InfoPos.localPosition = new Vector3(130,InfoPos.localPosition.y,0);
							}

							lb_InfoName.text = unitInfo.sUnitName;
							lb_InfoDesc.text = unitInfo.sDescription;
						}
					};
					m_ItemList[t.iDay-1].bt_Item.ButtonPressed += m_PressHandlers[t.iDay-1];
				}else{
					m_ItemList[t.iDay-1].lb_Date.text = t.iDay+GameDataManager.Instance.m_LanguageControl.XMLGetText ("Attendance3");
					m_ItemList[t.iDay-1].lb_Count.gameObject.SetActive(false);
					m_ItemList[t.iDay-1].lb_Name.text = "+" + t.iCount.ToString("#,##");
					m_ItemList[t.iDay-1].sp_Item.gameObject.SetActive(true);
					m_ItemList[t.iDay-1].sp_Unit.gameObject.SetActive(false);
					if(t.sType == "HEART"){
						m_ItemList[t.iDay-1].sp_Item.spriteName = "shop_meat_64";
					}else if(t.sType == "GOLD"){
						m_ItemList[t.iDay-1].sp_Item.spriteName = "shop_gold_64";
					}else if(t.sType == "CASH"){
						m_ItemList[t.iDay-1].sp_Item.spriteName = "shop_diamond_64";
					}
				}

				// The stamp animates for a checked row whose next row is unchecked, which is the
				// latest stamped day, and only if no animation has played yet. The last row has no
				// next row, so it is always shown without animation. This relies on the rows being
				// in day order.
				if(i + 1 < GameDataManager.Instance.AttendanceInfo.UserAttendanceTable.Count){
					if(!GameDataManager.Instance.AttendanceInfo.UserAttendanceTable[i+1].bChecked  && t.bChecked && !m_bFirstOpen){
						m_bFirstOpen = true;
						StartCoroutine(StampAnimation(m_ItemList[t.iDay-1].sp_Mark));
					}else{
						m_ItemList[t.iDay-1].sp_Mark.gameObject.SetActive(t.bChecked);
					}
				}else{
					m_ItemList[t.iDay-1].sp_Mark.gameObject.SetActive(t.bChecked);
				}
				if(t.bChecked)
					stackCnt++;

				// Grade selects the background art, for example iGrade 0 gives "check_bg1".
				m_ItemList[t.iDay-1].sp_Bg.spriteName = "check_bg"+ (t.iGrade+1);
				m_ItemList[t.iDay-1].sp_X.gameObject.SetActive(false);
			}
		}

		// Trace with day 3 and 2 checked rows: unmarkCnt 8, day becomes 2, unattendCnt 6, and the
		// loop shows sp_X on slots 4 to 9. When unattendCnt is 0 or less, the loop starts at 10 or
		// above and shows none.
		int unmarkCnt = 10-stackCnt;
		day--;
		int unattendCnt = unmarkCnt - day;
		for(int i=(10-unattendCnt);i<m_ItemList.Count;i++)
		{
			m_ItemList[i].sp_X.gameObject.SetActive(true);
		}

		int itemCount = GameDataManager.Instance.InventoryInfoList.Find(obj => obj.sItemCode == "IUSE0009").iCount;
		lb_Count.text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Attendance6") + " : " + GameDataManager.Instance.InventoryInfoList.Find(obj => obj.sItemCode == "IUSE0009").iCount;
		// With no "IUSE0009" the reset button shows the gold icon and the configured gold price;
		// otherwise it shows the item icon and "x1".
		sp_Dice.spriteName = (itemCount == 0 ? "shop_gold_64" : "IUSE0009");
		lb_OneCount.text = (itemCount == 0 ? "x"+GameDataManager.Instance.GameConfig.RESET_ATTENDANCETABLE_PRICE : "x1");
	}
	/// <summary>
	/// Delays 0.5 s, then shows the stamp at alpha 0 while its position and scale tweens restart.
	/// After a further 0.5 s it plays the sound and makes the stamp opaque. When the position tween
	/// ends, its parent's position tween is restarted.
	/// </summary>
	private IEnumerator StampAnimation(UISprite sp_Mark)
	{
		yield return new WaitForSeconds(0.5f);

		sp_Mark.gameObject.SetActive(true);
		
		TweenPosition ts_CaracterPos = sp_Mark.gameObject.GetComponent<TweenPosition>();
		ts_CaracterPos.enabled = true;
		ts_CaracterPos.ResetToBeginning();
		ts_CaracterPos.SetOnFinished(new EventDelegate(()=>
			{
				TweenPosition CharacterHatPos = sp_Mark.transform.parent.GetComponent<TweenPosition>();
				CharacterHatPos.enabled = true;
				CharacterHatPos.ResetToBeginning();
			}));

		TweenScale ts_CaracterScale = sp_Mark.gameObject.GetComponent<TweenScale>();
		ts_CaracterScale.enabled = true;
		ts_CaracterScale.ResetToBeginning();
		sp_Mark.alpha=0;

		yield return new WaitForSeconds(0.5f);

		GameDataManager.Instance.m_cSoundControl.StartEffectAudio (SoundControl.PlayAudioName.SFX_50 , false);

		sp_Mark.alpha = 1f;
	}

	/// <summary>
	/// Only asks for confirmation. The message text depends on the payment route, and the work is
	/// done by the OK handler.
	/// </summary>
	private void ResetAttendance(bool cash)
	{
		Dictionary<string, string> param = new Dictionary<string, string>();
		param.Add("method",cash ? "CASH" : "ITEM");

		string text = cash ?GameDataManager.Instance.m_LanguageControl.XMLGetText ("Attendance7") : GameDataManager.Instance.m_LanguageControl.XMLGetText ("Attendance9");
		text += GameDataManager.Instance.m_LanguageControl.XMLGetText ("Attendance8");
		Form_MessageBox coupon = MIPopup.Show_MessageBox (text, "Notice", true);
		coupon.Button_OK.ButtonClicked += 
			(PritaDor.ButtonClickEventArgs arg , System.Object obj2) =>
			{
				// The item route resets directly. The gold route resets only if CheckMoneyPakage
				// approves the configured price.
				if(!cash || gFunction.CheckMoneyPakage ("GOLD",int.Parse(GameDataManager.Instance.GameConfig.RESET_ATTENDANCETABLE_PRICE), true) ){
					ResetAttendanceTableFromSL(cash);
				}
			};
	}

	/// <summary>
	/// Replaces the shared table with server data. RemainDay and every row field are read from
	/// JSON, and rows are appended in JSON order, which Init's next-row stamp check treats as day
	/// order.
	/// </summary>
	public static void SetAttendanceInfo(JSONObject json)
	{

		//우선 초기화
		GameDataManager.Instance.AttendanceInfo.UserAttendanceTable.Clear();

		GameDataManager.Instance.AttendanceInfo.RemainDay = (int)json.GetField("RemainDay").n;
		
		JSONObject ajson = json.GetField("UserAttendanceTable");
		
		for(int i=0; i<ajson.list.Count;i++)
		{
			JSONObject ob = (JSONObject)ajson.list[i];
			
			gStruct.UserAttendanceTable info = new gStruct.UserAttendanceTable();
			
			info.iDay = (int)ob.GetField ("iDay").n;
			info.iCount = (int)ob.GetField ("iCount").n;
			info.iGrade = (int)ob.GetField ("iGrade").n;
			info.sType = ob.GetField ("sType").str;
			info.sContent = ob.GetField ("sContent").str;
			info.bChecked = ob.GetField ("bChecked").b;
			
			GameDataManager.Instance.AttendanceInfo.UserAttendanceTable.Add(info);
		}
	}
	
	/// <summary>
	/// After closing, the PakageChina form opens at most once per m_bFirstCheckSpecial. That needs
	/// tutorial 0 check false, best area at least 5 and CheckPakageChina true. Quest state is
	/// refreshed on every close.
	/// </summary>
	public override void Close ()
	{
		base.Close();
		if(gFunction.CheckTutorial(0,-1,-1)==false && MonoSingleton<SLDatabase>.Instance.tbStage.bestStageRecord.iArea >= 5 && (GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl).MainFormInstance.CheckPakageChina() && GameDataManager.Instance.m_bFirstCheckSpecial)
		{
			GameDataManager.Instance.m_bFirstCheckSpecial = false;
			GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.PakageChina);
		}
		MonoSingleton<SLDatabase>.Instance.tbQuest.SetQuestState();
	}
	
	/// <summary>
	/// The gold or item cost is deducted first, then the reset is requested. Only when that returns
	/// true are the stamp flag cleared, the white effect and message check run, and the board
	/// redrawn.
	/// </summary>
	public void ResetAttendanceTableFromSL(bool useCash)
	{
		if(useCash){
			MonoSingleton<SLDatabase>.Instance.tbUser.HandleGameMoney(false, int.Parse(GameDataManager.Instance.GameConfig.RESET_ATTENDANCETABLE_PRICE));
		}else{
			MonoSingleton<SLDatabase>.Instance.tbInventory.HandleItemInfo("IUSE0009",false,1);
		}
		bool state = MonoSingleton<SLDatabase>.Instance.tbAttendance.ResetAttendance();
		if(state)
		{
			m_bFirstOpen = false;
			GameDataManager.Instance.m_cNowOpenSceneControl.ActiveWhiteEffect(0f , false);
			(GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl).CheckMessage(null);

			Init ();
		}
	}
}
