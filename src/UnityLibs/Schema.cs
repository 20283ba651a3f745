/*
 * Describes one table column for CREATE TABLE and ALTER TABLE ADD: a SQLite type name, a column
 * name, and attributes rendered after them in the order given.
 */
using System;

namespace UnityLibs
{
    public class Schema
    {
        public enum Attribute
        {
            None,
            Auto_Increment,
            Primary_Key,
            Not_Null,
        }

        public const string Type_Blob = "BLOB";
        public const string Type_String = "TEXT";
        public const string Type_Int = "INTEGER";
        public const string Type_Real = "REAL";

        public Schema()
        {
            // Type and Name stay null until they are set; the empty array lets CreateSql loop with
            // no null check.
            Attributes = new Attribute[0];
        }

        public Schema(string type, string columnName, params Attribute[] attribute)
        {
            Type = type;
            Name = columnName;
            Attributes = attribute;
        }

        public string Type { get; set; }
        public string Name { get; set; }
        protected Attribute[] Attributes { get; set; }

        public virtual string CreateSql
        {
            get {
                // For example, new Schema(Type_Int, "id", Attribute.Primary_Key,
                // Attribute.Auto_Increment) gives "id INTEGER PRIMARY KEY AUTOINCREMENT ", with a
                // trailing space.
                string attributes = string.Empty;
                foreach (Attribute attribute in Attributes) {
                    attributes = attributes + getAttributesText(attribute) + " ";
                }

                return Name + " " + Type + " " + attributes;
            }
        }

        private string getAttributesText(Attribute attribute)
        {
            switch (attribute) {
            // None contributes empty text, so only the loop's separating space is added.
            case Attribute.None:
                return string.Empty;
            case Attribute.Auto_Increment:
                return "AUTOINCREMENT";
            case Attribute.Primary_Key:
                return "PRIMARY KEY";
            case Attribute.Not_Null:
                return "NOT NULL";
            default:
                throw new Exception("存在しない属性が指定されました");
            }
        }
    }
}
