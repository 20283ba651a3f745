/*
 * Wraps one SQLiteQuery so that a using block releases it, and reads fields by column name into
 * plain objects. getValue picks the reader from the column's stored type, and getRecord gathers
 * every column of the current row into a dictionary.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SQLiteQueryHelper : IDisposable
{
    private SQLiteQuery query;

    public SQLiteQueryHelper(SQLiteQuery query)
    {
        this.query = query;
    }

    public SQLiteQuery Query {
        get {
            return query;
        }
    }

    public object getValue(string key)
    {
        switch (Query.GetFieldType(key)) {
        case SQLite.Type.Text:
            // Text is passed through the decoder that pairs with the encoder SqlBuilder applies to
            // string values.
            return UnityLibs.TextBase64Factory.createDecoderForUTF8().decode(Query.GetString(key));
        case SQLite.Type.Integer:
            return Query.GetInteger(key);
        case SQLite.Type.Float:
            return Query.GetDouble(key);
        case SQLite.Type.Blob:
            return Query.GetBlob(key);
        default:
            return null;
        }
    }

    public Dictionary<string, object> getRecord()
    {
        Dictionary<string, object> result = new Dictionary<string, object>();

        foreach (string key in Query.Names) {
            result.Add(key, getValue(key));
        }

        return result;
    }

    public void Dispose()
    {
        Query.Release();
    }
}
