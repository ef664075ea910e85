/*
 * Draws one character slot in the character form, showing whether the character is owned and
 * whether it is the selected one. Init looks the character up by number in the player's character
 * list. An owned, selected character marks itself as equipped and pushes its details to the
 * character form and its name to the unit form. Clicking pushes this slot's details to the
 * character form again.
 */
using UnityEngine;

public class Grid_Character : Form_Base
{

	public gStruct.CharacterShopInfo MyCharacterInfo
	{
		get { return m_MyCharacterInfo; }
	}
	gStruct.CharacterShopInfo m_MyCharacterInfo;
	gStruct.MainCharacterInfo m_MyHaveChInfo;
	Form_Character m_CharacterForm;

	UISprite sp_Bg;
	UISprite sp_Character;
	UISprite sp_Choice;
	UISprite sp_Dot;
	UISprite sp_Equip;

	/// <summary>
	/// Reading this property also resets the choice sprite's alpha to 1, so a caller that faded it
	/// gets it fully visible again.
	/// </summary>
	public GameObject ChoiceEffect
	{
		get
		{
			sp_Choice.alpha = 1f;
			return sp_Choice.gameObject;
		}
	}

	bool m_bInit = false;
	bool m_bHaveCh = false;
	bool m_bUse = false;
	public bool bUse { get { return m_bUse; } }

	public void Start()
	{
		if (!m_bInit)
		{
			m_bInit = true;
			sp_Bg = GetSprite("sp_Bg");
			sp_Character = GetSprite("sp_Character");
			sp_Choice = GetSprite("sp_Choice");
			sp_Dot = GetSprite("sp_Dot");
			sp_Equip = GetSprite("sp_Equip");
		}
	}
	public void Init(gStruct.CharacterShopInfo info, Form_Character form)
	{
		if (!m_bInit)
			Start();

		m_MyCharacterInfo = info;

		m_CharacterForm = form;
		// Choice, equip and dot are hidden first so a reused cell carries no marks over from an
		// earlier Init.
		sp_Choice.gameObject.SetActive(false);
		sp_Equip.gameObject.SetActive(false);
		sp_Dot.gameObject.SetActive(false);
		m_bHaveCh = GameDataManager.Instance.CharacterList.Exists(obj => obj.sCharacterNo == info.sCharacterNo);
		if (m_bHaveCh)
		{
			// m_MyHaveChInfo is only filled for owned characters; OnClick reads it only when
			// m_bHaveCh is true.
			m_MyHaveChInfo = GameDataManager.Instance.CharacterList.Find(obj => obj.sCharacterNo == info.sCharacterNo);
			sp_Character.spriteName = m_MyCharacterInfo.sCharacterNo;
			sp_Bg.spriteName = "inven_slot_2";
			m_bUse = m_MyHaveChInfo.bSelect;
			if (m_bUse)
			{
				sp_Equip.gameObject.SetActive(true);
				sp_Choice.gameObject.SetActive(true);
				m_CharacterForm.SetCharacterInfo(this, m_MyCharacterInfo.sCharacterNo, m_MyHaveChInfo.iCharacterLevel, m_bHaveCh);
				(GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.Unit) as Form_Unit).SetCharacterName(m_MyHaveChInfo,m_MyCharacterInfo);
			}


		}
		else
		{
			// Unowned characters use the sprite name with a "_B" suffix, the "inven_slot_1"
			// background and the dot marker.
			sp_Character.spriteName = m_MyCharacterInfo.sCharacterNo + "_B";
			sp_Bg.spriteName = "inven_slot_1";
			sp_Dot.gameObject.SetActive(true);
		}
	}

	public void OnClick()
	{
		// Owned characters report their real level; unowned ones are reported at level 1.
		if (m_bHaveCh)
			m_CharacterForm.SetCharacterInfo(this, m_MyCharacterInfo.sCharacterNo, m_MyHaveChInfo.iCharacterLevel, m_bHaveCh);
		else
			m_CharacterForm.SetCharacterInfo(this, m_MyCharacterInfo.sCharacterNo, 1, m_bHaveCh);



	}
}
