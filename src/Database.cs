/*
 * Wraps one SQLite file, data.db, for the game: a scene component publishes itself as a static
 * instance, holds a synchronous connection, and offers raw statement execution, table checks,
 * schema upgrades and typed reads. Typed reads create a model with new T(), take its TableName,
 * run a SELECT built by SqlBuilder and fill fresh models from the row dictionaries through
 * deserialize. Synchronous calls step SQLiteQuery objects wrapped in SQLiteQueryHelper, and
 * disposing the helper releases the query. Asynchronous calls go either through
 * DatabaseSelectQuery or through a DatabaseAsyncState queued on QueryStack. Awake must run before
 * any other call, since every query path reads Db or Instance.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityLibs;
using UnityEngine;

public class Database : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake. get and getList call select through this static property rather than
    /// through this, so they use whichever component was assigned last.
    /// </summary>
    public static Database Instance { get; private set; }

    //ゲーム内で使用するデータベース
    private const string Master_db_File_Name = "data.db";
    /// <summary>
    /// Replaced on each connect; createQuery builds every synchronous query on whatever connection
    /// this holds at that moment.
    /// </summary>
    public SQLiteDB Db { get; private set; }

    /// <summary>
    /// Completion callback for the asynchronous execute; DatabaseAsyncState keeps one slot per
    /// queued statement and fills only the last one.
    /// </summary>
    public delegate void DatabaseExecuteCallback();

    private void Awake()
    {
        // GetComponent on its own object returns this component, so Instance refers to this
        // object.
        Instance = GetComponent<Database>();
        Db = DatabaseConnection.Instance.getConnection(Master_db_File_Name);
    }

    /// <summary>
    /// Logs the SQL, then wraps a new query on the current Db. Callers must dispose the helper so
    /// the query is released; every caller here does so with a using block.
    /// </summary>
    public SQLiteQueryHelper createQuery(string sql)
    {
        Logger.info("[Database] " + sql);
        return new SQLiteQueryHelper(new SQLiteQuery(Db, sql));
    }

    /// <summary>
    /// The named connection is released first and then requested again, so Db ends up holding a
    /// connection handed out after the release.
    /// </summary>
    public void reconnect()
    {
        disConnect();
        connect();
    }

    public void connect()
    {
        Db = DatabaseConnection.Instance.getConnection(Master_db_File_Name);
    }

    public void disConnect()
    {
        DatabaseConnection.Instance.release(Master_db_File_Name);
    }

    /// <summary>
    /// DBファイル削除
    /// </summary>
    /// <returns><c>true</c>, if was deleted, <c>false</c> otherwise.</returns>
    public bool delete()
    {
        // The connection is released before the file is removed and requested again afterwards, so
        // Db is reassigned whether or not the deletion succeeded.
        disConnect();
        bool result = File.delete(Master_db_File_Name);
        connect();
        return result;
    }

    /// <summary>
    /// IDからデータを取得
    /// </summary>
    /// <returns>取得データ</returns>
    /// <param name="id">ID</param>
    /// <typeparam name="T">タイプ</typeparam>
    public T get<T>(string id) where T : IModel, new()
    {
        // Shorthand for a single condition, WHERE id = 'x', where x is the id after SqlBuilder's
        // string encoding, combined with LIMIT 1.
        return get<T>(new Column[]{new Column("id", id, Column.ConditionType.Eq)});
    }

    /// <summary>
    /// 条件からデータを取得
    /// </summary>
    /// <returns>取得データ</returns>
    /// <param name="where">条件</param>
    /// <typeparam name="T">タイプ</typeparam>
    public T get<T>(Column[] where = null) where T : IModel, new()
    {
        // This instance serves first as the source of TableName; it is filled and returned only
        // when a row comes back.
        T model = new T();

        ArrayList results = Database.Instance.select(model.TableName, where, new Option[] { new Option(Option.Type.Limit, 1) });

        if (results.Count > 0) {
            model.deserialize(results[0] as Dictionary<string, object>);
        }

        // With no matching row the result is default(T), which is null when T is a class.
        return results.Count > 0 ? model : default(T);
    }

    /// <summary>
    /// 条件からデータを取得
    /// </summary>
    /// <param name="callback"> callback</param>
    /// <param name="where">条件</param>
    /// <typeparam name="T">タイプ</typeparam>
    public void get<T>(Action<T> callback, Column[] where = null) where T : IModel, new()
    {
        // Used only for its TableName; the callback receives separate instances built from the
        // rows.
        T model = new T();

        // The lambda receives the rows as dictionaries and passes the first model to callback, or
        // default(T) when none came back.
        select(model.TableName, (ArrayList result) => {
            List<T> models = new List<T>();

            //取得データからデータを格納(格納するデータが1つなので、ループ1回のみ)
            foreach (Dictionary<string, object> record in result)
            {
                T tmp_model = new T();
                tmp_model.deserialize(record);

                models.Add(tmp_model);
            }

            //データを返す
            callback(models.Count == 0 ? default(T) : models[0]);
        }, where, new Option[] { new Option(Option.Type.Limit, 1) });
    }

    /// <summary>
    /// 条件からデータを取得
    /// </summary>
    /// <returns>取得データ</returns>
    /// <param name="where">条件</param>
    /// <param name="options">オプション</param>
    /// <typeparam name="T">タイプ</typeparam>
    public List<T> getList<T>(Column[] where = null, Option[] options = null) where T : IModel, new()
    {
        List<T> models = new List<T>();

        // Options are appended as given, so row order is fixed only when one is passed. For
        // example, new Option(Option.Type.Order_Desc, "id") adds ORDER BY id DESC.
        ArrayList results = Instance.select((new T()).TableName, where, options);

        //取得データからデータを格納
        foreach (Dictionary<string, object> record in results)
        {
            T tmp_model = new T();
            tmp_model.deserialize(record);

            models.Add(tmp_model);
        }

        //データを返す
        return models;
    }

    /// <summary>
    /// 条件からデータを非同期で取得
    /// </summary>
    /// <param name="callback"> callback</param>
    /// <param name="where">条件</param>
    /// <typeparam name="T">タイプ</typeparam>
    public void getList<T>(Action<List<T>> callback, Column[] where = null) where T : IModel, new()
    {
        // Unlike the synchronous getList, this form takes no options, so the statement has no
        // LIMIT or ORDER BY.
        select((new T()).TableName, (ArrayList result) => {
            List<T> models = new List<T>();

            //取得データからデータを格納
            foreach (Dictionary<string, object> record in result)
            {
                T tmp_model = new T();
                tmp_model.deserialize(record);

                models.Add(tmp_model);
            }

            //データを返す
            callback(models);
        }, where);
    }

    /// <summary>
    /// 存在するテーブル一覧を取得
    /// </summary>
    /// <returns>テーブル一覧</returns>
    /// <param name="where"> 条件</param>
    public List<string> getTables(Column[] where = null)
    {
        List<string> result = new List<string>();
        string sql = "SELECT * FROM sqlite_master ";

        // 条件作成
        if (where != null) {
            sql += SqlBuilder.where(where) + " AND type = 'table';";
        } else {
            sql += "WHERE type = 'table';";
        }

        try {
            using (SQLiteQueryHelper helper = createQuery(sql)) {
                while (helper.Query.Step()) {
                    // Each name is read through getValue, so a Text column passes through the same
                    // decoder that is used for stored data.
                    result.Add((string)helper.getValue("name"));
                }
            }
        } catch (Exception e)  {
            // The failing SQL is logged, then the exception is rethrown unchanged.
            Logger.error("[Database] データが不正です : " + e + "(" + sql + ")");
            throw;
        }

        return result;
    }

    /// <summary>
    /// テーブルスキーマ自動更新
    /// </summary>
    /// <param name="model">モデル</param>
    public void updateSchema(IModel model)
    {
        string sql = "PRAGMA table_info(" + model.TableName + ");";

        //存在するスキーマだけを取得
        using (SQLiteQueryHelper helper = createQuery(sql)) {
            List<string> schemaNames = new List<string>();
            while (helper.Query.Step()) {
                schemaNames.Add(helper.Query.GetString("name"));
            }

            // Only the list is copied, so removing matched entries leaves model.Schemas untouched
            // while the Schema objects are shared.
            List<Schema> schemas = new List<Schema>(model.Schemas);

            foreach (string name in schemaNames) {
                // Names are compared exactly and with case, so id and ID count as different
                // columns.
                Schema schema = schemas.Find(x => x.Name == name);
                if (schema != null) {
                    // 存在するスキーマは更新対象から外す
                    schemas.Remove(schema);
                }
            }

            // 追加のものがあれば更新
            foreach (Schema schema in schemas) {
                // SQLite's ALTER TABLE ADD accepts only one column, so each missing column is added
                // by a statement of its own.
                sql = SqlBuilder.alter(model.TableName, new Schema[] { schema });
                using (SQLiteQueryHelper updateHelper = createQuery(sql)) {
                    updateHelper.Query.Step();
                }
            }
        }
    }

    /// <summary>
    /// テーブルの有無のチェック
    /// </summary>
    /// <returns><c>true</c>, テーブルあり, <c>false</c> テーブルなし.</returns>
    /// <param name="tableName">テーブル名</param>
    public bool exists(string tableName)
    {
        bool result = false;
        // Single quotes are doubled for the SQL literal; a table named o'k is searched as 'o''k'.
        string escapedName = tableName == null ? null : tableName.Replace("'", "''");
        string sql = "SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='" + escapedName + "' LIMIT 1;";

        using (SQLiteQueryHelper helper = createQuery(sql)) {
            helper.Query.Step();
            result = (int)helper.getValue("COUNT(*)") > 0;
        }

        return result;
    }

    /// <summary>
    /// SQL実行
    /// </summary>
    /// <param name="sql">SQL</param>
    public void execute(string sql)
    {
        // The single statement is wrapped in a list so that both forms share one loop.
        List<string> sqlList = new List<string>();
        sqlList.Add(sql);

        execute(sqlList);
    }

    /// <summary>
    /// SQL複数実行
    /// </summary>
    /// <param name="sql">SQL</param>
    public void execute(List<string> sql)
    {
        try {
            // Statements run one after another, and each is stepped once and released before the
            // next. A failure stops the loop, and earlier statements stay applied because nothing
            // here rolls them back.
            foreach (string query in sql) {
                using (SQLiteQueryHelper helper = createQuery(query)) {
                    helper.Query.Step();
                }
            }
        } catch (Exception) {
            throw;
        }
    }

    /// <summary>
    /// SQL非同期実行
    /// </summary>
    /// <param name="sql">SQL</param>
    public void execute(List<string> sql, DatabaseExecuteCallback callback)
    {
        // An empty list finishes immediately: the callback, if any, runs synchronously and no
        // database is opened.
        if (sql.Count <= 0) {
            if (callback != null) {
                callback();
            }

            return;
        }

        //DBを開く
        new SQLiteDBAsyncHelper(UnityLibs.File.getFullPath(Master_db_File_Name),
            delegate(SQLiteAsync openedDb) {
                DatabaseAsyncState state = DatabaseAsyncState.create(openedDb, sql, callback);
                QueryStack.QueryStack.Instance.request(state);
            }
        );

    }

    /// <summary>
    /// SQLトランザクション開始
    /// </summary>
    public void begin()
    {
        // Only starts a transaction; ending it takes execute with SqlBuilder.commit() or
        // SqlBuilder.rollback() on the same connection.
        execute(SqlBuilder.begin());
    }

    //  ==============  ビルダー処理を繰り返し使用するものはここに記述  ==============

    /// <summary>
    /// SQLテーブルデータの消去
    /// </summary>
    /// <param name="tableName">テーブル名</param>
    public void truncate(string tableName)
    {
        // Runs DELETE FROM with no condition, the same as delete(tableName) with where null apart
        // from spacing.
        execute(SqlBuilder.truncate(tableName));
    }

    /// <summary>
    /// テーブルのデータ削除
    /// </summary>
    /// <param name="tableName">テーブル名</param>
    /// <param name="where">条件</param>
    public void delete(string tableName, Column[] where = null)
    {
        // With where null or empty, every row of the table is deleted.
        execute(SqlBuilder.delete(tableName, where));
    }

    public void create(string tableName, Schema[] schemas)
    {
        // Uses CREATE TABLE IF NOT EXISTS, so an existing table keeps its old columns;
        // updateSchema adds the missing ones.
        execute(SqlBuilder.create(tableName, schemas));
    }

    /// <summary>
    /// 行数取得
    /// </summary>
    /// <returns>行数</returns>
    /// <param name="tableName">テーブル名</param>
    /// <param name="where">条件</param>
    public int count(string tableName, Column[] where = null)
    {
        int count = 0;
        // For example, count("t", [Column("lv", 3, Ge)]) builds SELECT COUNT(*) FROM t WHERE lv >=
        // 3  LIMIT 1;, and with no conditions the WHERE part is left out.
        string sql = "SELECT COUNT(*) FROM " + tableName + " " + SqlBuilder.where(where) + " LIMIT 1;";

        try {
            using (SQLiteQueryHelper helper = createQuery(sql)) {
                helper.Query.Step();
                count = (int)helper.getValue("COUNT(*)");
            }
        } catch (Exception e) {
            Logger.error("[Database] count データが不正です : " + e + "(" + sql + ")");
            throw;
        }

        return count;
    }

    /// <summary>
    /// SQL実行
    /// </summary>
    /// <returns>取得行</returns>
    /// <param name="tableName">テーブル名</param>
    /// <param name="where">条件</param>
    /// <param name="options">オプション</param>
    public ArrayList select(string tableName, List<Column> where = null, List<Option> options = null)
    {
        Option[] optionsArray = null;
        Column[] whereArray = null;

        // Null lists stay null, so SqlBuilder emits no WHERE or option text for them.
        if (where != null) {
            whereArray = where.ToArray();
        }
        if (options != null) {
            optionsArray = options.ToArray();
        }

        return select(tableName, whereArray, optionsArray);
    }

    /// <summary>
    /// SQL非同期実行
    /// </summary>
    /// <param name="tableName">テーブル名</param>
    /// <param name="callback">Callback.</param>
    /// <param name="where">条件</param>
    /// <param name="options">オプション</param>
    public void select(string tableName, Action<ArrayList> callback, Column[] where = null, Option[] options = null)
    {
        List<string> sql = new List<string>();
        // The single statement is put in a list and handed with callback to DatabaseSelectQuery.
        sql.Add(SqlBuilder.select(tableName, where, options));
        DatabaseSelectQuery.request(sql, callback);
    }


    /// <summary>
    /// SQL同期実行
    /// </summary>
    /// <returns>取得行</returns>
    /// <param name="tableName">テーブル名</param>
    /// <param name="where">条件</param>
    /// <param name="options">オプション</param>
    public ArrayList select(string tableName, Column[] where = null, Option[] options = null)
    {
        ArrayList result = new ArrayList();
        // Every row becomes a dictionary keyed by column name through getRecord, so Text values
        // arrive decoded. When nothing matches, the result is an empty list.
        string sql = SqlBuilder.select(tableName, where, options);

        try {
            using (SQLiteQueryHelper helper = createQuery(sql)) {
                while (helper.Query.Step()) {
                    result.Add(helper.getRecord());
                }
            }
        } catch (Exception e) {
            Logger.error("[Database] select データが不正です : " + e + "(" + sql + ")");
            throw;
        }

        return result;
    }

    /// <summary>
    /// テーブルの削除
    /// </summary>
    /// <param name="tableName">テーブル名</param>
    public void drop(string tableName)
    {
        // Plain DROP TABLE with no IF EXISTS: SQLite reports an error for a missing table, and
        // execute passes that error on.
        execute(SqlBuilder.drop(tableName));
    }

    /// <summary>
    /// データ挿入
    /// </summary>
    public void insert(string tableName, params Column[] data)
    {
        // data needs at least one column, because SqlBuilder.insert reads data[0] directly.
        execute(SqlBuilder.insert(tableName, data));
    }

    /// <summary>
    /// データ更新
    /// </summary>
    public void update(string tableName, Column[] data, Column[] where)
    {
        // data needs at least one column. With where null, every row receives the new values.
        execute(SqlBuilder.update(tableName, data, where));
    }

    /// <summary>
    /// 置き換え
    /// </summary>
    public void replace(string tableName, Column[] data, Column[] where)
    {
        // Builds INSERT OR REPLACE, so a new row that clashes with an existing one on a unique or
        // primary key replaces it.
        execute(SqlBuilder.replace(tableName, data, where));
    }
}
