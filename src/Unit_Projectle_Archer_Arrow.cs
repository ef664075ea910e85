/*
 * An arrow that uses the ProjectlleHighArc flight without any changes.
 */
using UnityEngine;

public class Unit_Projectle_Archer_Arrow : ProjectlleHighArc
{
}
