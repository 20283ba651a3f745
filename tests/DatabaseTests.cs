/*
 * Tests the synchronous Database calls on a fresh data file: waking and reconnecting; creating,
 * widening and dropping tables; writes and transactions; filtered and paged reads; deleting the
 * file; and the log of a bad statement. The read tests expect TestHost.heroes() to hold h1 Ann, h2
 * Zoë and h3 Cid, with Ann lowest in level and Cid highest, and the expected names follow from
 * that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityLibs;
using Xunit;

public class DatabaseTests
{
    private static string[] names(ArrayList rows)
    {
        // Each row from select is a dictionary keyed by column name; this keeps only the names, in
        // row order.
        return rows.Cast<Dictionary<string, object>>().Select(row => (string)row["name"]).ToArray();
    }

    [Fact]
    public void databaseWakesOpensDataFileAndReconnects()
    {
        TestHost.fresh();
        // Adding the component to a live GameObject runs Awake at once, which sets Instance and
        // creates data.db in the data folder before the asserts.
        Database db = new GameObject("Database").AddComponent<Database>();
        Assert.Same(db, Database.Instance);
        Assert.True(System.IO.File.Exists(Path.Combine(Application.persistentDataPath, "data.db")));
        db.create("hero", new Hero().Schemas.ToArray());

        db.disConnect();
        // While disconnected, any query throws; connect and reconnect both return to the same
        // file, and its table is still there.
        Assert.ThrowsAny<Exception>(() => db.exists("hero"));
        db.connect();
        Assert.True(db.exists("hero"));
        db.reconnect();
        Assert.True(db.exists("hero"));
    }

    [Fact]
    public void tablesAreCreatedListedWidenedAndDropped()
    {
        Database db = TestHost.fresh();
        db.create("log", new Schema[] {
            new Schema(Schema.Type_Int, "id", Schema.Attribute.Primary_Key, Schema.Attribute.Auto_Increment),
            new Schema(Schema.Type_String, "text", Schema.Attribute.Not_Null),
        });
        db.insert("log", new Column("text", "a"));
        // delete with no condition empties the table, yet the next row gets id 2, so the
        // auto-increment key does not reuse 1.
        db.delete("log");
        db.insert("log", new Column("text", "b"));
        Assert.Equal(2, ((Dictionary<string, object>)db.select("log", new Column[0])[0])["id"]);
        // The Not_Null column rejects a null value, and the insert throws.
        Assert.ThrowsAny<Exception>(() => db.insert("log", new Column("text", null)));

        Hero hero = new Hero();
        db.create(hero.TableName, hero.Schemas.ToArray());
        Assert.True(db.exists("hero"));
        Assert.False(db.exists("villain"));
        Assert.Contains("hero", db.getTables());

        // updateSchema adds the subclass's two extra columns to the existing table, so a new row
        // then has all five, in this order.
        db.updateSchema(new GuildHero());
        TestHost.hero(db, "h1", "Ann", 1);
        Dictionary<string, object> row = (Dictionary<string, object>)db.select("hero", new Column[0])[0];
        Assert.Equal(new[] { "id", "name", "level", "guild", "gold" }, row.Keys);

        db.drop("hero");
        Assert.False(db.exists("hero"));
    }

    [Fact]
    public void writesChangeTheRows()
    {
        Database db = TestHost.heroes();
        // Traced by id: h1 becomes Amy, h2 is replaced by Bea, h3 is deleted, h4 is inserted and
        // then deleted within the list, and h5 has no name; hence Amy, Bea, null below.
        db.update("hero", new[] { new Column("level", 5), new Column("name", "Amy") }, new[] { new Column("id", "h1", Column.ConditionType.Eq) });
        db.replace("hero", new Hero { Id = "h2", Name = "Bea", Level = 2 }.serialize().ToArray(), null);
        db.delete("hero", new[] { new Column("id", "h3", Column.ConditionType.Eq) });
        db.execute(SqlBuilder.insert("hero", new Column("id", "h4"), new Column("name", "Dan")));
        db.execute(new List<string> { SqlBuilder.insert("hero", new Column("id", "h5")), SqlBuilder.delete("hero", new[] { new Column("id", "h4", Column.ConditionType.Eq) }) });
        Assert.Equal(new[] { "Amy", "Bea", null }, names(db.select("hero", null, new[] { new Option(Option.Type.Order, "id") })));
        Assert.Equal(5, db.get<Hero>("h1").Level);

        db.begin();
        TestHost.hero(db, "h6", "Eve", 6);
        // The rollback discards h6, inserted since begin, while the commit keeps h7.
        db.execute(SqlBuilder.rollback());
        db.begin();
        TestHost.hero(db, "h7", "Fay", 7);
        db.execute(SqlBuilder.commit());
        Assert.Null(db.get<Hero>("h6"));
        Assert.Equal("Fay", db.get<Hero>("h7").Name);

        // The table is emptied but kept, since count still answers 0.
        db.truncate("hero");
        Assert.Equal(0, db.count("hero"));
    }

    [Fact]
    public void readsBringBackWhatWasWritten()
    {
        Database db = TestHost.heroes();
        // A raw query skips the decoding that select does, so the stored name comes back as its
        // Base64 text, not the plain name.
        using (SQLiteQueryHelper raw = db.createQuery(SqlBuilder.select("hero", new[] { new Column("level", 1, Column.ConditionType.Eq) }))) {
            raw.Query.Step();
            Assert.Equal("QW5u", raw.Query.GetString("name"));
        }

        Column[] upper = { new Column("level", 2, Column.ConditionType.Ge) };
        // A level of at least 2 keeps Cid and Zoë, highest level first.
        Assert.Equal(new[] { "Cid", "Zoë" }, names(db.select("hero", upper, new[] { new Option(Option.Type.Order_Desc, "level") })));
        // The same call accepts lists as well as arrays.
        Assert.Equal(new[] { "Ann" }, names(db.select("hero", new List<Column> { new Column("name", "Ann", Column.ConditionType.Eq) }, new List<Option> { new Option(Option.Type.Limit, 1) })));
        Assert.Equal(3, db.count("hero"));
        Assert.Equal(2, db.count("hero", upper));

        Assert.Equal("Zoë", db.get<Hero>("h2").Name);
        Assert.Equal("h3", db.get<Hero>(new[] { new Column("name", "Cid", Column.ConditionType.Eq) }).Id);
        // get returns null when no row matches, rather than throwing.
        Assert.Null(db.get<Hero>(new[] { new Column("level", 9, Column.ConditionType.Eq) }));
        // Ascending by level gives Ann, Zoë, Cid; offset 1 skips Ann and limit 2 takes the next
        // two.
        List<Hero> page = db.getList<Hero>(null, new[] { new Option(Option.Type.Order_Asc, "level"), new Option(Option.Type.Limit, 2), new Option(Option.Type.Offset, 1) });
        Assert.Equal(new[] { "Zoë", "Cid" }, page.Select(hero => hero.Name));
    }

    [Fact]
    public void deleteRemovesTheFileAndReconnectsToAnEmptyOne()
    {
        Database db = TestHost.fresh();
        db.create("hero", new Hero().Schemas.ToArray());
        // delete() removes the data file and reconnects, so the new file has no tables and hero
        // can be made again, empty.
        Assert.True(db.delete());
        Assert.Empty(db.getTables());
        db.create("hero", new Hero().Schemas.ToArray());
        Assert.Equal(0, db.count("hero"));
    }

    [Fact]
    public void badStatementIsLoggedThenRethrown()
    {
        Database db = TestHost.fresh();
        // The select on a missing table throws after logging both its SQL and an error message,
        // each tagged [Database].
        string log = TestHost.log(() => Assert.ThrowsAny<Exception>(() => db.select("villain", new Column[0])));
        Assert.Contains("[Database] SELECT * FROM villain", log);
        Assert.Contains("[Database] select データが不正です", log);
    }

    /// <summary>
    /// A Hero with two more columns appended after its own, for updateSchema to add to the table.
    /// </summary>
    private class GuildHero : Hero
    {
        public override List<Schema> Schemas
        {
            get {
                List<Schema> schemas = base.Schemas;
                schemas.Add(new Schema(Schema.Type_String, "guild"));
                schemas.Add(new Schema(Schema.Type_Int, "gold"));
                return schemas;
            }
        }
    }
}
