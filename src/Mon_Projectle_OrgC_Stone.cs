/*
 * A projectile that uses the ProjectlleHighArc flight without any changes.
 */
using UnityEngine;

public class Mon_Projectle_OrgC_Stone : ProjectlleHighArc
{
}
