/*
 * Static helpers that turn table names, Column conditions, Option lists and Schema definitions
 * into SQLite statement strings. The statement methods share where, option, getDataSql and
 * getSchemaSql, so values are rendered the same way everywhere: null as NULL, strings encoded and
 * quoted, and anything else as invariant-culture text. Methods that index [0] need at least one
 * element in their array.
 */
using System;
using System.Globalization;

/// <summary>
/// SQLビルダー
/// </summary>
namespace UnityLibs
{
#pragma warning disable
    public class SqlBuilder
    {
        /// <summary>
        /// トランザクション開始
        /// </summary>
        public static string begin() { return "BEGIN TRANSACTION"; }
        /// <summary>
        /// コミット処理
        /// </summary>
        public static string commit() { return "COMMIT;"; }
        /// <summary>
        /// ロールバック処理
        /// </summary>
        public static string rollback() { return "ROLLBACK;"; }
        /// <summary>
        /// データの削除
        /// 全削除に使用
        /// </summary>
        public static string delete(string tableName, Column[] column = null) { return "DELETE FROM " + tableName + " " + where(column) + ";"; }
        /// <summary>
        /// テーブル全データの削除
        /// </summary>
        public static string truncate(string tableName) { return "DELETE FROM " + tableName + ";"; }
        /// <summary>
        /// テーブルの作成
        /// </summary>
        public static string create(string tableName, Schema[] schemas) { return "CREATE TABLE IF NOT EXISTS " + tableName + "( " + getSchemaSql(schemas) + ");"; }
        /// <summary>
        /// データの取得
        /// </summary>
        public static string select(string tableName, Column[] column = null, Option[] options = null) { return "SELECT * FROM " + tableName + " " + where(column) + " " + option(options) + ";"; }
        /// <summary>
        /// スキーマの変更
        /// 新規追加のみ可能
        /// </summary>
        public static string alter(string tableName, Schema[] schemas) { return "ALTER TABLE " + tableName + " ADD " + getSchemaSql(schemas) + ";"; }
        /// <summary>
        /// テーブルの削除
        /// </summary>
        public static string drop(string tableName) { return "DROP TABLE " + tableName; }
        /// <summary>
        /// データの更新
        /// </summary>
        public static string update(string tableName, Column[] data, Column[] column)
        {
            // For example, update("t", [Column("hp", 5), Column("name", null)], [Column("id", 3,
            // Eq)]) gives UPDATE t SET hp = 5, name = NULL WHERE id = 3  ;.
            string dataSql = data[0].Name + " = " + getDataSql(data[0].Data);

            //要素がのこっていたら、足していく
            if (data.Length > 1) {
                for (int i = 1; i < data.Length; i++) {
                    dataSql += ", " + data[i].Name + " = " + getDataSql(data[i].Data);
                }
            }

            return "UPDATE " + tableName + " SET " + dataSql + " " + where(column) + " ;";
        }
        /// <summary>
        /// データの挿入
        /// </summary>
        public static string insert(string tableName, params Column[] data)
        {
            // Names and values are collected in the same loop, so their positions match. Unlike
            // replace, the statement ends with no semicolon.
            string insertData = getDataSql(data[0].Data);
            string insertName = data[0].Name;

            if (data.Length > 1) {
                for (int i = 1; i < data.Length; i++) {
                    insertData += ", " + getDataSql(data[i].Data);
                    insertName += ", " + data[i].Name;
                }
            }

            return "INSERT INTO " + tableName + "(" + insertName + ") VALUES(" + insertData + ")";
        }

        /// <summary>
        /// 置き換え処理
        /// </summary>
        public static string replace(string tableName, Column[] data, Column[] where)
        {
            // Builds the same column and value lists as insert, then prefixes them with INSERT OR
            // REPLACE.
            string insertData = getDataSql(data[0].Data);
            string insertName = data[0].Name;

            if (data.Length > 1) {
                for (int i = 1; i < data.Length; i++) {
                    insertData += ", " + getDataSql(data[i].Data);
                    insertName += ", " + data[i].Name;
                }
            }

            return "INSERT OR REPLACE INTO " + tableName + "(" + insertName + ") VALUES(" + insertData + ");";
        }

        //  ==============  よく使う文節処理  ==============  

        /// <summary>
        /// WHERE句の作成
        /// </summary>
        public static string where(Column[] where)
        {
            // Null or empty input gives an empty string, so callers can append the result
            // unconditionally.
            if (where == null || where.Length == 0) {
                return string.Empty;
            }

            // For example, [Column("lv", 3, Ge), Column("guild", null, Is, And)] gives WHERE lv >=
            // 3 AND guild IS NULL , with a trailing space.
            string whereSql = "WHERE " + where[0].Name + " " + getConditionText(where[0].Condition) + " " + getDataSql(where[0].Data) + " ";

            if (where.Length > 1) {
                for (int i = 1; i < where.Length; i++) {
                    whereSql += getConjuctionText(where[i].Conjuction) + " " + where[i].Name + " " + getConditionText(where[i].Condition) + " " + getDataSql(where[i].Data) + " ";
                }
            }

            return whereSql;
        }

        /// <summary>
        /// オプションSQLの作成
        /// </summary>
        public static string option(Option[] options)
        {
            if (options == null || options.Length == 0) {
                return string.Empty;
            }

            string optionSql = string.Empty;

            // Options are joined in array order. For example, [Order_Desc "id", Limit 10, Offset
            // 20] gives ORDER BY id DESC LIMIT 10 OFFSET 20, which is the order SQLite expects.
            foreach (Option option in options) {
                optionSql = optionSql + option.Sql + " ";
            }

            return optionSql;
        }

        /// <summary>
        /// データからSQLの値作成
        /// </summary>
        private static string getDataSql(object value)
        {
            // null becomes an unquoted NULL, which pairs with ConditionType.Is for IS NULL tests.
            // With Eq it gives = NULL, which SQLite never evaluates as true.
            if (value == null) {
                return "NULL";
            }

            if (value.GetType() == typeof(string)) {
                // Only strings are encoded and quoted. Other values use the invariant culture's text,
                // so a bool becomes True or False and a double keeps its decimal point.
                return "'" + UnityLibs.TextBase64Factory.createEncoderForUTF8().encode((string)value) + "'";
            }

            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// スキーマからSQLの値作成
        /// </summary>
        private static string getSchemaSql(Schema[] schemas)
        {
            // schemas needs at least one entry. Each CreateSql is joined with commas, so two
            // columns give id INTEGER PRIMARY KEY , name TEXT .
            string sql = schemas[0].CreateSql;

            if (schemas.Length > 1) {
                for (int i = 1; i < schemas.Length; i++) {
                    sql += ", " + schemas[i].CreateSql;
                }
            }

            return sql;
        }

        /// <summary>
        /// 条件のテキスト変換
        /// </summary>
        private static string getConditionText(Column.ConditionType condition)
        {
            switch (condition) {
            case Column.ConditionType.Eq:
                return "=";
            case Column.ConditionType.Ne:
                return "<>";
            case Column.ConditionType.Lt:
                return "<";
            case Column.ConditionType.Le:
                return "<=";
            case Column.ConditionType.Gt:
                return ">";
            case Column.ConditionType.Ge:
                return ">=";
            case Column.ConditionType.Is:
                return "IS";
            // None and any unlisted value give an empty operator.
            default:
                return string.Empty;
            }
        }

        /// <summary>
        /// 接続条件のテキスト変換
        /// </summary>
        private static string getConjuctionText(Column.ConjuctionType conjuction)
        {
            switch (conjuction) {
            case Column.ConjuctionType.Or:
                return "OR";
            case Column.ConjuctionType.And:
                return "AND";
            // None and any unlisted value give an empty connector, so the condition follows the
            // previous one with nothing between them.
            default:
                return string.Empty;
            }
        }
    }
#pragma warning restore
}
