/*
 * A monster type that adds nothing to ShotDistanceUnit's behavior.
 */
using UnityEngine;

public class Mon_OrcPF : ShotDistanceUnit
{
}
