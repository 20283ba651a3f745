/*
 * Plays the host's part for the scripts, then uses the database the way a game script would: it
 * makes an items table, fills it with three rows, and reads them back twice, first directly in id
 * order and then through a callback that arrives only while Host.runFrame() pumps frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityLibs;

/// <summary>
/// A record of the example's table.
/// </summary>
public class Item : IModel
{
    public int Id { get; set; }
    public string Name { get; set; }
    public int Score { get; set; }

    public string TableName { get { return "items"; } }

    public List<Schema> Schemas
    {
        get {
            return new List<Schema> {
                new Schema(Schema.Type_Int, "id", Schema.Attribute.Primary_Key, Schema.Attribute.Auto_Increment),
                new Schema(Schema.Type_String, "name", Schema.Attribute.Not_Null),
                new Schema(Schema.Type_Int, "score"),
            };
        }
    }

    public List<Column> serialize()
    {
        // Id is left out, so the auto-increment key gives each inserted row its number.
        return new List<Column> { new Column("name", Name), new Column("score", Score) };
    }

    public void deserialize(Dictionary<string, object> param)
    {
        Id = (int)param["id"];
        Name = (string)param["name"];
        Score = (int)param["score"];
    }

    public override string ToString()
    {
        return Id + " " + Name + " " + Score;
    }
}

/// <summary>
/// Does the host's part that Unity plays for the scene scripts, then uses the database as a game
/// script would.
/// </summary>
public class Program
{
    public static void Main()
    {
        // This must come before the component is added, because AddComponent on a live GameObject
        // runs Awake at once and the database opens its file under this folder there.
        Application.persistentDataPath = Path.Combine(AppContext.BaseDirectory, "data");
        Directory.CreateDirectory(Application.persistentDataPath);
        new GameObject("Database").AddComponent<Database>();

        Database db = Database.Instance;
        Item model = new Item();
        db.create(model.TableName, model.Schemas.ToArray());
        // Clears the rows an earlier run left in the data folder.
        db.truncate(model.TableName);
        foreach (string name in new string[] { "sword", "shield", "potion" }) {
            // Scores are ten per letter: sword 50, shield 60, potion 60.
            db.insert(model.TableName, new Item { Name = name, Score = name.Length * 10 }.serialize().ToArray());
        }

        Console.WriteLine("Read back:");
        foreach (Item item in db.getList<Item>(null, new Option[] { new Option(Option.Type.Order, "id") })) {
            Console.WriteLine("  " + item);
        }

        bool answered = false;
        // Gt is strict, so shield and potion pass and sword's 50 does not.
        db.getList<Item>(items => {
            Console.WriteLine("Read back asynchronously, score over 50:");
            items.ForEach(item => Console.WriteLine("  " + item));
            answered = true;
        }, new Column[] { new Column("score", 50, Column.ConditionType.Gt) });
        // Stops once the callback has run, or after 100 frames without it.
        for (int frame = 0; frame < 100 && !answered; frame++) {
            Host.runFrame();
        }
    }
}
