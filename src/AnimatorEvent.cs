/*
 * Receives animation events: it plays an effect sound through the shared sound control, or sets
 * the Start or Change trigger on this object's Animator.
 */
using UnityEngine;

public class AnimatorEvent : MonoBehaviour
{
    /// <summary> 사운드 출력 </summary>
    public void PlayAnimatorEffectSound(SoundControl.PlayAudioName EffectSound)
    {
        GameDataManager.Instance.m_cSoundControl.StartEffectAudio(EffectSound);
    }

    /// <summary> 애니메이션 Start로 </summary>
    public void PlayAnimatorStart()
    {
        GetComponent<Animator>().SetTrigger("Start");
    }

    public void PlayAnimationChange()
    {
        GetComponent<Animator>().SetTrigger("Change");
    }
}
