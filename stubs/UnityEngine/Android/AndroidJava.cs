// Stand-in for Unity's Android bridge (AndroidJNI, AndroidJavaClass, AndroidJavaObject) and the game's Java activity behind it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class AndroidJNI
    {
        public static int AttachCurrentThread() { return 0; }
    }

    public class AndroidJavaObject : IDisposable
    {
        internal string m_ClassName;
        bool m_IsActivity;

        internal AndroidJavaObject() { }

        public void Call(string methodName, params object[] args)
        {
            Record(methodName, args);
            if (m_IsActivity && methodName == "PurchaseItem") StandIn.Device.Purchase(args != null && args.Length > 0 ? args[0] as string : null);
        }

        // The activity's getters, answered by name with plain values; any other method gives "" or 0.
        public T Call<T>(string methodName, params object[] args)
        {
            Record(methodName, args);
            object value = null;
            if (m_IsActivity)
            {
                switch (methodName)
                {
                    case "GetVersion": value = "1.12"; break;
                    case "GetPackegeName": value = "com.example.towerpuzzle"; break;
                    case "GetSoundState": value = 1; break;
                    case "GetMoreGameState": value = 0; break;
                }
            }
            if (value == null && typeof(T) == typeof(string)) value = string.Empty;
            return value is T ? (T)value : default(T);
        }

        public T GetStatic<T>(string fieldName)
        {
            if (m_ClassName == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
                return (T)(object)new AndroidJavaObject { m_IsActivity = true };
            return default(T);
        }

        public void Dispose() { }

        void Record(string methodName, object[] args)
        {
            if (m_IsActivity) StandIn.Device.Calls.Add(methodName + "(" + string.Join(",", args ?? new object[0]) + ")");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { m_ClassName = className; }
    }
}

namespace UnityEngine.StandIn
{
    // The Java activity's side: what it was asked, and how it answers a purchase.
    public static class Device
    {
        public static bool AnswerPaid;
        public static List<string> Calls = new List<string>();

        // Unpaid unless a test set AnswerPaid; the answer goes to the "AndroidDevice" object as the activity sends it.
        internal static void Purchase(string productId)
        {
            GameObject target = GameObject.Find("AndroidDevice");
            if (target == null) return;
            if (AnswerPaid)
            {
                string token = Guid.NewGuid().ToString("N");
                target.SendMessage("OnPurchaseSuccess", "{\"productId\":\"" + productId + "\",\"tradeID\":\"T" + token.Substring(0, 12)
                    + "\",\"purchaseToken\":\"" + token + "\"}");
            }
            else target.SendMessage("OnPurchaseFailure", productId);
        }
    }
}
