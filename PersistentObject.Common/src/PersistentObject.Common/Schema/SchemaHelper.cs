/*
 * Builds mapping metadata for persisted classes by reflection, in two stages. CreateTableInfo
 * reads a type's attributes and SchemaConfig overrides into a cached TableInfo. That TableInfo has
 * one key column plus the other columns, and the method recurses into the types of foreign-key
 * properties. CreateTable and CreateInnerTable then hand the type to a fresh TableCreator. The
 * TableCreator wraps those TableInfo objects into a tree of Table and Column instances, expanding
 * foreign keys breadth-first up to a depth limit and numbering repeated tables and columns. The
 * cache lives per SchemaHelper instance, so later table-name changes in Config do not reach types
 * that are already cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PersistentObject.Common.Attributes;
using PersistentObject.Common.Exceptions;
using PersistentObject.Common.DataConvertors;

namespace PersistentObject.Common.Schema
{
    /// <summary>
    /// 分析对象叶子结构，封装成 Schema 对象
    /// </summary>
    /// <seealso cref="Table"/>
    /// <seealso cref="Column"/>
    public class SchemaHelper
    {
        /// <summary>
        /// 构造 SchemaHelper
        /// </summary>
        /// <param name="config">调整映射关系的配置信息</param>
        public SchemaHelper(SchemaConfig config)
        {
            // Config may be null; CreateTableInfo then skips both the type substitution and the
            // table-name override.
            Config = config;
        }

        public SchemaHelper()
        {
            Config = new SchemaConfig();
        }

        SchemaConfig config;

        public SchemaConfig Config
        {
            get
            {
                return config;
            }
            set
            {
                config = value;
            }
        }

        /// <summary>
        /// Keyed by the type after type mapping. An entry is added before properties are scanned,
        /// so a class whose foreign key leads back to itself, directly or through other classes,
        /// gets the partly built instance instead of recursing forever.
        /// </summary>
        Dictionary<Type, TableInfo> TableInfoDictionary = new Dictionary<Type, TableInfo>();

        public TableInfo CreateTableInfo<T>()
        {
            Type type = typeof(T);
            return CreateTableInfo(type);
        }

        /// <summary>
        /// 根据对象类型，返回表元信息
        /// </summary>
        /// <param name="type">对象类型</param>
        /// <returns>该类型对应表结构的表元信息</returns>
        public TableInfo CreateTableInfo(Type type)
        {
            if (Config != null)
            {
                // Type mapping runs first, so a replaced type is looked up, cached and reflected
                // as its target. For example, mapping Base to Derived makes
                // CreateTableInfo(typeof(Base)) return Derived's info.
                type = Config.GetTypeMapping(type);
            }

            if (TableInfoDictionary.ContainsKey(type))
            {
                return TableInfoDictionary[type];
            }

            TableInfo info = new TableInfo { Name = type.Name, Type = type };
            TableInfoDictionary.Add(type, info);
            // Table name precedence is the class name, then the PersistAttribute name, then a
            // SchemaConfig table mapping; the last one applied wins.
            PersistAttribute persistAttribute = (PersistAttribute)Attribute.GetCustomAttribute(type, typeof(PersistAttribute));
            if (persistAttribute != null)
            {
                info.Name = persistAttribute.Name;
            }

            if (Config != null)
            {
                string overridingName = Config.GetTableMapping(type);
                if (overridingName != null)
                {
                    info.Name = overridingName;
                }
            }

            NonPersistAttribute nonPersistAttribute = (NonPersistAttribute)Attribute.GetCustomAttribute(type, typeof(NonPersistAttribute));
            if (nonPersistAttribute != null)
            {
                // A NonPersist class still gets full column info; the flag is only recorded here.
                info.NonPersist = true;
            }

            // Every public property that reflection returns becomes a column unless
            // CreateColumnInfo returns null for it.
            PropertyInfo[] propertyInfos = type.GetProperties();
            foreach (PropertyInfo pi in propertyInfos)
            {
                ColumnInfo columnInfo = CreateColumnInfo(info,  pi);
                if (columnInfo == null)
                {
                    continue;
                }

                // On a second key, the half-built entry is removed from the cache before throwing,
                // so a later call rebuilds it instead of returning the partial info.
                if (columnInfo.IsKeyColumn && info.KeyColumn != null)
                {
                    TableInfoDictionary.Remove(type);
                    throw new MultipleKeyException(string.Format("Multiple key columns found in class {0}.", info.Type.FullName));
                }

                if (columnInfo.IsKeyColumn && info.KeyColumn == null)
                {
                    // The key column is kept apart from ColumnList, so ColumnList never holds it.
                    info.KeyColumn = columnInfo;
                    continue;
                }

                info.ColumnList.Add(columnInfo);
            }

            // Each TableInfo returned from here therefore has a KeyColumn, which
            // TableCreator.CreateTable and ToString depend on.
            if (info.KeyColumn == null )
            {
                TableInfoDictionary.Remove(type);
                throw new LackOfKeyException(string.Format("Lack of key column in class {0}.", info.Type.FullName));                    
            }
            return info;

        }

        /// <summary>
        /// Returns null for NonPersist properties. Otherwise the name defaults to the property
        /// name, Save and Load default to true without a DbAccessAttribute, and the converter comes
        /// from ConvertorAttribute or stays null.
        /// </summary>
        private ColumnInfo CreateColumnInfo(TableInfo table, PropertyInfo property)
        {
            ColumnInfo column;
            NonPersistAttribute attribute = (NonPersistAttribute)Attribute.GetCustomAttribute(property, typeof(NonPersistAttribute));
            if (attribute != null)
            {
                return null;
            }
          
            PersistAttribute persistAttribute = (PersistAttribute)Attribute.GetCustomAttribute(property, typeof(PersistAttribute));
            string columnName = persistAttribute == null ? property.Name : persistAttribute.Name;

            DbAccessAttribute dbAccessAttribute = (DbAccessAttribute)Attribute.GetCustomAttribute(property, typeof(DbAccessAttribute));
            bool save  = dbAccessAttribute == null || dbAccessAttribute.Save;
            bool load  = dbAccessAttribute == null || dbAccessAttribute.Load;

            DataConvertor convertor = null;
            ConvertorAttribute convertorAttribute = (ConvertorAttribute)Attribute.GetCustomAttribute(property, typeof(ConvertorAttribute));
            if (convertorAttribute != null)
            {
                convertor = convertorAttribute.Convertor;
            }

            column = new ColumnInfo
                         {
                             TableInfo = table,
                             Property = property,
                             Name = columnName,
                             Convertor = convertor,
                             Save = save,
                             Load = load
                         };

            KeyAttribute keyAttribute = (KeyAttribute)Attribute.GetCustomAttribute(property, typeof(KeyAttribute));
            if (keyAttribute != null)
            {
                column.IsKeyColumn = true;
                // IsAutoGenerated is set only for key columns, taken from KeyAttribute.IsIdentity.
                column.IsAutoGenerated = keyAttribute.IsIdentity;
            }

            ForeignKeyAttribute foreignKeyAttribute = (ForeignKeyAttribute)Attribute.GetCustomAttribute(property, typeof(ForeignKeyAttribute));
            if (foreignKeyAttribute != null)
            {
                column.IsForeignKeyColumn = true;
                // Recurses into CreateTableInfo for the property's type, which hits the cache on
                // cycles; a LackOfKey or MultipleKey exception from the referenced class
                // propagates out through this call.
                column.ForeignTableInfo = CreateTableInfo(property.PropertyType);
            }

            return column;
        }

        /// <summary>
        /// 根据类型 T，生成表元数据对象
        /// </summary>
        /// <typeparam name="T">类型参数，指定对象类型</typeparam>
        /// <returns>表元数据对象</returns>
        public Table CreateTable<T>()
        {
            // The depth is read from DefaultDeep at call time.
            return CreateTable<T>(DefaultDeep);
        }

        public Table CreateTable(Type type)
        {
            return CreateTable(type, DefaultDeep);
        }

        public Table CreateTable<T>(int deep)
        {
            Type type = typeof(T);
            return CreateTable(type, deep);
        }

        /// <summary>
        /// 根据类型，生成 Table 对象。
        /// </summary>
        /// <param name="type">对象类型</param>
        /// <returns>Table 对象</returns>
        public Table CreateTable(Type type, int deep)
        {
            // A new TableCreator per call keeps sequence counters and the queue separate between
            // builds; only the TableInfo cache is shared.
            TableCreator tableCreator = new TableCreator(this, type, deep);
            Table table = tableCreator.Create(false);
            return table;
        }

        public Table CreateInnerTable(Type type)
        {
            return CreateInnerTable(type, DefaultDeep);
        }

        public Table CreateInnerTable(Type type, int deep)
        {
            TableCreator tableCreator = new TableCreator(this, type, deep);
            // Same build as CreateTable, but every table in the resulting tree gets IsInnerExists
            // set to true.
            Table table = tableCreator.Create(true);
            return table;
        }

        /// <summary>
        /// Public and mutable; changing it affects later calls that pass no depth.
        /// </summary>
        public int DefaultDeep = 2;

        /// <summary>
        /// Its counters and queue are never reset, so a second Create on the same instance keeps
        /// counting from where the first stopped.
        /// </summary>
        internal class TableCreator
        {
            /// <summary>
            /// 构造 TableCreator
            /// </summary>
            /// <param name="helper">SchemaHelper 对象</param>
            /// <param name="type">生成表对应的类型</param>
            internal TableCreator(SchemaHelper helper, Type type, int maxDeep)
            {
                Helper = helper;
                Type = type;
                MaxDeep = maxDeep;
            }

            SchemaHelper helper;
            Type type;
            int maxDeep;

            /// <summary>
            /// Helper，访问配置选项用
            /// </summary>
            SchemaHelper Helper
            {
                get
                {
                    return helper;
                }
                set
                {
                    helper = value;
                }
            }

            public Type Type
            {
                get
                {
                    return type;
                }
                set
                {
                    type = value;
                }
            }

            public int MaxDeep
            {
                get
                {
                    return maxDeep;
                }
                set
                {
                    maxDeep = value;
                }
            }

            /// <summary>
            /// Counters per build, keyed by class full name and by property name; the first
            /// occurrence gets 0 and each repeat one more.
            /// </summary>
            Dictionary<string, int> TableSequenceDict = new Dictionary<string, int>();
            Dictionary<string, int> ColumnSequenceDict = new Dictionary<string, int>();
            /// <summary>
            /// Foreign-key columns waiting to be expanded, taken first in, first out, so the tree
            /// grows level by level.
            /// </summary>
            Queue<Column> ForeignColumnQueue = new Queue<Column>();

            /// <summary>
            /// 根据类型，从根部开始遍历类型内含的结构，返回表 Table 元数据对象，结构参见 PersistentObject_Schema
            /// </summary>
            /// <returns>Table 元数据对象</returns>
            public Table Create(bool isInnerExists)
            {
                TableInfo info = Helper.CreateTableInfo(Type);
                Table table = CreateTable(info);
                table.IsInnerExists = isInnerExists;
                // Only ColumnList is scanned, so a foreign-key attribute on the key column is
                // never expanded.
                foreach (Column item in table.ColumnList.FindAll(item => item.IsForeignKeyColumn))
                {
                    ForeignColumnQueue.Enqueue(item);
                }

                while (ForeignColumnQueue.Count() > 0)
                {
                    Column oldColumn = ForeignColumnQueue.Dequeue();
                    // Depth counts how often the target class already appears as a foreign table
                    // on the path up from this column. With MaxDeep 2 and Node.Parent of type
                    // Node, the Parent columns of the root and of the next two nested tables give
                    // 0, 1 and 2 and are expanded. The Parent column on the third nested table
                    // gives 3 and is cut, leaving four Node tables in all.
                    int deep = GetForeignDeep(oldColumn);
                    if (deep > MaxDeep)
                    {
                        // A cut column stays in ColumnList but becomes a plain column with no
                        // ForeignTable, so GetMappingColumn cannot follow it.
                        oldColumn.ForeignTable = null;
                        oldColumn.IsForeignKeyColumn = false;
                        continue;
                    }

                    // The new table records the column that leads to it; GetForeignDeep walks
                    // these ForeignColumn links upward.
                    Table foreignTable = CreateTable(oldColumn.ForeignTableInfo);
                    foreignTable.IsInnerExists = isInnerExists;
                    foreignTable.ForeignColumn = oldColumn;
                    oldColumn.ForeignTable = foreignTable;
                    oldColumn.IsForeignKeyColumn = (foreignTable != null);
                    
                    if (foreignTable != null)
                    {
                        // Its own foreign-key columns join the back of the queue, so all tables at
                        // one level are built before deeper ones.
                        foreach (Column item in foreignTable.ColumnList.FindAll(item => item.IsForeignKeyColumn))
                        {
                            ForeignColumnQueue.Enqueue(item);
                        }
                    }
                }

                return table;
            }

            private Table CreateTable(TableInfo info)
            {
                // The table is numbered by how many tables of the same class this build has
                // already made. The key and each column are numbered by property name across the
                // whole build, e.g. Id keys in two tables get 0 and 1.
                int tableSequence = GetTableSequence(info);
                Table table = new Table(info,  tableSequence);
                // Needs info.KeyColumn to be non-null, which CreateTableInfo ensures by throwing
                // LackOfKeyException.
                int columnSequence = GetColumnSequence(info.KeyColumn);
                table.KeyColumn = new Column(table,  info.KeyColumn, columnSequence);
                foreach (ColumnInfo columnInfo in info.ColumnList)
                {
                    Column column = CreateColumn(table, columnInfo);
                    table.ColumnList.Add(column);
                }

                return table;
            }

            private Column CreateColumn(Table table, ColumnInfo info)
            {
                int columnSequence = GetColumnSequence(info);
                Column column = new Column(table, info, columnSequence);
                return column;
            }

            private int GetTableSequence(TableInfo info)
            {
                // For example, the root Order gets 0, and if Order is reached again through a
                // foreign key that table gets 1.
                if (!TableSequenceDict.ContainsKey(info.Type.FullName))
                {
                    TableSequenceDict.Add(info.Type.FullName, 0);
                }
                else
                {
                    TableSequenceDict[info.Type.FullName] = TableSequenceDict[info.Type.FullName] + 1;
                }

                return TableSequenceDict[info.Type.FullName];
            }

            private int GetColumnSequence(ColumnInfo info)
            {
                // Keyed by property name only, not by class, so an Id property in every class
                // shares one counter.
                if (!ColumnSequenceDict.ContainsKey(info.Property.Name))
                {
                    ColumnSequenceDict.Add(info.Property.Name, 0);
                }
                else
                {
                    ColumnSequenceDict[info.Property.Name] = ColumnSequenceDict[info.Property.Name] + 1;
                }

                return ColumnSequenceDict[info.Property.Name];
            }

            private int GetForeignDeep(Column column)
            {
                if (!column.IsForeignKeyColumn)
                {
                    return -1;
                }

                // Starts at the column that led to this column's table and climbs toward the root,
                // counting links whose foreign table has the target class; the root's null
                // ForeignColumn ends the walk.
                Column c = column.Table.ForeignColumn;
                int deep = 0;
                Type targetType = column.ForeignTableInfo.Type;

                while (c != null)
                {
                    if (c.ForeignTable.Type == targetType)
                    {
                        deep++;
                    }

                    c = c.Table.ForeignColumn;
                }

                return deep;
            }
        }
    }
}
