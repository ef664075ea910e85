/*
 * Plays the box-opening effect and then shows what came out: a unit card with an animated model,
 * an item, gold, food (HEART), keys, or a grid of unit cards for list purchases. Start caches the
 * UI parts once behind m_bInit, and both Init overloads call it first because they can run before
 * Unity calls Start. The shop overload picks the box art from the item code and buys through
 * SLDatabase; the returned code or codes go to SetOpenResult or SetOpenListResult. The other
 * overload takes an already known result and hides the box art. Both result methods reveal the
 * result when sp_Effect's TweenScale finishes, and Close may lead into the elite unit package
 * tutorial.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PritaDor;

public class Form_OpenBox : Form_Base
{
    /// <summary>
    /// Atlases for the unit sprites in list results. SetOpenListResult picks one from the letters
    /// in the unit number.
    /// </summary>
    public UIAtlas at_Base;
    public UIAtlas at_AType;
    public UIAtlas at_BType;
    public UIAtlas at_EType;

    /// <summary>
    /// Chooses which result object and text SetOpenResult fills. KEY reuses the HEART object with a
    /// different sprite.
    /// </summary>
    public enum OpenState
    {
        ITEM = 0,
        GOLD,
        HEART,
        UNIT,
        KEY,
    }

    /// <summary>
    /// Shop item being bought. It is set by the first Init overload and passed to SLDatabase in
    /// BuyShopBoxFromSL.
    /// </summary>
    gStruct.ItemInfo m_MyItemInfo;

    UISprite sp_BoxTop;
    UISprite sp_BoxBottom;
    UISprite sp_Effect;
    UISprite sp_Unit;
    UISprite sp_Type;
    UISprite sp_Item;
    UISprite sp_UnitBg;

    UILabel lb_Unit;
    UILabel lb_Cost;
    UILabel lb_Info;
    UILabel lb_Count;
    UILabel lb_Level;

    GameObject m_gUnitCard;
    GameObject m_gResult;
    GameObject m_gItemBox;
    GameObject m_gGold;
    GameObject m_gHeart;
    GameObject m_gTuto;

    MIButton bt_Close;

    OpenState m_OpenState;

    MultiMark m_MultiMark;


    /// <summary>
    /// Guards the one-time lookups in Start, which can be called from Init and again by Unity.
    /// </summary>
    bool m_bInit = false;
    /// <summary>
    /// True when the purchase returns several unit codes, which sends the result to
    /// SetOpenListResult.
    /// </summary>
    bool m_bList = false;

    public Form_OpenBox()
    {

    }

    public  void Start()
    {
        if (m_bInit == false)
        {
            UIPanel tmp = gameObject.GetComponent<UIPanel>();
            // Depth 250 puts this form above its modal background at 249.
            tmp.depth = 250;
            tmp.sortingOrder = 250;

            tmp = gModalBox.GetComponent<UIPanel>();
            tmp.depth = 249;
            tmp.sortingOrder = 249;

            StartShowAnimation(false, 0.6f);
            m_bInit = true;

            m_gUnitCard = GetGameObject("UnitCard");
            m_gResult = GetGameObject("Result");
            m_gItemBox = GetGameObject("ItemBox");
            m_gGold = GetGameObject("Gold");
            m_gHeart = GetGameObject("Heart");
            m_gTuto = GetGameObject("Result/Tuto");

            sp_BoxTop = GetSprite("Box/sp_BoxTop");
            sp_BoxBottom = GetSprite("Box/sp_BoxBottom");
            sp_Effect = GetSprite("Box/sp_Effect");
            sp_Unit = GetSprite("UnitCard/sp_Unit");
            sp_Type = GetSprite("UnitCard/Slider/Sprite");
            sp_Item = GetSprite("ItemBox/sp_Item");
            sp_UnitBg = GetSprite("UnitCard/Background");
            lb_Cost = GetLabel("UnitCard/lb_Cost");
            lb_Unit = GetLabel("UnitCard/lb_Unit");
            lb_Level = GetLabel("UnitCard/lb_Level");
            lb_Info = GetLabel("Result/lb_Info");
            lb_Count = GetLabel("ItemBox/Label");
            GetLabel("Result/bt_Close/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("buttonOk");

            m_MultiMark = transform.FindChild("UnitCard/MultiMark").GetComponent<MultiMark>();

            bt_Close = GetButton("Result/bt_Close");
            bt_Close.ButtonClicked += CloseButtonClicked;
        }
    }

    public void Init(gStruct.ItemInfo itemInfo , bool list = false)
    {
        if (m_bInit == false) Start();

        m_MyItemInfo = itemInfo;
        m_bList = list;

        // P0000011 is the only listed box that yields an item; the others yield units. Codes not
        // listed here keep the sprites and m_OpenState left from before.
        switch (m_MyItemInfo.sShopItemCode)
        {
            case "P0000011":
                sp_BoxTop.spriteName = "shop_unit_piecebox1";
                sp_BoxBottom.spriteName = "shop_unit_piecebox2";
                m_OpenState = OpenState.ITEM;
                break;
                  
            case "P0000012": //假條碼特色兵箱子
                sp_BoxTop.spriteName = "shop_unit_randombox_normal1";
                sp_BoxBottom.spriteName = "shop_unit_randombox_normal2";
                m_OpenState = OpenState.UNIT;
                break;
                                   
            case "P0000013":
                sp_BoxTop.spriteName = "shop_unit_randombox_premium1";
                sp_BoxBottom.spriteName = "shop_unit_randombox_premium2";
                m_OpenState = OpenState.UNIT;
                break;

            case "P0000014":
                sp_BoxTop.spriteName = "shop_unit_randombox_normal1";
                sp_BoxBottom.spriteName = "shop_unit_randombox_normal2";
                m_OpenState = OpenState.UNIT;
                break;

            case "P0000015":
                sp_BoxTop.spriteName = "shop_unit_randombox_premium1";
                sp_BoxBottom.spriteName = "shop_unit_randombox_premium2";
                m_OpenState = OpenState.UNIT;
                break;

            case "P0000016":
                sp_BoxTop.spriteName = "shop_unit_randombox_special1";
                sp_BoxBottom.spriteName = "shop_unit_randombox_special2";
                m_OpenState = OpenState.UNIT;
                break;

            case "P0000017":
                sp_BoxTop.spriteName = "shop_unit_randombox_special1";
                sp_BoxBottom.spriteName = "shop_unit_randombox_special2";
                m_OpenState = OpenState.UNIT;
                break;
        }
        
        BuyShopBox();
    }

    public void Init(string openType, int resultCount, string resultCode, bool tutorial = false, string itemcode = "")
    {
        if (m_bInit == false) Start();
        // Unknown types leave m_OpenState unchanged, which for a new form is ITEM (enum value 0).
        switch(openType)
        {
            case "BOX_UNIT":
                m_OpenState = OpenState.UNIT;
                break;

            case "BOX_ITEM":
                m_OpenState = OpenState.ITEM;
                break;

            case "USE_ITEM":
                m_OpenState = OpenState.HEART;
                break;

            case "BOX_GOLD":
                m_OpenState = OpenState.GOLD;
                break;
        }
        
        // Item code IUSE0010 overrides any openType and shows the result as keys.
        if (itemcode == "IUSE0010")
        {
            m_OpenState = OpenState.KEY;
        }

       
        // Passing boxOpen false hides the box halves and the circle, so only the result appears.
        SetOpenResult(resultCode, false, resultCount, tutorial);
    }

    void BuyShopBox()
    {
        BuyShopBoxFromSL();
    }
   
    void SetOpenResult(string code, bool boxOpen = true, int count = 0, bool tutorial = false)
    {
        GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_27);
        if (boxOpen == false)
        {
            sp_BoxTop.gameObject.SetActive(false);
            sp_BoxBottom.gameObject.SetActive(false);
            transform.FindChild("sp_Circle").gameObject.SetActive(false);
        }
        // Enabling these tweens starts the box halves' position animation while sp_Effect plays.
        // The finish callback registered on its TweenScale below reveals the result.
        sp_BoxTop.GetComponent<TweenPosition>().enabled = true;
        sp_BoxBottom.GetComponent<TweenPosition>().enabled = true;
        sp_Effect.gameObject.SetActive(true);

        GameObject openResultObject = null;
        // The tutorial hint is shown only for unit results.
        m_gTuto.SetActive(m_OpenState == OpenState.UNIT);

        switch (m_OpenState)
        {
            case OpenState.UNIT:
                openResultObject = m_gUnitCard;
                gStruct.BaseUnitInfo gBaseUnitInfo = gFunction.SearchUnitInfo(code);

                lb_Cost.text = gBaseUnitInfo.iSlotPoint + "p";
                // The cost text is filled but kept hidden, and sp_Unit is hidden too. The unit is
                // shown by the animated model cloned below instead.
                lb_Cost.gameObject.SetActive(false);
                lb_Unit.text = gBaseUnitInfo.sUnitName;
                lb_Level.text = "LV01";

                string sOpenUnitShowText;
                if (tutorial == true)
                {
                    // The language text holds @@ where the unit name goes. Form_OpenBox7 is used
                    // for tutorial opens and Form_OpenBox8 otherwise.
                    sOpenUnitShowText = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_OpenBox7").Replace("@@", gBaseUnitInfo.sUnitName);
                }
                else
                {
                    sOpenUnitShowText = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_OpenBox8").Replace("@@", gBaseUnitInfo.sUnitName);
                }
                lb_Info.text = sOpenUnitShowText;
                // A slot type containing '/' lists several elements, which MultiMark shows. A
                // single element picks one Block_ sprite instead.
                if (gBaseUnitInfo.sSlotTypeString.Contains("/")) //各兵有無多屬性判定
                {
                    m_MultiMark.gameObject.SetActive(true);
                    m_MultiMark.SetElemental(gBaseUnitInfo.sSlotTypeString);
                }

                else
                {
                    m_MultiMark.gameObject.SetActive(false);
                    sp_Type.spriteName = "Block_" + gFunction.ReturnElemetal(gBaseUnitInfo.sSlotTypeString);
                }

                sp_Unit.spriteName = gBaseUnitInfo.sUnitNo;
                sp_Unit.gameObject.SetActive(false);

                sp_UnitBg.spriteName = "unit_bg_star" + gBaseUnitInfo.sGrade;

                // The unit's animation prefab is cloned under the card and scaled 16 times.
                // BaseUnit is disabled so its own updates do not run, the Animator gets
                // UnitTargetState true, and SetAnimationDepth gives it depth 2.
                Transform unitRoot = (Instantiate(gFunction.LoadUnitAnimation(gBaseUnitInfo.sUnitNo)) as GameObject).transform;
                unitRoot.parent = openResultObject.transform;
                unitRoot.localScale = new Vector3(16, 16, 16);
                unitRoot.localPosition = new Vector3(30, -10, 0);

                var baseUnit = unitRoot.GetComponent<BaseUnit>();
                baseUnit.m_bLobby = true;
                baseUnit.enabled = false;

                Transform unit = unitRoot.GetChild(0);
                unit.GetComponent<Animator>().SetBool("UnitTargetState", true);
                SetAnimationDepth(unit.gameObject, 2);

                break;

            case OpenState.ITEM:
                openResultObject = m_gItemBox;
                gStruct.BaseItemInfo gBaseItemInfo = GameDataManager.Instance.BaseItemInfoList.Find(ob => ob.sItemCode == code);

                sp_Item.spriteName = gBaseItemInfo.sItemCode;
                lb_Count.text = count.ToString();

                // Non-piece items get the inven_slot_2 background and the [45daff] colour tag.
                // Piece items keep the existing background and use [d5aaff]. The bracket tags are
                // NGUI colour codes.
                if (!gBaseItemInfo.sItemCode.Contains("PIECE"))
                {
                    GetSprite("ItemBox/sp_Background").spriteName = "inven_slot_2";
                    lb_Info.text = "[45daff]" + gBaseItemInfo.sItemName +
                        GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_OpenBox4");
                }
                else
                {
                    lb_Info.text = "[d5aaff]" + gBaseItemInfo.sItemName + GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_OpenBox4");
                }
                break;
            case OpenState.GOLD:
                openResultObject = m_gGold;
                // The "#,##" format adds group separators, so 12500 becomes 12,500. A count of 0
                // gives an empty string.
                lb_Info.text = "[ffea00]" + count.ToString("#,##") + GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_OpenBox5");
                break;

            case OpenState.HEART:
                openResultObject = m_gHeart;
                lb_Info.text = "[ffa34f]粮食 " + count.ToString("#,##") + GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_OpenBox6");
                break;

            case OpenState.KEY:
                openResultObject = m_gHeart;
                // Keys reuse the HEART result object and swap its first child's sprite to
                // infinite_token.
                m_gHeart.transform.GetChild(0).GetComponent<UISprite>().spriteName = "infinite_token";
                lb_Info.text = "[ffa34f]钥匙 " + count.ToString("#,##") + GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_OpenBox6");
                break;
        }
        // The result stays hidden until the effect's scale tween ends. At that point the result
        // object and panel appear, the box halves are hidden, and the lobby main form refreshes
        // its info.
        sp_Effect.GetComponent<TweenScale>().AddOnFinished(new EventDelegate(() =>
        {
            openResultObject.SetActive(true);
            m_gResult.SetActive(true);
            sp_BoxTop.gameObject.SetActive(false);
            sp_BoxBottom.gameObject.SetActive(false);
            (GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl).MainFormInstance.SetMainInfo(false, false);
        }));
        // Starts a 2.0 second white screen effect through the current scene control.
        GameDataManager.Instance.m_cNowOpenSceneControl.ActiveWhiteEffect(2.0f, false);
    }

    void SetOpenListResult(List<string> codes)
    {
        GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_27);
        sp_BoxTop.GetComponent<TweenPosition>().enabled = true;
        sp_BoxBottom.GetComponent<TweenPosition>().enabled = true; 
        sp_Effect.gameObject.SetActive(true);
        m_gTuto.SetActive(m_OpenState == OpenState.UNIT);

        // A new container holds all the cards, so they appear together when the effect ends.
        GameObject openResultObject = new GameObject();
        openResultObject.transform.parent = transform;
        openResultObject.transform.localPosition = Vector3.zero;
        openResultObject.transform.localScale = Vector3.one;

        openResultObject.gameObject.SetActive(false);
        // Moves the tutorial hint to y 410, above the card rows, whose y values start at -250 and
        // go up by 225.
        m_gTuto.transform.localPosition = new Vector3(0, 410, 0);

        for (int i = 0; i < codes.Count; i++)
        {
            // Cards are laid out four per row, 180 apart from x -270, with rows 225 apart going up
            // from y -250; the third row (i 8 to 11) is shifted 100 to the right. Example: i = 5
            // gives x = -270 + 180 = -90 and y = -250 + 225 = -25; i = 8 gives x = -270 + 100 =
            // -170 and y = 200.
            int offset = i / 4 == 2 ? 100 : 0;
            Transform unitCard = (Instantiate(m_gUnitCard) as GameObject).transform;
            unitCard.gameObject.SetActive(true);
            unitCard.parent = openResultObject.transform;
            unitCard.localScale = new Vector3(0.65f, 0.65f, 1.0f);
            unitCard.localPosition = new Vector3(-270 + ((i % 4) * 180) + offset, -250 + ((i / 4) * 225), 0);

            gStruct.BaseUnitInfo gBaseUnitInfo = gFunction.SearchUnitInfo(codes[i]);

            unitCard.FindChild("lb_Cost").gameObject.SetActive(false);
            unitCard.FindChild("lb_Unit").GetComponent<UILabel>().text = gBaseUnitInfo.sUnitName;
            unitCard.FindChild("lb_Level").GetComponent<UILabel>().text = "LV01";


            if (gBaseUnitInfo.sSlotTypeString.Contains("/"))
            {
                unitCard.FindChild("MultiMark").gameObject.SetActive(true);
                unitCard.FindChild("MultiMark").GetComponent<MultiMark>().SetElemental(gBaseUnitInfo.sSlotTypeString);
            }
            else
            {
                unitCard.FindChild("MultiMark").gameObject.SetActive(false);
                unitCard.FindChild("Slider/Sprite").GetComponent<UISprite>().spriteName = "Block_" + gFunction.ReturnElemetal(gBaseUnitInfo.sSlotTypeString);
            }

            UISprite sp_Unit = unitCard.FindChild("sp_Unit").GetComponent<UISprite>();
            sp_Unit.spriteName = gBaseUnitInfo.sUnitNo;        

            unitCard.FindChild("Background").GetComponent<UISprite>().spriteName = "unit_bg_star" + gBaseUnitInfo.sGrade;

            // UE is checked before A and B, so a number containing UE always uses at_EType.
            // Numbers with none of these letters use at_Base.
            if (gBaseUnitInfo.sUnitNo.Contains("UE")) sp_Unit.atlas = at_EType;
            else if (gBaseUnitInfo.sUnitNo.Contains("A")) sp_Unit.atlas = at_AType;
            else if (gBaseUnitInfo.sUnitNo.Contains("B")) sp_Unit.atlas = at_BType;
            else sp_Unit.atlas = at_Base;
        }
        // The single-result info label and background are hidden for the grid.
        lb_Info.gameObject.SetActive(false);
        m_gResult.transform.FindChild("sp_Background").gameObject.SetActive(false);

        sp_Effect.GetComponent<TweenScale>().AddOnFinished(new EventDelegate(() =>
        {
            openResultObject.SetActive(true);
            m_gResult.SetActive(true);
            sp_BoxTop.gameObject.SetActive(false);
            sp_BoxBottom.gameObject.SetActive(false);
            (GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl).MainFormInstance.SetMainInfo(false, false);
        }));
        GameDataManager.Instance.m_cNowOpenSceneControl.ActiveWhiteEffect(2.0f, false);
    }
    public override void Close()
    {
        // base.Close runs first. If the elite unit offer is unfinished, a scene control exists,
        // the OpenBox tutorial check is false and the package tutorial check is true, the elite
        // unit package form opens in tutorial mode; otherwise the package tutorial step is checked
        // with -1 arguments.
        base.Close();
        if (GameDataManager.Instance.m_bFinishEliteUnit == false && GameDataManager.Instance.m_cNowOpenSceneControl != null &&
            gFunction.CheckTutorialState((int)gConstant.TutorialState.Form_OpenBox) == false &&
            gFunction.CheckTutorialState((int)gConstant.TutorialState.Form_PakageEliteUnit))
        {
            Form_PakageEliteUnit.TutorialAppear = true;
            LobbySceneControl lobbyControl = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;
            lobbyControl.ActivePakageEliteUnitForm(true);
        }
        else
        {
            gFunction.CheckTutorial((int)gConstant.TutorialState.Form_PakageEliteUnit, -1, -1);
        }
    }
    private void BuyShopBoxFromSL()
    { 
        string jsonString = null;
        // count starts at 1 and may be replaced through the ref argument.
        int count = 1;

        // BuyShopBox fills jsonString with the resulting code, or with several codes joined by
        // commas for a list box. When it returns false, nothing further is shown.
        bool stepflag = MonoSingleton<SLDatabase>.Instance.tbShop.BuyShopBox(m_bList,m_MyItemInfo, ref jsonString, ref count);

        if (stepflag == true)
        {
            GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_4);
            if (m_bList)
            {
                List<string> jsonStringList = new List<string>();

                // The pieces that TwFunc.GetKVFromText returns for the "," separator are copied
                // one by one into the list that SetOpenListResult lays out as cards.
                string[] tmp = TwFunc.GetKVFromText(jsonString, ",");

                for (int i = 0; i < tmp.Length; i++)
                {
                    jsonStringList.Add(tmp[i]);
                }

                SetOpenListResult(jsonStringList);
            }
            else
            {
                // A single code is shown with the box art still visible (boxOpen true) and with
                // the returned count.
                SetOpenResult(jsonString, true, count);
            }
        }

        
    }
}
