/*
 * Adds a GameObject extension method that returns the object's attached Form_Base component.
 */
using UnityEngine;
using UnityEngine.UI;
using PritaDor;

public static class MIExtensionMethod
{
    public static Form_Base GetForm(this GameObject obj)
    {
        return obj.GetComponent<Form_Base>();
    }
}
