/*
 * Adds nothing of its own; all behaviour comes from LongDistanceUnit unchanged.
 */
using UnityEngine;

public class Unit_Shaman_2 :LongDistanceUnit
{
  
}
