/*
 * Plays a scale-then-fade flash and hides its GameObject when the fade ends.
 */
using UnityEngine;

public class WhiteEffect : MonoBehaviour {

	public TweenScale Tween_S;
	public TweenAlpha Tween_A;
	public UISprite sp_Image;

	public void Awake(){
		Tween_A.AddOnFinished(
			()=>{
				gameObject.SetActive(false);
			}
		);
	}

	public void InitEffect(float startDelay,bool changeForm){
		float newStartDelay;

		if(changeForm){
			Tween_S.duration = 0.3f;
			Tween_A.duration = 0.3f;
			Tween_S.to = new Vector3(2,2,2);
			newStartDelay = 0.3f;
		}
		else{
			Tween_S.duration = 0.4f;
			Tween_A.duration = 0.1f;
			Tween_S.to = Vector3.one;
			newStartDelay = 0.5f;
		}

		Tween_S.delay = startDelay;
		// The fade starts after the scale's delay plus a fixed offset, so a startDelay of 0.2
		// without changeForm gives 0.7 seconds.
		Tween_A.delay = startDelay + newStartDelay;
		// Resetting before enabling makes a reused effect replay from the start.
		Tween_A.ResetToBeginning();
		Tween_S.ResetToBeginning();
		Tween_S.enabled = true;
		Tween_A.enabled = true;

		gameObject.SetActive(true);
	}
}
