using UnityEngine;

namespace UnityLibs
{
    /// <summary>
    /// Makes live objects from the prefabs under Resources.
    /// </summary>
    public class PrefabFactory
    {
        public static GameObject create(string path, string name)
        {
            return create(path, name, null, false);
        }

        /// <summary>
        /// Instantiates the prefab at path under parent and gives the copy that name.
        /// </summary>
        public static GameObject create(string path, string name, Transform parent, bool instantiateInWorldSpace)
        {
            GameObject obj = Object.Instantiate(Resources.Load<GameObject>(path), parent, instantiateInWorldSpace);
            obj.name = name;
            return obj;
        }
    }
}
