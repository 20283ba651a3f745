using System;

/// <summary>
/// オプション
/// </summary>
#pragma warning disable
public class Option
{
    public enum Type
    {
        None = -1,
        Limit,// LIMIT 表示数
        Offset,// OFFSET 表示数オフセット
        /// <summary>
        /// Options are written in array order, so callers must place GROUP or ORDER before LIMIT,
        /// and LIMIT before OFFSET, for the SQL to be valid.
        /// </summary>
        Order,// ORDER BY %C// (Cで昇順指定)
        Order_Asc,// ORDER BY %C ASC// (Cで昇順指定)
        Order_Desc,// ORDER BY %C DESC// (Cで降順指定)
        Group, // GROUP BY %C
    }

    public Option(Type type, object data)
    {
        OptionType = type;
        Data = data;
    }

    public Type OptionType { get; set; }
    public object Data { get; set; }

    public string Sql
    {
        // Data goes into the SQL as its ToString() text, unquoted and unencoded; None formats to
        // an empty string.
        get { return string.Format(convert(OptionType), Data); }
    }

    private string convert(Type type)
    {
        switch (type) {
        case Type.Limit:
            return "LIMIT {0}";
        case Type.Offset:
            return "OFFSET {0}";
        case Type.Order:
            return "ORDER BY {0}";
        case Type.Order_Asc:
            return "ORDER BY {0} ASC";
        case Type.Order_Desc:
            return "ORDER BY {0} DESC";
        case Type.Group:
            return "GROUP BY {0}";
        default:
            return string.Empty;
        }
    }
}
#pragma warning restore
