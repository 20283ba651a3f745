/*
 * Describes one column value for SqlBuilder: a name, the data to compare or write, and, for WHERE
 * clauses, a comparison operator and a connector to the previous condition.
 */
namespace UnityLibs
{
#pragma warning disable
    public class Column
    {
        public enum ConditionType
        {
            None,
            Eq,// =
            Ne,// <>
            Lt,// <
            Le,// <=
            Gt,// >
            Ge,// >=
            Is,// IS
        }

        public enum ConjuctionType
        {
            /// <summary>
            /// The connector is read only for conditions after the first. None renders as nothing,
            /// so a second condition needs Or or And.
            /// </summary>
            None,
            Or, // OR
            And,// AND
        }

        public Column(string name, object data, ConditionType condition = ConditionType.None, ConjuctionType conjuction = ConjuctionType.None)
        {
            Name = name;
            Data = data;
            Condition = condition;
            Conjuction = conjuction;
        }

        public object Data { get; set; }
        public string Name { get; set; }
        public ConditionType Condition { get; set; }
        public ConjuctionType Conjuction { get; set; }
    }
#pragma warning restore
}
