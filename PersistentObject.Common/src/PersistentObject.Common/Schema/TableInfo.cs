/*
 * Reflection-derived description of one persisted class, cached by SchemaHelper. It holds the
 * table name, mapped type, NonPersist flag, the single key column and the other persisted columns.
 * TableCreator turns it into one or more Table instances.
 */
using System;
using System.Collections.Generic;

namespace PersistentObject.Common.Schema
{
    public class TableInfo
    {
        public TableInfo()
        {
            // ColumnList starts empty so columns can be appended directly; KeyColumn stays null
            // until set.
            ColumnList = new List<ColumnInfo>();
        }

        string name;
        Type type;
        bool nonPersist;
        List<ColumnInfo> columnList;
        ColumnInfo keyColumn;

        public string Name
        {
            get
            {
                return name;
            }
            internal set
            {
                name = value;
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

        public List<ColumnInfo> ColumnList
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

        public ColumnInfo KeyColumn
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

         public override string ToString()
        {
            // Requires KeyColumn; instances returned by CreateTableInfo always have one.
            return string.Format("{0}, key:{1}", Name, KeyColumn.Name);
        }
    }
}
