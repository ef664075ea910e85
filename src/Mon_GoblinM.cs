/*
 * A ShotDistanceUnit monster that holds a public and a protected effect object.
 */
using UnityEngine;

public class Mon_GoblinM : ShotDistanceUnit
{
    public GameObject OriEffect;
    protected GameObject UseEffect;
}
