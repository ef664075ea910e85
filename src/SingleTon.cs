/*
 * Lazily creates one instance of T for each closed generic type on the first read of Instance,
 * using double-checked locking. T must have no public constructor: if reflection finds one, it
 * throws InvalidOperationException. Otherwise Activator calls the non-public parameterless
 * constructor.
 */
using System;
using System.Reflection;

public abstract class SingleTon<T> where T : class
{
    protected SingleTon()
    {
    }
	
    private static object s_syncobj = new object();
    private static T s_instance = null;

    public static T Instance
    {
        get {
            if (s_instance == null)
            {
                CreateInstance();
            }

            return s_instance;
        }
    }

    static void CreateInstance()
    {
        lock (s_syncobj)
        {
            if (s_instance == null)
            {
                 Type objtype = typeof(T); 
                 ConstructorInfo[] ctors = objtype.GetConstructors();
                 if (ctors.Length > 0)
                 {
                     throw new InvalidOperationException(string.Format("{0} has at least one accesible ctor making it impossible to enforce singleton behaviour", objtype.Name));
                 }
                 s_instance = (T)Activator.CreateInstance(objtype, true);
            }
        }
    }
}
