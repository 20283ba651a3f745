/*
 * Opens a SQLiteDB on a file under the persistent data path and closes it on Dispose.
 */
using UnityEngine;
using System;

public class SQLiteDBHelper : IDisposable
{
    public SQLiteDB Db { get; private set; }

    public SQLiteDBHelper(string name)
    {
        Db = new SQLiteDB();
        Db.Open(Application.persistentDataPath + "/" + name);
    }

    public void Dispose()
    {
        Db.Close();
    }
}
