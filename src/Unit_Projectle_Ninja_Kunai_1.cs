/*
 * Adds nothing to ProjectlleDirect, so all flight and hit behaviour comes from that base class.
 */
using UnityEngine;

public class Unit_Projectle_Ninja_Kunai_1 : ProjectlleDirect 
{
}
