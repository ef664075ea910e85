/*
 * Fills one result-grid cell from an item string such as "X,3". The string goes to a serialized
 * nested ResultItemInfo, which splits it on the comma and looks up the code in BaseItemInfoList.
 * It then sets the count label, the item name, and a sprite named after the code. Each setter
 * skips its widget when it is unassigned. The input must contain a comma, since index 1 is read
 * directly.
 */
using UnityEngine;

public class Grid_ResultItem : MonoBehaviour {

    [SerializeField]
    ResultItemInfo resultItemInfo;


    public void SetInfo(string item)
    {
        resultItemInfo.SetInfo(item);
    }

    [System.Serializable]
    class ResultItemInfo
    {
        public UISprite sp_Item;
        public UILabel lb_Name;
        public UILabel lb_Count;


        void SetCount(string value)
        {
            if (lb_Count != null)
            {
                lb_Count.text = value;
            }
        }

        void SetName(string value)
        {
            if (lb_Name != null)
            {
                lb_Name.text = value;
            }
        }

        void SetItemImage(string value)
        {
            if (sp_Item != null)
            {
                sp_Item.spriteName = value;
            }
        }

        public void SetInfo(string item)
        {
            string[] iteminfo = item.Split(',');
            gStruct.BaseItemInfo temp = GameDataManager.Instance.BaseItemInfoList.Find(oo => oo.sItemCode == iteminfo[0]);
            string code = temp.sItemCode;
            string name = temp.sItemName;
            string count = iteminfo[1];

            SetCount(count);
            SetName(name);
            SetItemImage(code);
        }
    }
}
