/*
 * On death, every CreateUnitSlot entry is passed to CountingUnitCount with false, and then
 * base.SetAlive runs.
 */
using UnityEngine;

public class Unit_BlueDragon_2 : ShotDistanceUnit
{
	public override void SetAlive(bool state)
	{
		if (state == false && CreateUnitSlot.Count > 0)
		{
			for (int i = 0; i < CreateUnitSlot.Count; i++)
			{
				GameDataManager.Instance.m_cDefenceControl.CountingUnitCount(false, CreateUnitSlot[i], this);
			}
		}

		base.SetAlive(state);
	}
}
