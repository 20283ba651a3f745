/*
 * Builds one SQL statement by chaining calls on a fresh instance. The statement head goes into
 * sql, conditions added by and/or go into whereSql, and LIMIT/OFFSET go into conditionSql.
 * ToString joins the three parts in that order, adding WHERE only when conditions exist and ending
 * with a semicolon. Values pass through convertValue, so strings are encoded and quoted and
 * booleans become 0 or 1. An instance is never reset, so calling two head methods such as select
 * and drop on it appends both into one string.
 */
using System;
using System.Globalization;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// SQL文字列を生成するヘルパー
/// </summary>
#pragma warning disable
public class SqlGenerator
{
	/// <summary>
	/// Ne is rendered as &lt;&gt;, the SQL form of not-equal.
	/// </summary>
	public enum Condition {
		Eq, // ==
		Ne, // !=
		Lt, // <
		Le, // <=
		Gt, // >
		Ge, // >=	
	}

    private string tableName; // テーブル名
	private StringBuilder sql; // SQL
	private StringBuilder whereSql; // Where文
	private StringBuilder conditionSql; // where以外の条件SQL
		
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="tableName">テーブル名</param>
	public SqlGenerator(string tableName)
	{
		sql = new StringBuilder();
		whereSql = new StringBuilder();
		conditionSql = new StringBuilder();
        this.tableName = tableName;
	}

	/// <summary>
	/// インスタンスの作成
	/// </summary>
	/// <returns>The instance.</returns>
	public static SqlGenerator createInstance(string tableName)
	{
		return new SqlGenerator(tableName);
	}

	/// <summary>
	/// 条件を文字列に変換する
	/// </summary>
	/// <returns>変換後文字列</returns>
	/// <param name="condition">Condition.</param>
	private string getConditionText(Condition condition)
	{
		// 条件を文字列に変換
		string ret = string.Empty;
		// A value outside the enum leaves the empty string, so the column and the value end up
		// with no operator between them.
		switch (condition) {
		case Condition.Eq:
			ret = "=";
			break;
		case Condition.Ne:
			ret = "<>";
			break;
		case Condition.Lt:
			ret = "<";
			break;
		case Condition.Le:
			ret = "<=";
			break;
		case Condition.Gt:
			ret = ">";
			break;
		case Condition.Ge:
			ret = ">=";
			break;
		}
		return ret;
	}

	/// <summary>
	/// 文字列の場合はシングルクォートで囲む
	/// </summary>
	/// <returns>変換後の値</returns>
	/// <param name="value">値</param>
	private string convertValue(object value)
	{
		// 型がstring型のときは「''」付与
		Type valueType = value.GetType();

		// value must not be null, because GetType on null throws NullReferenceException. Only
		// string and bool are special-cased; for example 1.5 stays 1.5 and true becomes 1.
		if (valueType == typeof(string)) {
            UnityLibs.TextBase64Encoder encoder = UnityLibs.TextBase64Factory.createEncoderForUTF8();
			value = "'" + encoder.encode((string)value) + "'";
		}
		else if (valueType == typeof(bool)) {
			value = Convert.ToInt32(value);
		}

		// 文字列に変換
		return Convert.ToString(value, CultureInfo.InvariantCulture);
	}

    /// <summary>
    /// テーブル作成用カラム情報作成
    /// </summary>
    /// <returns>The insert value.</returns>
    /// <param name="columnInfo"> 値情報</param>
    private string convertInsertValue(Dictionary<string, object> columnInfo)
    {
        string column = string.Empty;
        string value = string.Empty;

        // Names and values are built in the same pass over the keys, so each name pairs with its
        // own value; for example, {id: 3, hp: 10} gives (id, hp) VALUES(3, 10).
        foreach (string name in columnInfo.Keys) {
            if (column != string.Empty) {
                column = column + ", ";
            }
            if (value != string.Empty) {
                value = value + ", ";
            }

            column = column + name;
            value = value + convertValue(columnInfo[name]);
        }

        return "(" + column + ") VALUES(" + value + ")";
    }

    private string getTypeText(string type)
    {
        // Maps C# type names to SQLite affinities. Any other name throws, so the column info values
        // must be strings with exactly these names.
        if (type == "int" || type == "long") {
            return "INTEGER";
        }
        if (type == "float" || type == "double") {
            return "REAL";
        }
        if (type == "string") {
            return "TEXT";
        }
        if (type == "bool") {
            return "NUMERIC";
        }

        throw new Exception("[SqlGenerator] Logic_error - type not found : " + type);
    }

    public SqlGenerator drop()
    {
        sql.Append("DROP TABLE IF EXISTS ");
        sql.Append(tableName);

        return this;
    }

    public SqlGenerator create(Dictionary<string, object> columnInfo)
    {
        string column = string.Empty;
        string value = string.Empty;

        // Each value must be a string type name, or the cast throws InvalidCastException. For
        // example, {id: "int", name: "string"} on table t gives CREATE TABLE IF NOT EXISTS t(id
        // INTEGER, name TEXT).
        foreach (string name in columnInfo.Keys) {
            string type = (string)columnInfo[name];
            string valueType = getTypeText(type);

            if (column != string.Empty) {
                column = column + ", ";
            }

            column = column + name + " " + valueType;
        }

        sql.Append("CREATE TABLE IF NOT EXISTS ");
        sql.Append(tableName);
        sql.Append("(");
        sql.Append(column);
        sql.Append(")");

        return this;
    }

    /// <summary>
    /// データ挿入
    /// </summary>
    /// <param name="columnInfo">カラム情報</param>
    public SqlGenerator insert(Dictionary<string, object> columnInfo)
    {
        string values = convertInsertValue(columnInfo);

        // The table name and the parenthesised column list are joined with no space, as in INSERT
        // INTO t(id) VALUES(3).
        sql.Append("INSERT INTO ");
        sql.Append(tableName);
        sql.Append(values);
        
        return this;
    }

    /// <summary>
    /// データ挿入・更新
    /// 既存データのIDと一致した場合は更新
    /// </summary>
    /// <param name="columnInfo"> カラム情報</param>
    public SqlGenerator insertOrUpdate(Dictionary<string, object> columnInfo)
    {
        string values = convertInsertValue(columnInfo);

        // OR REPLACE makes SQLite delete any row that clashes on a unique or primary key before it
        // inserts this one.
        sql.Append("INSERT OR REPLACE INTO ");
        sql.Append(tableName);
        sql.Append(values);

        return this;
    }

    /// <summary>
    /// データ取得
    /// </summary>
    public SqlGenerator select()
    {
        // The trailing space is kept, so ToString's WHERE part follows after two spaces.
        sql.Append("SELECT * FROM ");
        sql.Append(tableName);
        sql.Append(" ");

        return this;
    }

	/// <summary>
	/// 条件文追加、 And
	/// </summary>
	/// <returns>SqlGenerator自体を返す</returns>
	/// <param name="columnName">対象列名</param>
	/// <param name="condition">条件式</param>
	/// <param name="value">条件値</param>
	public SqlGenerator and(string columnName, Condition condition, object value)
	{
		// Where追加
		if (whereSql.ToString() != string.Empty) {
			// The first condition gets no connector and later ones get AND. Mixing and with or
			// follows SQL precedence: and(a).or(b).and(c) means a OR (b AND c).
			whereSql.Append("AND ");
		}

		// 条件を文字列に変換
		string conditionData = getConditionText(condition);

		// 値の変換
		value = convertValue(value);
		
		// Where文生成
		whereSql.Append(columnName);
		whereSql.Append(" ");
		whereSql.Append(conditionData);
		whereSql.Append(" ");
		whereSql.Append(value);
		whereSql.Append(" ");

		return this;
	}

	/// <summary>
	/// 条件文追加、 Or
	/// </summary>
	/// <returns>SqlGenerator自体を返す</returns>
	/// <param name="columnName">対象列名</param>
	/// <param name="condition">条件式</param>
	/// <param name="value">条件値</param>
	public SqlGenerator or(string columnName, Condition condition, object value)
	{
		// Or追加
		if (whereSql.ToString() != string.Empty) {
			// OR is added only after an existing condition, so calling or first just starts the
			// clause.
			whereSql.Append("OR ");
		}

		// 条件を文字列に変換
		string conditionData = getConditionText(condition);
		
		// 値の変換
		value = convertValue(value);
		
		// Where文生成
		whereSql.Append(columnName);
		whereSql.Append(" ");
		whereSql.Append(conditionData);
		whereSql.Append(" ");
		whereSql.Append(value);
		whereSql.Append(" ");

		return this;
	}

	/// <summary>
	/// オフセット設定
	/// </summary>
	/// <returns>SqlGenerator自体を返す</returns>
	/// <param name="value">オフセット値</param>
	public SqlGenerator offset(int value)
	{
		// LIMIT and OFFSET are appended in call order. SQLite accepts OFFSET only after LIMIT, so
		// limit has to be called first.
		conditionSql.Append("OFFSET ");
		conditionSql.Append(value);
		conditionSql.Append(" ");
		
		return this;
	}

	/// <summary>
	/// 引数設定
	/// </summary>
	/// <returns>SqlGenerator自体を返す</returns>
	/// <param name="value">引数値</param>
	public SqlGenerator limit(int value)
	{
		conditionSql.Append("LIMIT ");
		conditionSql.Append(value);
		conditionSql.Append(" ");

		return this;
	}

	/// <summary>
	/// SQLiteQueryのインスタンスを作成
	/// </summary>
	/// <returns>SQLiteQueryのインスタンス</returns>
	/// <param name="db">SQLiteライブラリ</param>
	/// <param name="sql">SQL</param>
	public SQLiteQuery createQuery(SQLiteDB db, string sql)
	{
		return new SQLiteQuery(db, sql);
	}

	/// <summary>
	/// SQLiteQueryのインスタンスを作成
	/// 自動でSQLを生成
	/// </summary>
	/// <returns>SQLiteQueryのインスタンス</returns>
	/// <param name="db">SQLiteライブラリ</param>
	public SQLiteQuery createQuery(SQLiteDB db)
	{
		// Uses the combined text from ToString, closing semicolon included.
		string sql = ToString();

		return createQuery(db, sql);
	}

	public override string ToString()
	{
		// For example, createInstance("t").select().and("a", Condition.Eq, 1).limit(5) gives
		// SELECT * FROM t  WHERE a = 1 LIMIT 5 ;.
		string returnSql = sql.ToString();
		
		// WHERE文追加
		if (whereSql.ToString() != string.Empty) {
			returnSql = returnSql + " WHERE " + whereSql.ToString();
		}
		
		// 条件追加
		if (conditionSql.ToString() != string.Empty) {
			returnSql += conditionSql.ToString();
		}
		
		// SQLの最後に「;」をつける
		returnSql += ";";

		return returnSql;
	}
}
#pragma warning restore
