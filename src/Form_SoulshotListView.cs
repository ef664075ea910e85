/*
 * Lists the inventory items whose item type is empty as grid entries in a horizontal row inside
 * the scroll view. One extra entry built from a default InventoryInfo is added after them, and the
 * close button, when assigned, closes the form.
 */
using UnityEngine;
using System.Collections.Generic;

public class Form_SoulshotListView : Form_Base
{
    public GameObject gridItem;
    public Transform scrollView;
    public MIButton bt_Close;


    public Form_SoulshotListView()
    {
    }


    void Start()
    {
        List<gStruct.InventoryInfo> itemList = new List<gStruct.InventoryInfo>(); 
        itemList = GameDataManager.Instance.InventoryInfoList.FindAll(item => item.sItemType == string.Empty);

        // Gives the scroll view its own sub panel depth of 1.
        SetSubPanelDepth(scrollView.gameObject, 1);

        for (int i = 0; i < itemList.Count; ++i)
        {
            Create(itemList[i], i);
        }
        // Appends one extra entry with a default InventoryInfo after the listed items.
        Create(new gStruct.InventoryInfo(), itemList.Count);


        SetButton();
    }


    void Create(gStruct.InventoryInfo info, int index)
    {
        GameObject item = Instantiate(gridItem) as GameObject;
        if (item != null)
        {
            Grid_SoulItem grid = item.GetComponent<Grid_SoulItem>();
            if (grid != null)
            {
                Transform trans = item.transform;
                trans.parent = scrollView;
                trans.localScale = Vector3.one;
                // Entries sit 290 units apart starting at x = -215, so index 2 lands at x = 365,
                // all at y = -15.
                trans.localPosition = new Vector3(-215 + (index*290), -15, 0);

                grid.SetInfo(info);
            }
        }
    }


	private void SetButton()
	{
        if (bt_Close != null)
        {
            bt_Close.ButtonClicked += CloseButtonClicked;
        }
	}
}
