using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Collection-book cell for one base unit: greys out units the player does not own and opens the
/// unit info form on click.
/// </summary>
public class Grid_Book : Form_Base
{

	UISprite sp_Unit;
	UISprite sp_NotHave;
	UISprite sp_Type;
	UISprite sp_Bg;

	MultiMark m_MultiMark;

	gStruct.BaseUnitInfo m_MyBaseUnitInfo;

	public UIAtlas at_Base;
	public UIAtlas at_AType;
	public UIAtlas at_BType;
	public UIAtlas at_EType;


	bool m_bInit = false;
	/// <summary>
	/// Also called from Init, so a cell initialised before Unity runs Start still has its sprite
	/// references; the flag keeps lookups to one pass.
	/// </summary>
	public void Start()
	{
		if (!m_bInit)
		{
			m_bInit = true;
			sp_Unit = GetSprite("sp_Unit");
			sp_NotHave = GetSprite("sp_NotHave");
			sp_Type = GetSprite("sp_Type");
			sp_Bg = GetSprite("sp_Bg");
			m_MultiMark = transform.FindChild("MultiMark").GetComponent<MultiMark>();

		}
	}
	public void Init(gStruct.BaseUnitInfo info)
	{
		if (!m_bInit)
			Start();

		m_MyBaseUnitInfo = info;

		sp_Bg.spriteName = "book_bg" + info.sGrade;
		sp_Unit.spriteName = info.sUnitNo;
		// "UE" is tested before "A" and "B" so a code containing both picks the E atlas; the order
		// of these checks decides the atlas.
		if (info.sUnitNo.Contains("UE"))
			sp_Unit.atlas = at_EType;
		else if (info.sUnitNo.Contains("A"))
			sp_Unit.atlas = at_AType;
		else if (info.sUnitNo.Contains("B"))
			sp_Unit.atlas = at_BType;
		else
			sp_Unit.atlas = at_Base;

		// A slash in the slot type string marks more than one element, shown by MultiMark;
		// otherwise a single element sprite is used.
		if (m_MyBaseUnitInfo.sSlotTypeString.Contains("/"))
		{
			m_MultiMark.gameObject.SetActive(true);
			m_MultiMark.SetElemental(m_MyBaseUnitInfo.sSlotTypeString);
		}
		else
		{
			m_MultiMark.gameObject.SetActive(false);
			sp_Type.spriteName = "Block_" + gFunction.ReturnElemetal(m_MyBaseUnitInfo.sSlotTypeString).ToString();
		}

		bool bHave = GameDataManager.Instance.UnitCollectionList.Exists(obj => obj.sUnitNo == info.sUnitNo);

		sp_NotHave.gameObject.SetActive(!bHave);
		sp_Unit.color = bHave ? Color.white : Color.gray;
	}

	public void OnClick()
	{
		Form_UnitInfo form = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.UnitInfo, false, true) as Form_UnitInfo;
		form.Init(m_MyBaseUnitInfo);

	}
}
