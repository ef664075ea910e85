/*
 * Builds a scrolling list of 15 recipe rows from generated item data and hooks the close button;
 * Start must run BTInit and GridInit after the base form can find its buttons.
 */
using UnityEngine;
using PritaDor;
using System.Collections.Generic;
public class Form_Recipe : Form_Base
{
    public GameObject Grid_Recipe;
    public GameObject m_ScrollView;
    private MIButton bt_Close;

	void Start()
	{
        BTInit();
        GridInit();
		
	}

    private void BTInit()
    {
        bt_Close = GetButton("bt_Close");
        BTEvent();
    }

    private void BTEvent()
    {
        bt_Close.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>(this.CloseButtonClicked);
    }

    private void GridInit()
    {
        SetSubPanelDepth(m_ScrollView, 1);
        int maxInfoCount = 15;
        int bottomPosY = 175;
        for(int n = 0 ; n < maxInfoCount; n++)
        {
            GameObject obj = UnityEngine.Object.Instantiate(Grid_Recipe) as GameObject;
            obj.transform.parent = m_ScrollView.transform;
            obj.transform.localScale = Vector3.one;
            // Rows are 175 units apart going up from 0, so row 2 sits at y = 350.
            obj.transform.localPosition = new Vector3(0.0f,bottomPosY * n , 0.0f);

            int maxItemCount =3;             
            // Random.Range with ints excludes its upper bound, so each row gets 3 or 4 items.
            int itemCount = Random.Range(3, 5);
            List<gStruct.RecipeItemInfo> list;
            list = new List<gStruct.RecipeItemInfo>();
            for (int i = 0 ; i < itemCount ; i++)
            {                
                gStruct.RecipeItemInfo temp;
                temp = new gStruct.RecipeItemInfo();
                // Only the last item gets type 1 and index maxItemCount: 4 items give indices 0,
                // 1, 2, 3, and 3 items give 0, 1, 3.
                temp.eRecipeType = (eRecipeItemType)((itemCount-1)==i ?1:0);
                temp.iMaxItemCount = 5;
                temp.sItemCode = "IGB00016";
                temp.iItemPrice = 5000;
                temp.iIndex = ((int)temp.eRecipeType == 0 ?i:maxItemCount);

                list.Add(temp);
            }

            Grid_Recipe temp_Grid_Recipe = obj.GetComponent<Grid_Recipe>();
            temp_Grid_Recipe.RecipeInit(itemCount, list);
           
        }
        // Reset after every row is added, so the scroll view measures its full content.
        m_ScrollView.GetComponent<UIScrollView>().ResetPosition();
    }
}
