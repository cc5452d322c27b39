/*
 * Gives each type T one lazily made instance. The first read of Instance with none stored creates
 * a hidden, unsaved GameObject named after T and adds T to it. OnDestroy clears the slot, so a
 * later read makes a new one.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Component
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if(_instance == null)
            {
                var singletonObject = new GameObject();
                singletonObject.hideFlags = HideFlags.HideAndDontSave;
                singletonObject.name = typeof(T).Name;
                _instance = singletonObject.AddComponent<T>();
            }
            return _instance;
        }
    }

    private void OnDestroy()
    {
        if(_instance == this)
        {
            _instance = null;
        }
    }
}
