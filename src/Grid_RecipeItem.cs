/*
 * Shows one recipe slot. Init stores the info, names the item sprite after the item code, and
 * shows the "sp_Not" overlay when bItemActive is false. Ingredient slots get either their name or
 * a shortfall label, and the result slot gets its price on the make button's label. Child lookups
 * are cached in fields, so Grid_Recipe can run Init on the same slot again.
 */
using UnityEngine;
using ProjectPangServer.MIEnvironment;

public class Grid_RecipeItem : MonoBehaviour {
	public int	m_ItemIndex;
	private	gStruct.RecipeItemInfo m_RecipeInfo; 
	private GameObject m_gItemModalBox;
	private UISprite m_spItem;
	private UILabel m_lbName;

	public void Init(gStruct.RecipeItemInfo info)
	{
		m_RecipeInfo = info;
		Init ();
		
		switch(m_RecipeInfo.eRecipeType)
		{
		case eRecipeItemType.IngredientItem:
			IngredientItemInit();
			break;
		case eRecipeItemType.ResultItem:
			ResultItemInit();
			break;
		}
	}
	
	private void Init()
	{
		

		if(m_gItemModalBox == null)
		{
			Transform item = transform.Find("sp_Not");
			
			if(item!=null)
			{
				m_gItemModalBox = item.gameObject;
			}
		}


		if(m_spItem==null)
		{
			Transform item = transform.Find("sp_Item");
			
			if(item!=null)
			{
				m_spItem = item.GetComponent<UISprite>();

			}

			if(m_spItem!=null)
			{
				// The sprite name equals the item code, and the else branch refreshes it on every
				// later Init.
				m_spItem.spriteName = m_RecipeInfo.sItemCode;
			}
		}
		else
		{
		
			m_spItem.spriteName = m_RecipeInfo.sItemCode;	

		}

	}


	private void IngredientItemInit()
	{
		
		Transform item = transform.Find("lb_Count");
		
		if(item==null)
		{
			Debug.LogError ("lb_Count is null");
			return;
		}
		
		
		
		if(!m_RecipeInfo.bItemActive)
		{
			// For an inactive ingredient, the needed count, held count and name go to
			// UILabelMaxColor instead of plain text.
			UILabelMaxColor label = item.GetComponent<UILabelMaxColor>();
			
			if(label!=null)
			{
				
				label.MaxColorSet(m_RecipeInfo.iMaxItemCount,m_RecipeInfo.iHaveItemCount,m_RecipeInfo.sItemName);

			}
		}
		else
		{
			m_lbName = item.GetComponent<UILabel>();
			
			if(m_lbName!=null)
			{
				m_lbName.text = m_RecipeInfo.sItemName;
			}	
		}
		
		ItemModalBoxActive(!m_RecipeInfo.bItemActive);
	}

	private void ResultItemInit()
	{
		ItemModalBoxActive(!m_RecipeInfo.bItemActive); 



		// m_lbName serves as the make button's label on a result slot and is looked up only on the
		// first call.
		if(m_lbName==null)
		{
			Transform item = transform.Find("bt_Make/Label");
			
			if(item!=null)
			{
				m_lbName = item.GetComponent<UILabel>();

				// An affordable price is shown plainly; otherwise it is wrapped in an NGUI colour
				// tag.
				m_lbName.text = GetStateEnoughUserGameMoney(GameDataManager.Instance.UserInfo.sGameMoney,m_RecipeInfo.iItemPrice)?m_RecipeInfo.iItemPrice.ToString():"[FF0000]"+m_RecipeInfo.iItemPrice+"[-]";
			}	
		}
		else
		{

			m_lbName.text = GetStateEnoughUserGameMoney(GameDataManager.Instance.UserInfo.sGameMoney,m_RecipeInfo.iItemPrice)?m_RecipeInfo.iItemPrice.ToString():"[FF0000]"+m_RecipeInfo.iItemPrice+"[-]";
		}
	}

	private int UserGameMoney2Int(string money)
	{
		int result = 0;
		
		// The money string is decrypted and then parsed. A failed parse leaves 0, which makes
		// every positive price unaffordable.
		int.TryParse(MIEncrypt.DecryptString(money), out result);
		
		return result;
	}
	
	public bool GetStateEnoughUserGameMoney(string money, int price)
	{
		int userGameMoney = UserGameMoney2Int(money);
		
		if(userGameMoney >= price)
			return true;
		else
			return false;
	}

	private void ItemModalBoxActive(bool active)
	{
		if(m_gItemModalBox!=null)
		{
			m_gItemModalBox.SetActive(active);
		}
	}
}
