/*
 * Shows HP by scaling a foreground bar along x to the HP ratio while keeping the background bar's
 * y and z scale. Init sets the foreground bar to the background's full scale.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitHpBar : MonoBehaviour 
{
	public GameObject Hpbar;                   //형광색.
	public GameObject HpBarBg;
	
	public List<SpriteRenderer> SpriteRenderList=new List<SpriteRenderer>();
	#region Default_Function
	void Awake()
	{	
		// The foreground renderer goes into the list first and the background renderer second.
		SpriteRenderList.Add(Hpbar.GetComponent<SpriteRenderer> ());
		SpriteRenderList.Add(HpBarBg.GetComponent<SpriteRenderer> ());
	}
	#endregion
	
	#region Set_Function
	/// <summary>
	/// Inits the hpbar.
	/// </summary>
	public void Init()   
	{
		Hpbar.transform.localScale=HpBarBg.transform.localScale;
	}
	
	public void RefleshHpbar(float MaxHp,float Hp)
	{
		// Example: MaxHp 200 and Hp 50 give an x scale of 0.25. Negative values clamp to 0, but
		// there is no upper clamp, so Hp above MaxHp gives an x scale above 1.
		float _hpbarnum=Hp/MaxHp;
		
		if(_hpbarnum<0)
			_hpbarnum=0;
		
		Hpbar.transform.localScale=new Vector3(_hpbarnum, HpBarBg.transform.localScale.y, HpBarBg.transform.localScale.z);
	}
	#endregion
}
