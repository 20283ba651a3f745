// Stand-in for the SQLite plugin (SQLiteDB, SQLiteQuery, SQLiteAsync): a small replacement that hands
// the work on to Microsoft.Data.Sqlite and writes no SQL of its own. SQLiteAsync has no worker
// thread: each call does its work, then calls back.
using System;
using Microsoft.Data.Sqlite;

public static class SQLite
{
    /// <summary>
    /// The storage class of a value.
    /// </summary>
    public enum Type
    {
        Integer,
        Float,
        Text,
        Blob,
        Null,
    }
}

public class SQLiteDB
{
    internal SqliteConnection Connection { get; private set; }

    /// <summary>
    /// Opens the database file, creating it if need be; unpooled, so that Close closes the file.
    /// </summary>
    public void Open(string path)
    {
        SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
        builder.DataSource = path;
        builder.Pooling = false;
        Connection = new SqliteConnection(builder.ToString());
        Connection.Open();
    }

    public void Close()
    {
        Connection.Dispose();
    }
}

public class SQLiteQuery
{
    private readonly SqliteCommand command;
    private SqliteDataReader reader;

    /// <summary>
    /// Prepares the statement at once, so a bad statement throws here.
    /// </summary>
    public SQLiteQuery(SQLiteDB db, string sql)
    {
        command = db.Connection.CreateCommand();
        command.CommandText = sql;
        command.Prepare();
    }

    /// <summary>
    /// The column names of the result.
    /// </summary>
    public string[] Names
    {
        get {
            string[] names = new string[reader.FieldCount];
            for (int i = 0; i < names.Length; i++) {
                names[i] = reader.GetName(i);
            }
            return names;
        }
    }

    /// <summary>
    /// Runs the statement and moves to its next row; false when there is none.
    /// </summary>
    public bool Step()
    {
        if (reader == null) {
            reader = command.ExecuteReader();
        }
        return reader.Read();
    }

    /// <summary>
    /// The storage class of the named column's value in the current row.
    /// </summary>
    public SQLite.Type GetFieldType(string name)
    {
        object value = reader.GetValue(reader.GetOrdinal(name));
        if (value is long) {
            return SQLite.Type.Integer;
        }
        if (value is double) {
            return SQLite.Type.Float;
        }
        if (value is string) {
            return SQLite.Type.Text;
        }
        if (value is byte[]) {
            return SQLite.Type.Blob;
        }
        return SQLite.Type.Null;
    }

    public string GetString(string name)
    {
        return reader.GetString(reader.GetOrdinal(name));
    }

    public int GetInteger(string name)
    {
        return reader.GetInt32(reader.GetOrdinal(name));
    }

    public double GetDouble(string name)
    {
        return reader.GetDouble(reader.GetOrdinal(name));
    }

    public byte[] GetBlob(string name)
    {
        return (byte[])reader.GetValue(reader.GetOrdinal(name));
    }

    public void Release()
    {
        if (reader != null) {
            reader.Dispose();
        }
        command.Dispose();
    }
}

public class SQLiteAsync
{
    private readonly SQLiteDB db = new SQLiteDB();

    public void Open(string path, Action<bool, object> callback, object state)
    {
        bool succeeded = true;
        try {
            db.Open(path);
        } catch (SqliteException) {
            succeeded = false;
        }
        callback(succeeded, state);
    }

    public void Query(string sql, Action<SQLiteQuery, object> callback)
    {
        callback(new SQLiteQuery(db, sql), null);
    }

    public void Step(SQLiteQuery query, Action<SQLiteQuery, bool, object> callback, object state)
    {
        callback(query, query.Step(), state);
    }

    public void Release(SQLiteQuery query, Action<object> callback, object state)
    {
        query.Release();
        callback(state);
    }

    public void Close(Action<object> callback, object state)
    {
        db.Close();
        callback(state);
    }
}
