/*
 * Checks the callback forms of Database reads and execute, which answer only as Host.runFrame()
 * runs frames, and checks abort on a select query and an async state, which log and are then
 * destroyed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityLibs;
using Xunit;

public class AsyncTests
{
    [Fact]
    public void asynchronousReadsCallBackInTurnOverFrames()
    {
        Database db = TestHost.heroes();
        List<string> answers = new List<string>();
        db.select("hero", rows => answers.Add("select " + rows.Count), null, new[] { new Option(Option.Type.Order, "level") });
        db.get<Hero>(hero => answers.Add("get " + hero.Name), new[] { new Column("level", 2, Column.ConditionType.Eq) });
        // A level of at least 2 matches Zoë and Cid but not Ann.
        db.getList<Hero>(heroes => answers.Add("list " + string.Join(",", heroes.Select(hero => hero.Name))), new[] { new Column("level", 2, Column.ConditionType.Ge) });

        string log = TestHost.log(() => {
            Host.runFrame();
            // One frame is not enough for any answer.
            Assert.Empty(answers);
            TestHost.runFrames(() => answers.Count == 3);
            // An answer can come before its query logs Terminated, so one more frame lets the last
            // query do so before the three are counted.
            Host.runFrame();
        });
        Assert.Equal(new[] { "select 3", "get Zoë", "list Zoë,Cid" }, answers);
        Assert.Equal(3, Regex.Matches(log, "DatabaseSelectQuery\\] Terminated").Count);
    }

    [Fact]
    public void asynchronousExecuteRunsTheListInOrderThenCallsBack()
    {
        Database db = TestHost.fresh();
        db.create("hero", new Hero().Schemas.ToArray());
        int calls = 0;
        db.execute(new List<string> {
            SqlBuilder.insert("hero", new Column("id", "h1"), new Column("level", 1)),
            SqlBuilder.update("hero", new[] { new Column("level", 7) }, new[] { new Column("id", "h1", Column.ConditionType.Eq) }),
        }, () => calls++);
        // calls must then be exactly 1, because execute calls back once for the whole list rather
        // than once per statement.
        TestHost.runFrames(() => calls > 0);
        Assert.Equal(1, calls);
        // The update ran after the insert, so h1 reads level 7.
        Assert.Equal(7, db.get<Hero>("h1").Level);

        db.execute(new List<string> {
            SqlBuilder.insert("hero", new Column("id", "h2")),
            SqlBuilder.insert("hero", new Column("id", "h3")),
        }, () => calls++);
        TestHost.runFrames(() => calls > 1);
        Assert.Equal(3, db.count("hero"));

        db.execute(new List<string>(), () => calls++);
        // An empty list calls back at once, without running a frame.
        Assert.Equal(3, calls);
        TestHost.runFrames(() => false);
    }

    [Fact]
    public void abortLogsAndDestroysTheQuery()
    {
        TestHost.fresh();
        DatabaseSelectQuery select = PrefabFactory.create("Prefabs/Database/DatabaseSelectQuery", "DatabaseSelectQuery", null, true).GetComponent<DatabaseSelectQuery>();
        SQLiteDBAsyncHelper helper = new SQLiteDBAsyncHelper(File.getFullPath("data.db"));
        SQLiteAsync connection = helper.DB;
        DatabaseAsyncState state = DatabaseAsyncState.create(connection, new List<string> { SqlBuilder.begin() });

        string log = TestHost.log(() => {
            select.abort();
            state.abort();
            // Destroy takes effect at the end of a frame, so both objects compare equal to null
            // only after this one.
            Host.runFrame();
        });
        Assert.Contains("[DatabaseSelectQuery] Aborted", log);
        Assert.Contains("[DatabaseAsyncState] => Abort", log);
        Assert.True(select == null);
        Assert.True(state == null);
        helper.Dispose();
        // Dispose closed the connection, so a new query on it throws.
        Assert.ThrowsAny<System.InvalidOperationException>(() => connection.Query(SqlBuilder.begin(), (query, queryState) => { }));
    }
}
