// Stand-in for UnityEngine.ScriptableObject and CreateAssetMenuAttribute of the Unity engine (the
// host, not rebuilt here): a plain object, and an attribute that only holds its menu settings.
using System;

namespace UnityEngine
{
    public class ScriptableObject
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}
