/*
 * Loads unit data from the server and lets on-screen buttons spawn units and trigger their
 * animations. Start launches two coroutines: one fetches a server list and then chains the
 * encryption-state request into the unit list request, which fills GameDataManager's base unit
 * lists and level formula list; the other ticks every spawned ally while the AI flag is on. OnGUI
 * draws one button per ButtonName value in a row. Load needs the unit list to have arrived first,
 * and Attack spawns one enemy per ally and flips the AI flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UnitTestMenager : MonoBehaviour 
{
	/// <summary>
	/// Allies spawned by Load; the AI loop and the Run, Die and Mess buttons act on these.
	/// </summary>
	private List<BaseUnit> CreateUnit = new List<BaseUnit>();
	/// <summary>
	/// Enemies spawned by Attack; nothing in this class reads them back.
	/// </summary>
	private List<BaseUnit> EnemyUnit = new List<BaseUnit>();
	
	private int NowPage;

	public enum ButtonName
	{
		Load,
		Run,
		Attack,
		Die,
		Mess,
	}
	
	/// <summary>
	/// Flipped by each Attack press; while true, AITest updates every ally each tick.
	/// </summary>
	private bool AIstate;


	public void Start () 
	{
		StartCoroutine(GetServerURL());
		StartCoroutine(AITest());
	}

	//서버 확인
    public IEnumerator GetServerURL()
    {
        // Requests a comma-separated server list; the coroutine resumes once the request has
        // finished.
        WWW www = new WWW("http://203.0.113.10:8011/serverlist_android.txt");

        //응답 대기
        yield return www;
        
        //서버 연결실패
        if (www.error != null)
        {
            // On failure a message box is shown whose OK button quits the application.
            Debug.LogError("Get Login Server URL Fail : " + www.error);
            
            Form_MessageBox fm = MIPopup.Show_MessageBox("네트워크 연결이 불안정합니다.\r\n 서버와의 연결이 종료되었습니다."
           	, "Notice", false, 0, string.Empty, false);

			fm.Button_OK.ButtonClicked += (arg, obj) =>
			{
				Application.Quit();
			};	 
        }
        //서버 연결 성공
        else
        {
            if(Application.isEditor)
            {
                Debug.Log(www.text);
            }
            
            // The text is expected as a status token followed by host entries, e.g.
            // "OK,hostA,hostB".
            string[] list = www.text.Split(',');
            
            //Local Server
            if (list[0].Trim().Equals("OK"))
            {
                // With int arguments Random.Range excludes the upper bound, so rand lies in 1 to
                // Length-1 and never picks the status token at index 0; with three entries it
                // yields 1 or 2.
                int rand = UnityEngine.Random.Range(1, list.Length);
                gConstant.LocalUrl = "http://" + list[rand];
            }
            //Mainternace
            else
            {
                // Any other first entry is shown as a message, and its OK button quits.
                Form_MessageBox fm = MIPopup.Show_MessageBox(list[0], "Notice", false, 0, string.Empty, false);
		        fm.Button_OK.ButtonClicked += (arg, obj) =>
		        {
		            Application.Quit();
		        };
            }
        }
        // Reached on every path, including the failure and message branches, so the encryption
        // request always follows.
        GetEnscypt();
    }

    //암호화 상태를 검사한다.
    private void GetEnscypt()
    {
        //접속에 성공했다면...
        MINetworkUtil.Instance.WebConnect("/Login/GetEncryptState", null, (arg, obj) =>
        {
            // Unit loading continues only if this request succeeds; a failed result ends the chain
            // with no message.
            if (arg.Result)
            {
                JSONObject json = (JSONObject)obj;
                // Both flags are stored before LoadUnitInfo is requested, so that request is
                // issued after they are set.
                GameDataManager.Instance.m_bEncrypt = json.GetField("EncryptSend").b;
                GameDataManager.Instance.m_bDescript = json.GetField("EncryptReceive").b;
                LoadUnitInfo();
            }
        }, false);
    }

    //유닛 정보를 불러온다.
    private void LoadUnitInfo()
    {
        //접속에 성공했다면...
        MINetworkUtil.Instance.WebConnect("/Unit/GetUnitList", null, (arg, obj) =>
        {
            if (arg.Result)
            {
                JSONObject json = (JSONObject)obj;

                //Base Unit
                SetBaseCharacterInfo(json.GetField("UnitList"));

                //Unit Level
                SetUnitLevelFomulaList(json.GetField("UnitLevelFomula"));

				// Logged only after both lists were processed without an exception.
				Debug.Log("Load Compleate");
            }
        }, false);
    }

    //유닛 기본 정보리스트 설정
    private void SetBaseCharacterInfo(JSONObject unitList)
    {
        //기존 리스트 초기화
        for (int i = 0; i < GameDataManager.Instance.BaseUnitInfoList.Length; i++)
        {
            // Each slot list is replaced with a new empty one so a repeated load does not
            // duplicate entries; the array must already hold one slot per SlotType used below.
            GameDataManager.Instance.BaseUnitInfoList[i] = new List<gStruct.BaseUnitInfo>();
        }

        // Numeric fields arrive as JSON numbers and the int casts truncate them.
        for (int i = 0; i < unitList.list.Count; i++)
        {
            gStruct.BaseUnitInfo info = new gStruct.BaseUnitInfo();
            JSONObject ob = (JSONObject)unitList.list[i];

            info.bBoss = ob.GetField("bBoss").b;
            info.bUse = ob.GetField("bUse").b;
            info.iAttackPower = (int)ob.GetField("iAttackPower").n;
            info.iAttackRange = (int)ob.GetField("iAttackRange").n;
            info.iAttackSpeed = (int)ob.GetField("iAttackSpeed").n;
            info.iCreatePoint = (int)ob.GetField("iCreatePoint").n;
            info.iDefencePower = (int)ob.GetField("iDefencePower").n;
            info.iHealthPoint = (int)ob.GetField("iHealthPoint").n;
            info.iMaxLevel = (int)ob.GetField("iMaxLevel").n;
            info.iMaxMaterial = (int)ob.GetField("iMaxMaterial").n;
            info.iMoveSpeed = (int)ob.GetField("iMoveSpeed").n;
            info.iSlotPoint = (int)ob.GetField("iSlotPoint").n;
            info.sGrade = (int)ob.GetField("sGrade").n;
            info.sDescription = ob.GetField("sDescription").str;
            info.sImageURL = ob.GetField("sImageURL").str;
            info.sSlotTypeString = ob.GetField("sSlotTypeString").str;
            info.sUnitName = ob.GetField("sUnitName").str;
            info.sUnitNo = ob.GetField("sUnitNo").str;
            info.sVersion = ob.GetField("sVersion").str;

            // Units are bucketed by slot type string; an empty or unrecognised string goes to the
            // NONE list.
            switch (info.sSlotTypeString)
            {
                case "SWORD":
                    GameDataManager.Instance.BaseUnitInfoList[(int)BaseUnit.SlotType.SWORD].Add(info);
                    break;
                case "HAMMER":
                    GameDataManager.Instance.BaseUnitInfoList[(int)BaseUnit.SlotType.HAMMER].Add(info);
                    break;
                case "SPEAR":
                    GameDataManager.Instance.BaseUnitInfoList[(int)BaseUnit.SlotType.SPEAR].Add(info);
                    break;
                case "BOW":
                    GameDataManager.Instance.BaseUnitInfoList[(int)BaseUnit.SlotType.BOW].Add(info);
                    break;
                case "MAGIC":
                    GameDataManager.Instance.BaseUnitInfoList[(int)BaseUnit.SlotType.MAGIC].Add(info);
                    break;
                default:
                    GameDataManager.Instance.BaseUnitInfoList[(int)BaseUnit.SlotType.NONE].Add(info);
                    break;
            }
        }
    }

    //유닛 레벨 함수식 리스트 설정
    private void SetUnitLevelFomulaList(JSONObject unitLevelFomula)
    {
        // Unlike the base unit lists, this list is appended to without clearing, so a second load
        // adds a second set of formulas.
        for (int i = 0; i < unitLevelFomula.list.Count; i++)
        {
            JSONObject ob = (JSONObject)unitLevelFomula.list[i];

            gStruct.UnitLevelFomula info = new gStruct.UnitLevelFomula();

            info.iAttackPower   = (int)ob.GetField("iAttackPower").n;
            info.iAttackRange   = (int)ob.GetField("iAttackRange").n;
            info.iAttackSpeed   = (int)ob.GetField("iAttackSpeed").n;
            info.iDefencePower  = (int)ob.GetField("iDefencePower").n;
            info.iHealthPoint   = (int)ob.GetField("iHealthPoint").n;
            info.iMoveSpeed     = (int)ob.GetField("iMoveSpeed").n;
            info.sSlotType      = ob.GetField("sSlotType").str;

            GameDataManager.Instance.UnitLevelFomulaList.Add(info);
        }
    }

    //유닛들이 움직일수 있게끔 동적 루틴
    private IEnumerator AITest()
    {
        while(true)
        {
            // Waits the shared minimum frame delay between ticks; the loop runs as long as the
            // coroutine lives.
            yield return gConstant.FrameMinmumDelayTimeWait;

            if(AIstate)
            {
                for(int i = 0; i < CreateUnit.Count; ++i)
                {
                    CreateUnit[i].UpdateCorutine();
                }
            }
        }
    }

    public void OnGUI()
    {
		// Buttons follow enum order, each 50 px wide at x = index * 50 and y 700; e.g. Attack,
		// index 2, spans x 100 to 150.
		Array Evalues = Enum.GetValues(typeof(ButtonName));
		for(int i = 0; i < Evalues.Length; ++i )
		{                  
			int width = 50;
			if(GUI.Button(new Rect(i * width, 700 ,width,width) , Evalues.GetValue(i).ToString() ))
			{
				switch((ButtonName)Evalues.GetValue(i))
				{
					case ButtonName.Load:
					    // j stays 0, so only the entries of BaseUnitInfoList[0] are spawned, with
					    // k walking them.
					    for(int j = 0,  k = 0; k < GameDataManager.Instance.BaseUnitInfoList[j].Count; k++)
					    {
					        UnityEngine.Object cc = Resources.Load("Unit/"+GameDataManager.Instance.BaseUnitInfoList[j][k].sUnitNo);
					        // An entry with no prefab under Unit/ is skipped but still uses its
					        // row index, leaving a gap.
					        if(cc != null)
					        {
					            GameObject go = Instantiate(cc) as GameObject;
					            go.transform.parent = GameDataManager.Instance.m_cDefenceControl.GetUnitRoot;
					            BaseUnit baseUnit = go.GetComponent<BaseUnit>();
					            GameDataManager.Instance.m_cDefenceControl.InitPosition(baseUnit,DefenceGameControl.BaseCamp.Ally,"Ally");
					            // Rows stack downward 50 px apart and step back 10 in z, e.g. the
					            // entry at k = 2 sits at (-300, 400, -20).
					            baseUnit.transform.localPosition = new  Vector3(-300,500 - k * 50,-k*10);
					            // Stats are computed for level 1 through gFunction.CalcEnemyLevel.
					            baseUnit.SetStatus(gFunction.CalcEnemyLevel(GameDataManager.Instance.BaseUnitInfoList[j][k].sUnitNo,1,false));
					            CreateUnit.Add(baseUnit);
					            baseUnit.SetAlive(true);
					        }
					    }
					    break;
					
					case ButtonName.Run:
					    for(int i1 = 0 ; i1 < CreateUnit.Count; i1++)
					    {
					        // Sends the ALIVE trigger to every ally's animation script.
					        CreateUnit[i1].GetAnimationScripts.MecanimOnTrigger(BaseUnit.MecanimState.ALIVE);
					    }
					    break;
					
					case ButtonName.Attack:
					    for(int i2 = 0 ; i2 < CreateUnit.Count; i2++)
					    {
					        // One enemy of the fixed code per ally, at x 0 with the same 50 px row
					        // spacing; each press adds another full set.
					        GameObject go = Instantiate(Resources.Load("Unit/UE000001")) as GameObject;
					        go.transform.parent = GameDataManager.Instance.m_cDefenceControl.GetUnitRoot;
					        BaseUnit baseUnit = go.GetComponent<BaseUnit>();
					        GameDataManager.Instance.m_cDefenceControl.InitPosition(baseUnit,DefenceGameControl.BaseCamp.Enemy,"Enemy");
					        baseUnit.SetStatus(gFunction.CalcEnemyLevel("UE000001",1,false));
					        baseUnit.transform.localPosition = new  Vector3(0,500 - i2 * 50 ,0);
					        baseUnit.SetAlive(true);
					        EnemyUnit.Add(baseUnit);
					    }
						// The flag flips on every press, so a second Attack turns the update loop
						// off while both sets of enemies remain.
						AIstate = !AIstate;
					    break;
					
					case ButtonName.Die:
					    for(int i2 = 0 ; i2 < CreateUnit.Count; i2++)
					    {
					        CreateUnit[i2].GetAnimationScripts.MecanimOnTrigger(BaseUnit.MecanimState.DEATH);
					    }
					    break;
					
					case ButtonName.Mess:
					{
					    for(int i1 = 0 ; i1 < CreateUnit.Count; i1++)
					    {
					        CreateUnit[i1].GetAnimationScripts.MecanimOnTrigger(BaseUnit.MecanimState.MESS);
					    }
					}
					break;
				}
			}
		}
    }
}
