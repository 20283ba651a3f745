using UnityEngine;
using System;
using System.Collections.Generic;
using UnityLibs;

/// <summary>
/// One shared instance gathers queued SQL and callbacks until its queue runs to the end. Db is
/// static and shared by every request.
/// </summary>
public class DatabaseAsyncState : MonoBehaviour, QueryStack.IQuery
{
    private const int Max_Query_Count = 20;

    private static SQLiteAsync Db { get; set; }// DB参照

    private List<Database.DatabaseExecuteCallback> Callback { get; set; }

    public List<string> Sql { get; set; }   // 実行するSQL
    private bool Completed { get; set; } // 完了
    private object LastState { get; set; }// 一番最後のState
    private int Index { get; set; }

    private static DatabaseAsyncState instance_ { get; set; }

    public bool IsComplete { get { return Completed; } }

    /// <summary>
    /// クエリ作成 
    /// </summary>
    /// <param name="db">Db.</param>
    /// <param name="sql">SQL</param>
    public static DatabaseAsyncState create(SQLiteAsync db, List<string> sql, Database.DatabaseExecuteCallback callback = null)
    {
        // When instance_ is not null, state is reused and the db argument is closed unused.
        DatabaseAsyncState state = instance_;

        // 初めてのクエリならオブジェクト作成し、DBを入れる
        if (instance_ == null) {
            GameObject obj = UnityLibs.PrefabFactory.create("Database/DatabaseAsyncState", "AsyncState");
            state = obj.GetComponent<DatabaseAsyncState>();

            instance_ = state;

            Db = db;
            state.Sql = new List<string>();
            state.Callback = new List<Database.DatabaseExecuteCallback>();
        } else {
            db.Close(closedState => { }, null);
        }

        // Every statement of the list is queued in order, and the callback runs after the last one;
        // an empty list runs the callback at once and marks the state complete.

        // SQLが空だったらSQLを入れない
        if (sql.Count == 0) {
            if (callback != null) {
                callback();
            }
            state.Completed = true;
            return state;
        } else {
            for (int i = 0; i < sql.Count; i++) {
                state.Sql.Add(sql[i]);
                state.Callback.Add(i == sql.Count - 1 ? callback : null);
            }
        }

        return state;
    }

    /// <summary>
    /// Query呼び出し
    /// </summary>
    private void queryCreated(SQLiteQuery query, object state)
    {
        Db.Step(query, stepInvoked, state);

    }

    /// <summary>
    /// Step呼び出し
    /// </summary>
    private void stepInvoked(SQLiteQuery query, bool step, object state)
    {
        if (step) {
            Db.Step(query, stepInvoked, state);
        } else {
            Db.Release(query, queryReleased, state);
        }
    }

    /// <summary>
    /// クエリ終了時処理
    /// </summary>
    /// <param name="state">State.</param>
    private void queryReleased(object state)
    {
        // コールバック呼び出し
        if (Callback[Index] != null) {
            Callback[Index]();
        }

        // 次のクエリを実行
        Index++;
        if (Index >= Sql.Count) {
            LastState = state;
            Completed = true;
            // Clearing instance_ makes the next create() build a new GameObject.
            instance_ = null;
        } else {
            execute();
        }
    }

    /// <summary>
    /// データベースを閉じた処理
    /// </summary>
    /// <param name="state">State.</param>
    private void databaseClosed(object state)
    {
        Db = null;
        Logger.info("[DatabaseAsyncState] Database closed");

        DelayedDestroy.destroy(gameObject, 0);
    }

    //===========================
    #region QueryStack.IQuery
    /// <summary>
    /// 実行
    /// </summary>
    public void execute()
    {
        // クエリ作成
        if (Sql.Count > 0) {
            // Db becomes null after a close, so the file is reopened by path before the current
            // statement runs.
            if (Db == null) {
                new SQLiteDBAsyncHelper(
                    File.getFullPath("data.db"),
                    delegate(SQLiteAsync openedDb) {
                    Db = openedDb;
                    Db.Query(Sql[Index], queryCreated);
                }
                );
            } else {
                Db.Query(Sql[Index], queryCreated);
            }
        }
    }

    /// <summary>
    /// 中止
    /// </summary>
    public void abort()
    {
        Logger.info("[DatabaseAsyncState] => Abort");
        DelayedDestroy.destroy(gameObject, 0);
    }

    /// <summary>
    /// 終了
    /// </summary>
    public void terminate()
    {
        // LastState is passed on to databaseClosed, which then destroys this object.
        Db.Close(databaseClosed, LastState);
    }

    #endregion
}
