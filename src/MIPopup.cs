/*
 * Keeps one shared record of popup forms. Each form is instantiated from a prefab, added to a
 * created-form list and an open-form stack, then parented and given a depth. Every creation raises
 * a layer counter that sets the UIPanel depth and sorting order, while the stack size sets the z
 * offset. Remove, DisableForm and ClearFormList each undo only part of this record, so callers
 * must pair them with their ShowForm calls. The message box and package helpers reuse forms that
 * already belong to the scene controller or the in-game UI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MIPopup
{
    public void Remove(GameObject obj)
    {
        // The layer only drops when the object was the most recently created form in the list; an
        // empty list always resets it to 0.
        int index = m_CreateFormList.IndexOf(obj);
        // Example: with three forms, removing the third gives index 2 and a new Count of 2, so the
        // layer drops. Removing the first gives index 0 and leaves the layer unchanged.
        bool tempBool = m_CreateFormList.Remove(obj);       

        if (tempBool == false)
        {
            Debug.Log("remove false : " + m_CreateFormList.Count + " obj is : " + obj);
        }
        else if (index == m_CreateFormList.Count)
        {
            m_iCurrentLayer--;
        }
        if (m_CreateFormList.Count.Equals(0))
        {
            m_iCurrentLayer = 0;
        }
    }

    public void DisableForm()
    {
        // Pops whatever form is on top, whichever form is closing. Stack.Pop throws
        // InvalidOperationException when the stack is empty.
        Instance.m_NowOpenFormStack.Pop();
    }

    protected string GetFormPrefabName(BaseSceneControl.FormName name)
    {
        // For example, FormName.Stage gives Form_Stage.
        string rt = "Form_" + name.ToString();

        return rt;
    }
    public GameObject GetForm(BaseSceneControl.FormName name)
    {
        // Matches instance names, which CreatePopupGameObject copies from the prefab. It returns
        // the first match, or null when no created form has that name.
        return m_CreateFormList.Find(obj => obj.name == GetFormPrefabName(name));
    }
    public GameObject GetLastOpenForm()
    {
        // Peek throws when no form is open.
        GameObject lastOpen = m_NowOpenFormStack.Peek();

        return lastOpen;
    }
    public static Form_MessageBox Show_MessageBox(string msg, string title = "Notice", bool ShowCancelBtn = true, int Price = 0, string MoneyType = "", bool questMode = false)
    {
        Form_MessageBox rt = null;

        // Uses the current scene controller's message box and falls back to the in-game UI one.
        // That single instance is reinitialised on every call, so a second call replaces the first
        // message.
        if (GameDataManager.Instance.m_cNowOpenSceneControl != null)
        {
            rt = GameDataManager.Instance.m_cNowOpenSceneControl.MessageBox;
        }
        else
        {
            rt = GameDataManager.Instance.m_cInGameUIControl.m_MessageBox;
        }
        
        rt.InitMessgebox(title, msg, ShowCancelBtn, Price, MoneyType, questMode);

        rt.gameObject.SetActive(true);

        return rt;
    }
    static GameObject CreatePopupGameObject(Object createObj, Transform parent)
    {
        // The layer rises once per created form. Remove lowers it only for the last form in the
        // list.
        Instance.m_iCurrentLayer++;

        GameObject res = Object.Instantiate(createObj) as GameObject;
        // Replaces the "(Clone)" suffix Unity adds to instance names, so GetForm can match by
        // prefab name.
        res.name = createObj.name;
        Instance.m_CreateFormList.Add(res);

        return res;
    }

    public static GameObject ShowForm(GameObject FormPrefab, Transform parent)
    {
        // A null prefab returns null without changing the layer, the list or the stack.
        if (FormPrefab == null) return null;

        GameObject rt = CreatePopupGameObject(FormPrefab, parent);
        Instance.m_NowOpenFormStack.Push(rt);

        SetDepth(parent, rt);

        return rt;
    }

    public static GameObject ShowForm(BaseSceneControl.FormName formName, Transform parent)
    {
        GameObject rt;

        string formPrefabName = Instance.GetFormPrefabName(formName);

        // Depends on the current scene controller being set and returning a prefab for this name.
        rt = CreatePopupGameObject(GameDataManager.Instance.m_cNowOpenSceneControl.GetFormPrefab(formName), parent);

        Instance.m_NowOpenFormStack.Push(rt);

        SetDepth(parent, rt);

        return rt;
    }

    static void SetDepth(Transform parent, GameObject obj)
    {
        // With the multiplier of 50, the third open form sits at local z -150.
        float zPos = -(Instance.m_NowOpenFormStack.Count * Instance.m_iMultiplyTransformZ);

        Transform FormTransform = obj.transform;
        FormTransform.parent = parent;
        FormTransform.localPosition = new Vector3(FormTransform.position.x, FormTransform.position.y, zPos);
        FormTransform.localScale = new Vector3(1f, 1f, 1f);

      
        if(obj.GetComponent<UIPanel>() != null)
        {
            UIPanel up = obj.GetComponent<UIPanel>();
            // Layers are spaced 50 apart. For example, layer 2 gives a sorting order and depth of
            // 100.
            up.sortingOrder = Instance.m_iCurrentLayer * 50;
            up.depth = Instance.m_iCurrentLayer * 50;
            up.renderQueue = UIPanel.RenderQueue.Automatic;
        }
      
    }

    /// <summary>
    /// Resets the list, the stack and the layer together. The form objects themselves are not
    /// destroyed here.
    /// </summary>
    public static void ClearFormList()
    {
        Instance.m_CreateFormList.Clear();
        Instance.m_NowOpenFormStack.Clear();

        Instance.m_iCurrentLayer = 0;
    }

    private List<GameObject> m_CreateFormList = new List<GameObject>();
    private Stack<GameObject> m_NowOpenFormStack = new Stack<GameObject>();

    private int m_iMultiplyTransformZ = 50;
    private int m_iCurrentLayer = 0;

    #region Singleton

    private static MIPopup _instance = null;
    public static MIPopup Instance
    {

        get 
        {
            if (_instance == null)
            {
                if (_instance == null)
                {
                    _instance = new MIPopup();
                }
            }

            return _instance;
        }
    }
    #endregion
    public static Form_PakageYouMeng Show_PakageYouMeng()
    {
        Form_PakageYouMeng rt = null;

        if (GameDataManager.Instance.m_cNowOpenSceneControl != null)
        {
            // The cast gives null when the current controller is not a LobbySceneControl.
            LobbySceneControl lsc = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;
            lsc.ActivePakageYouMengForm(true);
            rt = lsc.m_FormPakageYouMeng.GetComponent<Form_PakageYouMeng>();
        }
        else
        {
            rt = GameDataManager.Instance.m_cInGameUIControl.m_PakageYouMeng;
        }

        rt.gameObject.SetActive(true);

        return rt;
    }
}
