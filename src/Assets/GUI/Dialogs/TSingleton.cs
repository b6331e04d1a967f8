/*
 * Keeps one static instance per closed type T: the first object whose Awake runs becomes the
 * singleton, and later ones are ignored but not destroyed. The slot is cleared only when that same
 * instance is destroyed, which leaves it null even if other copies remain.
 */
using UnityEngine;

public class TSingleton<T> : MonoBehaviour where T: class
{
     private static T ms_Singleton;

     public static T singleton
     {
          get
          {
               return ms_Singleton;
          }
     }
    
     public virtual void Awake()
     {
          if (ms_Singleton == null)
          {
               ms_Singleton = this as T;
          }
     }

     public void OnDestroy()
     {
          if (ms_Singleton == this as T)
               ms_Singleton = null;
     }
}	//end of class
