/*
 * Base class for UI controls. On first access it finds a child named Label (a UILabel) and a child
 * named Background (a UISprite), then caches both.
 */
using UnityEngine;
using System;

public abstract class MIControl : MonoBehaviour
{
    #region protected
    protected UILabel m_Label;
    protected UISprite m_Sprite;
    #endregion

    #region Property
    public UILabel Label
    {
        get
        {
            try
            {
                // A missing child makes FindChild return null and GetComponent throw. The
                // exception is logged, null is returned, and the field stays null, so the lookup
                // is tried again on the next access.
                if (m_Label == null)
                {
                    m_Label = this.gameObject.transform.FindChild("Label").GetComponent<UILabel>();
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Label : " + e.ToString());
            }

            return m_Label;
        }
    }
    public UISprite Sprite
    {
        get
        {
            try
            {
                if (m_Sprite == null)
                {
                    m_Sprite = this.gameObject.transform.FindChild("Background").GetComponent<UISprite>();
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Sprite : " + e.ToString());
            }

            return m_Sprite;
        }
    }
    #endregion
}
