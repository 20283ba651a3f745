using System.Collections.Generic;

/// <summary>
/// Keeps one open connection a database file, shared by every caller that asks for that file.
/// </summary>
public class DatabaseConnection
{
    public static DatabaseConnection Instance { get; } = new DatabaseConnection();

    private readonly Dictionary<string, SQLiteDBHelper> connections = new Dictionary<string, SQLiteDBHelper>();

    /// <summary>
    /// Opens the file under Application.persistentDataPath, or returns the connection open already.
    /// </summary>
    public SQLiteDB getConnection(string fileName)
    {
        SQLiteDBHelper helper;
        if (!connections.TryGetValue(fileName, out helper)) {
            helper = new SQLiteDBHelper(fileName);
            connections.Add(fileName, helper);
        }

        return helper.Db;
    }

    /// <summary>
    /// Closes the file's connection and forgets it.
    /// </summary>
    public void release(string fileName)
    {
        SQLiteDBHelper helper;
        if (connections.TryGetValue(fileName, out helper)) {
            helper.Dispose();
            connections.Remove(fileName);
        }
    }
}
