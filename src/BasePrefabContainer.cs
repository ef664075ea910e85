using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 프리팹 컨테이너 컴포넌트.
/// 이 곳에 프리팹 리스트가 들어가 있고 접근 권한도 이 곳에 있다.
/// </summary>
public class BasePrefabContainer : MonoBehaviour
{
    /// <summary>
    /// 프리팹 참조 리스트.
    /// </summary>
    public List<GameObject> m_PrefabList;

    /// <summary>
    /// 이름으로 프리팹을 찾고, 없으면 Form 폴더에서 불러와 리스트에 추가한다.
    /// </summary>
    public GameObject GetPrefab(string prefabName)
    {
        // Matches by name on the first hit. A loaded prefab is appended, so later lookups skip
        // Resources.
        for (int i = 0; i < m_PrefabList.Count; i++)
        {
            if (m_PrefabList[i].name == prefabName)
            {
                return m_PrefabList[i];
            }
        }

        GameObject prefab = LoadPrefab(prefabName, "Form/");
        if (prefab != null)
        {
            m_PrefabList.Add(prefab);
            return prefab;
        }

        Debug.LogError("Error : Not have '" + prefabName + "' prefab!");
        return null;
    }
    public GameObject GetCartoonPrefab(int cartoonNumber, string opening)
    {
        // Builds a path like "Cartoon/Cartoon_3_open" for 3 and "open". These prefabs are not
        // cached; a missing one returns null without logging.
        return LoadPrefab("Cartoon_" + cartoonNumber + "_" + opening, "Cartoon/");
    }

    public GameObject GetTutorialPrefab(int tutonum)
    {
        return LoadPrefab("Tutorial_" + tutonum, "Tutorial/");
    }
    private GameObject LoadPrefab(string prefabName, string folder)
    {
        GameObject ret = Resources.Load(folder + prefabName) as GameObject;
        return ret;
    }

    public void OnDestroy()
    {
        m_PrefabList = null;
    }
}
