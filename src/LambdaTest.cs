/*
 * Shows three ways to attach a click handler through UIEventListener. Each assignment replaces the
 * previous onClick, so only the last lambda remains attached.
 */
using UnityEngine;
using System.Collections;

public class Program
{
    public System.Predicate<int> predicate;

    private bool Match(int value)
    {
        if (value == 0)
        {
            return true;
        }
        return false;
    }

    private void Init()
    {
        predicate = (int i) => { return true; };
    }
}

public class LambdaTest : MonoBehaviour {

    public GameObject btn;

   IEnumerator Start()
   {
       // Waits one frame before wiring the button.
       yield return 0;
       UIEventListener.Get(btn).onClick = GetName;

       UIEventListener.Get(btn).onClick = (GameObject go) => { Debug.Log("Call Get Name delegate"); };

       UIEventListener.Get(btn).onClick = 
           (GameObject go) => 
           {
               Debug.Log("Call Get Name delegate");
           }
       ;
   }

   private void GetName(GameObject go)
   {
       Debug.Log("Call Get Name normal");
   }
}
