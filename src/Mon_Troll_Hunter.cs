/*
 * A monster type that adds nothing to LongDistanceUnit's behavior.
 */
using UnityEngine;

public class Mon_Troll_Hunter : LongDistanceUnit
{
}
