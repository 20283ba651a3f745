/*
 * Tests the SQL text that SqlGenerator and SqlBuilder build, and runs some of it on the database's
 * connection. A table is made, filled, read with AND, OR, LIMIT and OFFSET, and dropped, and whole
 * numbers and doubles are read back exactly. The clause builders are checked for their spacing,
 * for keeping the given order, and for writing decimals with a dot even under a culture that uses
 * a comma.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityLibs;
using Xunit;

public class SqlTests
{
    [Fact]
    public void generatorBuildsTheSqlThatItsQueryRuns()
    {
        Database database = TestHost.fresh();
        SQLiteDB db = database.Db;
        Dictionary<string, object> info = new Dictionary<string, object> { { "id", "int" }, { "name", "string" } };
        run(SqlGenerator.createInstance("gen").create(info).createQuery(db));
        run(SqlGenerator.createInstance("gen").insert(new Dictionary<string, object> { { "id", 1 }, { "name", "a" } }).createQuery(db));
        run(SqlGenerator.createInstance("gen").insert(new Dictionary<string, object> { { "id", 2 }, { "name", "b" } }).createQuery(db));
        // insertOrUpdate here adds a second row with id 2 beside the first, as the count of 4
        // below shows.
        run(SqlGenerator.createInstance("gen").insertOrUpdate(new Dictionary<string, object> { { "id", 2 }, { "name", "B" } }).createQuery(db));
        run(SqlGenerator.createInstance("gen").insert(new Dictionary<string, object> { { "id", 3 }, { "name", "c" } }).createQuery(db));

        // Conditions join left to right and SQL ranks AND above OR, so the rows matched are both
        // id 2 rows plus id 1 by its name; OFFSET 1 skips the first in the order the test expects,
        // and LIMIT 2 keeps b and B.
        SqlGenerator select = SqlGenerator.createInstance("gen").select().and("id", SqlGenerator.Condition.Ge, 2).and("id", SqlGenerator.Condition.Lt, 3).or("name", SqlGenerator.Condition.Eq, "a").limit(2).offset(1);
        // String values enter the SQL as the Base64 of their text, matching what insert stored.
        Assert.Equal("SELECT * FROM gen  WHERE id >= 2 AND id < 3 OR name = 'YQ==' LIMIT 2 OFFSET 1 ;", select.ToString());
        using (SQLiteQueryHelper query = new SQLiteQueryHelper(select.createQuery(db))) {
            Assert.True(query.Query.Step());
            // getValue gives back the decoded text, not the stored Base64.
            Assert.Equal("b", query.getValue("name"));
            Assert.True(query.Query.Step());
            Assert.Equal("B", query.getValue("name"));
            Assert.False(query.Query.Step());
        }
        Assert.Equal(4, database.count("gen"));
        run(SqlGenerator.createInstance("gen").drop().createQuery(db));
        Assert.False(database.exists("gen"));

        run(SqlGenerator.createInstance("num").create(new Dictionary<string, object> { { "big", "long" }, { "ratio", "double" } }).createQuery(db));
        // 9007199254740993 lies above 2^53, where a double cannot hold every integer, so getting
        // exactly 3 from the subtraction shows the value was written and read as a 64-bit integer.
        run(SqlGenerator.createInstance("num").insert(new Dictionary<string, object> { { "big", 9007199254740993L }, { "ratio", 2.0 } }).createQuery(db));
        using (SQLiteQueryHelper query = database.createQuery("SELECT big - 9007199254740990 AS low, ratio FROM num;")) {
            query.Query.Step();
            Assert.Equal(3, query.getValue("low"));
            // ratio, stored from 2.0, comes back as the double 2.0.
            Assert.Equal(2.0, query.getValue("ratio"));
        }
    }

    /// <summary>
    /// One Step runs a statement that returns no rows, and Release then frees it.
    /// </summary>
    private static void run(SQLiteQuery query)
    {
        query.Step();
        query.Release();
    }

    [Fact]
    public void whereJoinsConditionsAndOptionsKeepArrayOrder()
    {
        // No conditions give an empty string, not a bare WHERE.
        Assert.Equal(string.Empty, SqlBuilder.where(new Column[0]));
        Column[] where = {
            new Column("a", 1, Column.ConditionType.Eq, Column.ConjuctionType.Or),
            new Column("b", "b", Column.ConditionType.Ne, Column.ConjuctionType.And),
            new Column("c", null, Column.ConditionType.Is, Column.ConjuctionType.Or),
            new Column("d", 2, Column.ConditionType.Le, Column.ConjuctionType.And),
        };
        // Each conjunction goes before its own column and the first column's is dropped, so a's Or
        // vanishes and b's And joins a to b; Ne writes <> and Is with null writes IS NULL.
        Assert.Equal("WHERE a = 1 AND b <> 'Yg==' OR c IS NULL AND d <= 2 ", SqlBuilder.where(where));
        Option[] options = { new Option(Option.Type.Group, "a"), new Option(Option.Type.Order_Desc, "b"), new Option(Option.Type.Limit, 3), new Option(Option.Type.Offset, 6) };
        // Options come out in the array's order, each followed by a space.
        Assert.Equal("GROUP BY a ORDER BY b DESC LIMIT 3 OFFSET 6 ", SqlBuilder.option(options));

        CultureInfo culture = CultureInfo.CurrentCulture;
        // German culture writes 1.5 as 1,5, yet both builders still write a dot; the finally
        // restores the culture for other tests.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try {
            Assert.Equal("WHERE a = 1.5 ", SqlBuilder.where(new[] { new Column("a", 1.5, Column.ConditionType.Eq) }));
            Assert.Equal("SELECT * FROM t  WHERE a = 1.5 ;", SqlGenerator.createInstance("t").select().and("a", SqlGenerator.Condition.Eq, 1.5).ToString());
        } finally {
            CultureInfo.CurrentCulture = culture;
        }
    }
}
