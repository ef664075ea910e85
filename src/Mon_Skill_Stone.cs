/*
 * A stone projectile that takes all its behavior from ProjectlleDirect.
 */
using UnityEngine;

public class Mon_Skill_Stone : ProjectlleDirect
{
}
