/*
 * Lays out one crafting recipe: its ingredient slots, plus signs and result slot, and wires the
 * make button. RecipeInit matches each child Grid_RecipeItem to an entry of the given list by
 * m_ItemIndex, fills in the inventory count and name, and positions ingredient slots; children
 * with no matching entry or an empty item code are hidden. The result entry is set up after the
 * loop, because its active state depends on every ingredient already having been refreshed. The
 * click handler is attached only while the result is makeable and affordable, and a click opens
 * the box form and rebuilds the recipe from the stored list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PritaDor;

public class Grid_Recipe : Form_Base {
	private MIButton bt_make;

	private List<gStruct.RecipeItemInfo> m_ItemInfos = new List<gStruct.RecipeItemInfo>();
	private int m_RecipeTotalCount;

	/// <summary>
	/// These are layout constants in local units. Slots shift right by ItemFirstXSpace for each
	/// slot under four and sit ItemXSpace apart.
	/// </summary>
	int ItemFirstX
	{
		get {return -210;}
	}

	int ItemFirstXSpace
	{
		get {return 60;}
	}

	int ItemXSpace
	{
		get {return 140;}
	}

	public void RecipeInit(int recipeCount, List<gStruct.RecipeItemInfo> infos)
	{
		BTInit ();
		m_RecipeTotalCount = recipeCount;

		// The caller's list object itself is stored, so AddRecipeInfo below edits the caller's
		// list too.
		m_ItemInfos = infos;


		int resultIndex = 0;
		gStruct.RecipeItemInfo resultReICInfo = new gStruct.RecipeItemInfo();
		Grid_RecipeItem [] items = GetComponentsInChildren<Grid_RecipeItem>(true);
		for(int i=0;i<items.Length;i++)
		{
			gStruct.RecipeItemInfo reICInfo = GetRecipeStruct(items[i].m_ItemIndex);

			if(!String.IsNullOrEmpty(reICInfo.sItemCode))
			{
				reICInfo.iHaveItemCount = GetRecipeItemCount(reICInfo.sItemCode);
				reICInfo.sItemName = GetRecipeItemName(reICInfo.sItemCode);
				if(reICInfo.eRecipeType == eRecipeItemType.IngredientItem)
				{			
					reICInfo.bItemActive = GetRecipeItemActive(reICInfo);

					AddRecipeInfo(reICInfo);

					items[i].Init(reICInfo);

					RecipePositionInit(items[i].gameObject, items[i].m_ItemIndex);
				}
				else
				{
					// Only the last non-ingredient entry is kept as the result. It is finished
					// after the loop so that GetRecipeItemActive reads every ingredient's updated
					// held count.
					resultIndex = i;
					resultReICInfo = reICInfo;
				}

			}
			else
			{
				items[i].gameObject.SetActive(false);
			}
			
		}
		SignPositionInit();

		resultReICInfo.bItemActive = GetRecipeItemActive(resultReICInfo);

		AddRecipeInfo(resultReICInfo);
		items[resultIndex].Init(resultReICInfo);
		string money = GameDataManager.Instance.UserInfo.sGameMoney;

		// The handler is attached only when every ingredient is held in full and the decrypted
		// game money covers iItemPrice.
		if(resultReICInfo.bItemActive && items[resultIndex].GetStateEnoughUserGameMoney(money, resultReICInfo.iItemPrice))
		{
			BTEventAdd ();
		}
	}

	private void BTInit()
	{
		if(bt_make == null)
			bt_make = GetButton("bt_Make");
	}

	private	void BTEventAdd()
	{
		if(bt_make!=null)
			bt_make.ButtonClicked += new MIEventHandler<ButtonClickEventArgs> (BTMakeButtonClicked);
	}

	private	void BTEventRemove()
	{
		if(bt_make!=null)
			bt_make.ButtonClicked -= new MIEventHandler<ButtonClickEventArgs> (BTMakeButtonClicked);
	}
	
	private	void BTMakeButtonClicked(ButtonClickEventArgs e, object addArg)
	{
		// The handler is detached first, so further clicks do nothing until RecipeInit attaches it
		// again.
		BTEventRemove();

		bool result = true;

		if(result)
		{
			Form_OpenBox form = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.OpenBox, false, true) as Form_OpenBox;

			form.Init("BOX_ITEM",1,"IGB00016",false,string.Empty);

			// Re-running RecipeInit reloads counts and names from the inventory and decides again
			// whether the button gets a handler.
			RecipeInit(m_RecipeTotalCount,m_ItemInfos);

			e.Button.ClickFinish();
		}
	}	

	void RecipePositionInit(GameObject item, int nowIndex)
	{
		// For example, with 3 slots firstX = -210 + 1*60 = -150, so slot index 2 lands at -150 +
		// 140*2 = 130.
		int firstX = ItemFirstX + ((4-m_RecipeTotalCount)*(ItemFirstXSpace));

		item.transform.localPosition = new Vector3(firstX + ItemXSpace * nowIndex,0,0);

	}

	void SignPositionInit()
	{
		Transform plus1 = transform.Find("Main/Plus1");
		Transform plus2 = transform.Find("Main/Plus2");
		Transform result = transform.Find("Main/Result");

		if(plus1!=null)
		{
			SignPositionCompute(plus1,0);
		}

		if(plus2!=null)
		{
			SignPositionCompute(plus2,1);
		}
		
		if(result!=null)
		{	
			SignPositionCompute(result);
		}

	}

	void SignPositionCompute(Transform plus, int index)
	{
		int plusY = 22;
		// A plus sign sits halfway between slots index and index+1; with 3 slots, plusX = -210 +
		// 70 + 60 = -80. It shows only while index+2 is below the slot count, so a count of 3
		// shows Plus1 and hides Plus2.
		int plusX = ItemFirstX + (ItemXSpace/2)  +((4-m_RecipeTotalCount)*(ItemFirstXSpace));
		if((index+2)<m_RecipeTotalCount)
		{
			plus.localPosition = new Vector3(plusX + (index)*ItemXSpace,plusY,0); 
		}
		else
		{
			plus.gameObject.SetActive(false);
		}
	}

	void SignPositionCompute(Transform result)
	{
		int resultY = 22;
		int firstX = 210;
		int lastResultX = ItemFirstX + ((4-m_RecipeTotalCount)*(ItemFirstXSpace));
		// lastX is the x of slot index count-2, and the result sign goes midway between it and
		// 210. With 3 slots, lastX = -150 + 140 = -10, so x = 100.
		int lastX = lastResultX + ((m_RecipeTotalCount-2)*ItemXSpace);
		result.localPosition = new Vector3((firstX+lastX)/2.0f,resultY,0); 

	}							

	void AddRecipeInfo(gStruct.RecipeItemInfo info)
	{						
		// Removes the first entry with the same item code before appending, which keeps one entry
		// per code and moves updated entries to the end.
		m_ItemInfos.Remove (m_ItemInfos.Find(i=>i.sItemCode == info.sItemCode));
		m_ItemInfos.Add (info);
	}
	
	private gStruct.RecipeItemInfo GetRecipeStruct(int index)
	{
		var result = m_ItemInfos.Find(j=>j.iIndex == index);

		return result;			
	}	

	private bool GetRecipeItemActive(gStruct.RecipeItemInfo info)
	{
		bool active = true;
		if(info.eRecipeType == eRecipeItemType.IngredientItem)
		{
			// An ingredient is active once the held count reaches iMaxItemCount, so 3 needed and 5
			// held gives true.
			active = info.iMaxItemCount <= info.iHaveItemCount?true:false;

			return active;
		}
		else
		{
			// Any other type is active only if no ingredient in m_ItemInfos holds fewer than it
			// needs.
			for(int i=0;i<m_ItemInfos.Count;i++)
			{
				if(m_ItemInfos[i].eRecipeType == eRecipeItemType.IngredientItem)
				{
					if(m_ItemInfos[i].iMaxItemCount > m_ItemInfos[i].iHaveItemCount)
					{
						active = false;
					}
				}
			}			
		}

		return active;
	}

	private int GetRecipeItemCount(string code)
	{
		if(String.IsNullOrEmpty(code))
		{
			Debug.LogError("code is null");
			return 0;
		}
		
		// The count comes from the first inventory entry with this code.
		var result = GameDataManager.Instance.InventoryInfoList.Find(i=>i.sItemCode == code);

		
		return result.iCount;
	}
	
	private string GetRecipeItemName(string code)
	{
		if(String.IsNullOrEmpty(code))
		{
			Debug.LogError("code is null");
			return string.Empty;
		}
		
		var result = GameDataManager.Instance.BaseItemInfoList.Find(i=>i.sItemCode == code);

		
		return result.sItemName;
	}
}
