/*
 * Runtime table node built by TableCreator from a TableInfo. It copies the name, type and
 * NonPersist flag, and holds its own Column objects, a per-build sequence, and the ForeignColumn
 * link to its parent, forming a tree. GetMappingColumn resolves a dotted property path through
 * that tree to a Column.
 */
using System;
using System.Collections.Generic;

namespace PersistentObject.Common.Schema
{
    public class Table
    {
        /// <summary>
        /// This constructor leaves ColumnList and KeyColumn null.
        /// </summary>
        public Table()
        {
            NonPersist = false;
        }

        public Table(TableInfo info, int sequence)
        {
            TableName = info.Name;
            Type = info.Type;
            // ClassName is the full name of the mapped type, after any type substitution.
            ClassName = Type.FullName;
            NonPersist = info.NonPersist;
            // Sequence tells apart several tables of one class within a tree; the first is 0.
            Sequence = sequence;
            ColumnList = new List<Column>();
        }

        string tableName;
        string className;
        Type type;
        bool nonPersist;
        List<Column> columnList;
        Column keyColumn;
        int sequence;
        /// <summary>
        /// The column in the parent table that points here; null on the root.
        /// </summary>
        Column foreignColumn;
        bool isInnerExists;

        public string TableName
        {
            get
            {
                return tableName;
            }
            internal set
            {
                tableName = value;
            }
        }

        public string ClassName
        {
            get
            {
                return className;
            }
            internal set
            {
                className = value;
            }
        }

        public Type Type
        {
            get
            {
                return type;
            }
            internal set
            {
                type = value;
            }
        }

        /// <summary>
        /// 非持久化类，该类只作为容器类，所有产生该类的行为非法
        /// </summary>
        public bool NonPersist
        {
            get
            {
                return nonPersist;
            }
            internal set
            {
                nonPersist = value;
            }
        }

        public List<Column> ColumnList
        {
            get
            {
                return columnList;
            }
            internal set
            {
                columnList = value;
            }
        }

        public Column KeyColumn
        {
            get
            {
                return keyColumn;
            }
            internal set
            {
                keyColumn = value;
            }
        }

        public int Sequence
        {
            get
            {
                return sequence;
            }
            internal set
            {
                sequence = value;
            }
        }

        public Column ForeignColumn
        {
            get
            {
                return foreignColumn;
            }
            internal set
            {
                foreignColumn = value;
            }
        }

        /// <summary>
        /// 关联表是否已经存在
        /// </summary>
        public bool IsInnerExists
        {
            get
            {
                return isInnerExists;
            }
            internal set
            {
                isInnerExists = value;
            }
        }

        public override string ToString()
        {
            // Requires KeyColumn to be set.
            return string.Format("{0}, key:{1}, seq:{2}", TableName, KeyColumn.ColumnName, Sequence);
        }

        public Column GetMappingColumn(string propertyName)
        {
            Table table = this;
            // Empty segments are dropped, so "A..B" resolves like "A.B"; an empty or all-dot path
            // leaves no pieces, and the final index then throws IndexOutOfRangeException.
            string[] pieces = propertyName.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
            // Every segment except the last must name an expanded foreign-key column; e.g.
            // "Customer.Address.City" follows Customer, then Address, then looks up City.
            for (int i = 0; i < pieces.Length - 1; i++)
            {
                bool findIt = false;
                // The loop does not stop at the first match, so when several foreign-key columns
                // share a name the last one is used.
                foreach (Column item in table.ColumnList.FindAll(item => item.IsForeignKeyColumn))
                {
                    if (item.PropertyName == pieces[i])
                    {
                        table = item.ForeignTable;
                        findIt = true;
                    }
                }
                if (!findIt)
                {
                    // A missing or depth-cut link returns null rather than throwing.
                    return null;
                }
            }

            string name = pieces[pieces.Length - 1];
            // The key column is checked first because it is not in ColumnList.
            if (table.KeyColumn.PropertyName == name)
            {
                return table.KeyColumn;
            }
            else
            {
                foreach (Column item in table.ColumnList )
                {
                    if (item.PropertyName == name)
                    {
                        return item;
                    }
                }
                return null;
            }
        }
    }
}
