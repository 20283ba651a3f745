using UnityEngine;

namespace UnityLibs
{
    /// <summary>
    /// Files of the game, named relative to Application.persistentDataPath.
    /// </summary>
    public class File
    {
        public static string getFullPath(string name)
        {
            return Application.persistentDataPath + "/" + name;
        }

        /// <summary>
        /// Deletes the file; false when there was none.
        /// </summary>
        public static bool delete(string name)
        {
            string path = getFullPath(name);
            if (!System.IO.File.Exists(path)) {
                return false;
            }

            System.IO.File.Delete(path);
            return true;
        }
    }
}
