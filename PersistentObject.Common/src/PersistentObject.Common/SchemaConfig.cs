/*
 * Holds per-type overrides that SchemaHelper applies when building TableInfo: a table-name map and
 * a type substitution map. Setters replace an existing entry, and removers ignore types that are
 * not present. When nothing is set, lookups return null for a table name and the same type for a
 * type mapping.
 */
using System;
using System.Collections.Generic;
using PersistentObject.Common.Schema;

namespace PersistentObject.Common
{
    public class SchemaConfig
    {
        internal Dictionary<Type, string> TableMappingDictionary = new Dictionary<Type,string>();
        internal Dictionary<Type, Type> TypeMappingDictionary = new Dictionary<Type, Type>();

        public void SetTableMapping(Type type, string table)
        {
            // Overwrites any existing mapping, so the last call wins; a null type makes the
            // dictionary throw ArgumentNullException.
            if (TableMappingDictionary.ContainsKey(type))
            {
                TableMappingDictionary[type] = table;
            }
            else
            {
                TableMappingDictionary.Add(type, table);
            }
        }

        public void SetTableMapping<T>(string table)
        {
            Type type = typeof(T);
            SetTableMapping(type, table);
        }

        public void RemoveTableMapping(Type type)
        {
            if (TableMappingDictionary.ContainsKey(type))
            {
                TableMappingDictionary.Remove(type);
            }
        }

        public void RemoveTableMapping<T>()
        {
            Type type = typeof(T);
            RemoveTableMapping(type);
        }

        public string GetTableMapping<T>()
        {
            Type type = typeof(T);
            return GetTableMapping(type);
        }

        public string GetTableMapping(Type type)
        {
            if (TableMappingDictionary.ContainsKey(type))
            {
                // A stored null name comes back as null, and CreateTableInfo then keeps the
                // attribute or class name.
                return TableMappingDictionary[type];
            }
            else
            {
                return null;
            }
        }

        public void SetTypeMapping(Type beReplacedType, Type targetType)
        {
            if (TypeMappingDictionary.ContainsKey(beReplacedType))
            {
                TypeMappingDictionary[beReplacedType] = targetType;
            }
            else
            {
                TypeMappingDictionary.Add(beReplacedType, targetType);
            }
        }

        /// <summary>
        /// Lookup is a single step: with A mapped to B and B to C, A resolves to B, not C.
        /// </summary>
        public Type GetTypeMapping(Type beReplacedType)
        {
            if (TypeMappingDictionary.ContainsKey(beReplacedType))
            {
                return TypeMappingDictionary[beReplacedType];
            }
            else
            {
                return beReplacedType;
            }
        }
    }
}
