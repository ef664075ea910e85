/*
 * A stage boss whose per-update routine is overridden to do nothing.
 */
using UnityEngine;

public class Mon_Boss_Raid : StageTargetUnit
{
    public override void UpdateCorutine()
    {
    }

}
