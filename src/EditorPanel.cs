/*
 * Debug overlay that, once shown, writes the frame rate, the ally and enemy unit totals and the
 * per-elemental created-unit counts from the current DefenceGameControl into its labels every
 * frame. Frames are counted over rolling one-second windows of time since level load. It hides
 * itself in Start, so it stays blank until it is activated elsewhere.
 */
using UnityEngine;
using System;

public class EditorPanel : MonoBehaviour
{
    public GameObject Buttons;

    public UILabel lb_FPS;
    public UILabel lb_Count;
    public UILabel lb_Server;
    public UILabel lb_AutoSpeed;
    public UILabel lb_AutoFlag;
    public UILabel lb_TimeScale;
    public UILabel lb_UnitCounting;

    public MIButton bt_M;
    public MIButton bt_P;
    public MIButton bt_A;
    public MIButton bt_T;
    public MIButton bt_Editor;

    float m_fTime;
    public Int32 m_iFPS;
    public Int32 m_iLastFPS;

    public void Start() {
        gameObject.SetActive(false);
    }

    public void Update() {
        DefenceGameControl Defence = GameDataManager.Instance.m_cDefenceControl;

        // Frames are counted while within one second of the window start. The frame that crosses
        // the second also counts, hence the +1: 59 counted frames plus this one shows 60.
        if (Time.timeSinceLevelLoad - m_fTime <= 1.0f) {
            this.m_iFPS++;
        } else {
            this.m_iLastFPS = m_iFPS+1;
            m_fTime = Time.timeSinceLevelLoad;
            this.m_iFPS = 0;
        }

        lb_FPS.text = "FPS : "+ m_iLastFPS;
        lb_Count.text = "UnitCount : "+ GameDataManager.Instance.m_cDefenceControl.GetAllyUnitCount + " / " + GameDataManager.Instance.m_cDefenceControl.GetEnemyUnitCount;
        lb_UnitCounting.text = "UnitCounting : S:"+ Defence.GetCreateUnitCount((int)GameManager.Elemental.SWORD) + "/ H :"+ Defence.GetCreateUnitCount((int)GameManager.Elemental.FIST) + 
            "/ S :"+Defence.GetCreateUnitCount((int)GameManager.Elemental.SPEAR) +"/ A :"+ Defence.GetCreateUnitCount((int)GameManager.Elemental.ARROW) +"/ M :"+ Defence.GetCreateUnitCount((int)GameManager.Elemental.MAGIC);
    }
}
