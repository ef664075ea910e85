/*
 * Forwards named triggers to an animator and hides effect objects one
 * gConstant.FrameMinmumDelayTimeWait after an end call. EffectObjectEnd hides this transform's
 * parent, and EffectEnd hides the m_Parent skill's object.
 */
using UnityEngine;
using System.Collections;

public class EffectAnimationControl : MonoBehaviour {
	public enum TriggerType {
		START, ACTION,
	}

	public Animator m_Animator;
	public UnitSkillBase m_Parent;

	public void SetAnimatorTrigger(TriggerType Type) {
		// Triggers are set only while the animator's own object is active.
		if(m_Animator.gameObject.activeSelf) {
			switch(Type) {
			case TriggerType.START:
				m_Animator.SetTrigger("Start");
				break;
			case TriggerType.ACTION:
				m_Animator.SetTrigger("Action");
				break;
			}
		}
	}

	public void EffectObjectEnd() {
		StartCoroutine(ObjectDeActive());
	}

	IEnumerator ObjectDeActive() {
		yield return gConstant.FrameMinmumDelayTimeWait;
		transform.parent.gameObject.SetActive(false);
	}

	public void EffectEnd() {
		StartCoroutine(ObjectOut());	
	}
	
	protected IEnumerator ObjectOut() {
		yield return gConstant.FrameMinmumDelayTimeWait;
		m_Parent.gameObject.SetActive(false);
    }
}
