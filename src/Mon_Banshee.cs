/*
 * A monster that takes all of its behaviour from ShotDistanceUnit and adds no members.
 */
using UnityEngine;

using static gConstant;
using gClass;

public class Mon_Banshee : ShotDistanceUnit
{
}
