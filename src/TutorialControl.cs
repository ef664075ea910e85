/*
 * Runs one paged tutorial overlay whose number is taken from the GameObject name. Start brings the
 * panel to the front, fills the page labels, chains each page's click to show the next page and
 * sets Time.timeScale for this tutorial. The last page's click restores normal speed, appends the
 * tutorial to the user's sCustomString, runs the game action tied to that number in SetLastButton,
 * and then closes. While the overlay exists, TWGiftManager.TutorialShow is held true.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialControl : Form_Base {
	
	private Transform m_Dommy;
	private BoxCollider m_DommyCollider;
	private List<MIButton> m_TutorialPageList;
	/// <summary>
	/// Parsed from the GameObject name; it selects the label keys, the final action and the time
	/// scale.
	/// </summary>
	private int m_iTutorialNumber;
	/// <summary>
	/// Gate for Close; set only by CheckTutorial when the last page is clicked.
	/// </summary>
	private bool m_bFinished; 
	
	public void Start(){
		if(GameDataManager.Instance.m_cNowOpenSceneControl){
			GameDataManager.Instance.m_cNowOpenSceneControl.ActiveLoadingBox(false);
		}
		
		UIPanel panel = this.gameObject.GetComponent<UIPanel>();
		// Depth and sorting order 5000 put the overlay above the other panels.
		panel.depth = 5000;
		panel.sortingOrder = 5000;
		
		// The name from character 9 onward must be an integer, or int.Parse throws.
		m_iTutorialNumber = int.Parse(gameObject.name.Substring(9));
		
		m_TutorialPageList = new List<MIButton>();
		SetLabelLanguage();
		Transform pageTrans = transform.FindChild("Pages");
		SetSubPanelDepth(pageTrans.gameObject , 1);
		// Pages are looked up as Page_0 up to the child count minus one, so the children must be
		// named in that sequence with no gaps.
		for(int i=0;i<pageTrans.childCount;i++){
			m_TutorialPageList.Add(pageTrans.transform.FindChild("Page_"+i).GetComponent<MIButton>());
		}
		
		for(int i=0;i<m_TutorialPageList.Count;i++){
			// Copies i into a local so each closure keeps its own page index rather than sharing
			// the loop variable.
			int index = i;
			m_TutorialPageList[i].ButtonClicked += (PritaDor.ButtonClickEventArgs arg , System.Object obj)=>{
					if(index < m_TutorialPageList.Count-1){
						m_TutorialPageList[index].gameObject.SetActive(false);
						m_TutorialPageList[index+1].gameObject.SetActive(true);
						arg.Button.ClickFinish();
					}else{
						// Restores normal speed before finishing, because CheckTimeScale may have
						// paused the game.
						Time.timeScale = 1;
						SetServer(m_TutorialPageList[index]);
					}
			};
		}
		CheckTimeScale(gameObject.name);
		// Only page 0 is activated here; each later page is shown by the previous page's click.
		m_TutorialPageList[0].gameObject.SetActive(true);
	}
	
	private void SetLabelLanguage(){
		LanguageManager mgr = GameDataManager.Instance.m_LanguageControl;
		Transform pageTrans = transform.FindChild("Pages");
		for(int i=0;i<pageTrans.childCount;i++){
			// Keys follow "Tutorial{number}_{page}", for example tutorial 2 page 3 reads
			// "Tutorial2_3".
			GetLabel("Pages/Page_"+i.ToString()+"/Label").text = mgr.XMLGetText("Tutorial"+m_iTutorialNumber+"_"+i.ToString());
			GetLabel("Pages/Page_"+i.ToString()+"/lb_Next").text = mgr.XMLGetText("Tutorial_Next");
			if(m_iTutorialNumber == 0 && i == 6)
			{
				GetLabel("Pages/Page_6/Dommy/Label").text = mgr.XMLGetText("Form_Main5");
			}
		}
	}
	
	private void SetServer(MIButton btn){
		CheckTutorial(btn);
	}
		
	private void SetLastButton(){
		// Runs the game step that continues after this tutorial. Numbers without a case, such as
		// 3, do nothing here.
		switch(m_iTutorialNumber){
		case 0:
				Form_Main form_Main = (GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl).MainFormInstance;
				form_Main.TutoUnitButtonClick();
			break;			
		case 1:
				Form_StageItem form_stageitem1 = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.StageItem) as Form_StageItem;
				form_stageitem1.SetStageNumber(1);
			break;
		case 2:
				Form_StageItem form_stageitem2 = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.StageItem) as Form_StageItem;
				form_stageitem2.StartPlayStage(4,"","","0","0");
			break;
		case 4:
				Form_Unit form_Unit = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.Unit) as Form_Unit;
				form_Unit.TutobuttonClicked();
			break;
		case 5:
				Form_UnitListView form_Unit_ListView =  GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.UnitListView) as Form_UnitListView;
				form_Unit_ListView.OpenTutoFirstUnit();
			break;
		case 6:
				Form_UnitInfo form_Unit_Info = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.UnitInfo) as Form_UnitInfo;
				form_Unit_Info.SetTutoSelect();
				form_Unit_Info.Close();
				Form_UnitListView form_UnitListView = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.UnitListView) as Form_UnitListView;
				form_UnitListView.Close();
				// Tutorial 6 closes the unit info and list forms and then calls CheckTutorial for
				// 7.
				gFunction.CheckTutorial(7,-1,-1);
			break;
		case 7:
				gFunction.FinishTutorial();
				Form_Unit form_Unit_Asset = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.Unit) as Form_Unit;
				form_Unit_Asset.Close();
			break;
		case 8:
				Form_Main form_Main_RunningMan = (GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl).MainFormInstance;
				form_Main_RunningMan.MoveCharacter(new EventDelegate(
					()=>{
						GameDataManager.Instance.m_bMoveCharacter = false;
						form_Main_RunningMan.SetMainButtons(false,false);
						form_Main_RunningMan.GetMyStageInfo();
					}
				));
			break;
			
		case 100:
				Form_StageItem form_stageitem_Auto = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.StageItem) as Form_StageItem;
				form_stageitem_Auto.SetStageNumber(2);
			break;
		case 101:
				Form_StageItem form_stageitem_Auto1 = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.StageItem) as Form_StageItem;
				form_stageitem_Auto1.SetStageNumber(3);
			break;
		case 102:
				Form_StageItem form_stageitem2_Auto = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.StageItem) as Form_StageItem;
				form_stageitem2_Auto.StartPlayStage("","","0","0");
			break;
		case 200:
		case 201:
		case 203:
				TWGiftManager.Instance.StgGuideSpecialBlockBack();
			break;
		case 202:
				GameDataManager.Instance.m_cPuzzleGameControl.CrushAllBlock();
				break;
		}
	}
	
	/// <summary>
	/// Ignored until the last page has been clicked, so early Close calls leave the tutorial open.
	/// Without a current scene control it only deactivates the object.
	/// </summary>
	public override void Close(){		
		if(m_bFinished){
		
			TWGiftManager.TutorialShow = false;
			if(GameDataManager.Instance.m_cNowOpenSceneControl != null){
				base.Close ();
			}else{
				gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Re-asserts the flag every frame in case other code clears it while the tutorial is alive.
	/// </summary>
	void Update(){
		if(TWGiftManager.TutorialShow == false)
			TWGiftManager.TutorialShow = true;
			
	}
	
	void OnDestroy(){
		if(TWGiftManager.TutorialShow)
			TWGiftManager.TutorialShow = false;	
	}
	
	/// <summary>
	/// Appends "Tuto_{number}/" to the stored custom string to record completion before running the
	/// final action. m_bFinished must be set before Close, or Close does nothing.
	/// </summary>
	private void CheckTutorial(MIButton btn){
		MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo("sCustomString", GameDataManager.Instance.UserInfo.sCustomString+"Tuto_"+m_iTutorialNumber+"/");
		SetLastButton();
		btn.ClickFinish();
		
		m_bFinished = true;
		Close();
	}
	
	/// <summary>
	/// Tutorials 1, 100 and 101 run at normal speed; every other number pauses the game with
	/// timeScale 0.
	/// </summary>
	private void CheckTimeScale(string tutorialName){
		int index = int.Parse(tutorialName.Substring(9));
		if(index == 1 || index == 100 || index == 101){
			Time.timeScale = 1;	
		}else{
			Time.timeScale = 0;	
		}
	}
	
	/// <summary>
	/// Moves page 0's Dommy child and centres page 0's box collider on the same local position. If
	/// Dommy is missing, neither is changed.
	/// </summary>
	public void SetDommyPosition(Vector3 position){
		Transform pageTrans = transform.FindChild("Pages");
		m_Dommy = pageTrans.FindChild("Page_0/Dommy");
		m_DommyCollider = pageTrans.FindChild("Page_0").GetComponent<BoxCollider>();
		if(m_Dommy){
			m_Dommy.transform.localPosition = position;
			if(m_DommyCollider){
				m_DommyCollider.center = position;
			}
		}
	}
}
