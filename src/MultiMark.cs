/*
 * Shows element marks for a slash-separated list. It caches five child objects named sp_ followed
 * by each of the first five GameManager.Elemental names, hides them all, then shows the mark for
 * each part of the string.
 */
using UnityEngine;
using System.Collections.Generic;
public class MultiMark : MonoBehaviour
{
    List<GameObject> m_SlotMarkList;

    bool m_bInit = false;
    public void Start()
    {
        if (!m_bInit)
        {
            m_bInit = true;
            m_SlotMarkList = new List<GameObject>();

            for (int i = 0; i < 5; i++)
            {
                m_SlotMarkList.Add(gameObject.transform.FindChild("sp_" + ((GameManager.Elemental)i).ToString()).gameObject);
            }
        }
    }

    public void SetElemental(string multi)
    {
        // SetElemental may run before Unity's Start, so the children are cached here on demand.
        if (!m_bInit)
        {
            Start();
        }
        for (int i = 0; i < m_SlotMarkList.Count; i++)
        {
            m_SlotMarkList[i].gameObject.SetActive(false);
        }

        string[] strArr = multi.Split('/');

        for (int i = 0; i < strArr.Length; i++)
        {
            // ReturnElemetal must give one of the first five elements, since only indices 0 to 4
            // exist in the list.
            m_SlotMarkList[(int)gFunction.ReturnElemetal(strArr[i])].SetActive(true);
        }
    }
}
