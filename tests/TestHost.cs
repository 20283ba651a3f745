using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityLibs;
using Xunit;

// Database, DatabaseConnection and the engine's stand-in hold static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the host's part for the tests: one data folder and one Database component, with a fresh
/// data.db for each test.
/// </summary>
public static class TestHost
{
    public static Database fresh()
    {
        if (Database.Instance == null) {
            Application.persistentDataPath = Directory.CreateTempSubdirectory("backend").FullName;
            new GameObject("Database").AddComponent<Database>();
        }
        Database.Instance.delete();
        return Database.Instance;
    }

    /// <summary>
    /// A fresh data.db whose hero table holds Ann (h1, level 1), Zoë (h2, 2) and Cid (h3, 3).
    /// </summary>
    public static Database heroes()
    {
        Database db = fresh();
        db.create("hero", new Hero().Schemas.ToArray());
        hero(db, "h1", "Ann", 1);
        hero(db, "h2", "Zoë", 2);
        hero(db, "h3", "Cid", 3);
        return db;
    }

    public static void runFrames(Func<bool> done)
    {
        for (int frame = 0; frame < 100 && !done(); frame++) {
            Host.runFrame();
        }
    }

    /// <summary>
    /// What the action writes to the log.
    /// </summary>
    public static string log(Action action)
    {
        TextWriter output = Console.Out;
        TextWriter error = Console.Error;
        StringWriter writer = new StringWriter();
        Console.SetOut(writer);
        Console.SetError(writer);
        try {
            action();
        } finally {
            Console.SetOut(output);
            Console.SetError(error);
        }
        return writer.ToString();
    }

    public static void hero(Database db, string id, string name, int level)
    {
        Hero hero = new Hero { Id = id, Name = name, Level = level };
        db.insert(hero.TableName, hero.serialize().ToArray());
    }
}

/// <summary>
/// A caller's model, with a text id as get&lt;T&gt;(id) looks up.
/// </summary>
public class Hero : IModel
{
    public string Id { get; set; }
    public string Name { get; set; }
    public int Level { get; set; }

    public string TableName { get { return "hero"; } }

    public virtual List<Schema> Schemas
    {
        get {
            return new List<Schema> {
                new Schema(Schema.Type_String, "id", Schema.Attribute.Primary_Key, Schema.Attribute.Not_Null),
                new Schema(Schema.Type_String, "name"),
                new Schema(Schema.Type_Int, "level"),
            };
        }
    }

    public List<Column> serialize()
    {
        return new List<Column> { new Column("id", Id), new Column("name", Name), new Column("level", Level) };
    }

    public void deserialize(Dictionary<string, object> param)
    {
        Id = (string)param["id"];
        Name = (string)param["name"];
        Level = (int)param["level"];
    }
}
