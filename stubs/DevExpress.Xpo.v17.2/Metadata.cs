// Stand-in for DevExpress XPO metadata: persistent classes mapped to SQLite tables and columns.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using DevExpress.Data.Filtering;

namespace DevExpress.Xpo.Metadata
{
    // A persistent property or public field: its column (named after it), and whether it holds a reference.
    internal class PersistentMember
    {
        public MemberInfo Property;
        public string SqlType;
        public bool IsReference;
        public bool IsDelayed;

        public string Name => Property.Name;

        public Type MemberType => Property is FieldInfo fieldInfo ? fieldInfo.FieldType : ((PropertyInfo)Property).PropertyType;

        public object GetValue(object obj) => Property is FieldInfo fieldInfo ? fieldInfo.GetValue(obj) : ((PropertyInfo)Property).GetValue(obj, null);

        public void SetValue(object obj, object value)
        {
            if (Property is FieldInfo field)
            {
                field.SetValue(obj, value);
            }
            else
            {
                ((PropertyInfo)Property).GetSetMethod(true).Invoke(obj, new[] { value });
            }
        }
    }

    // A persistent class: table named after the class, key column and one column per persistent property (own
    // and inherited). Public fields and public read/write properties of simple types and references are persistent unless
    // [NonPersistent]; properties of other types are skipped.
    internal class PersistentClass
    {
        private static readonly Dictionary<Type, PersistentClass> cache = new Dictionary<Type, PersistentClass>();
        private static List<Type> knownTypes;

        static PersistentClass()
        {
            AppDomain.CurrentDomain.AssemblyLoad += (s, e) => knownTypes = null;
        }

        public Type Type;
        public PersistentMember Key;
        public List<PersistentMember> Members = new List<PersistentMember>();

        public string Table => Type.Name;

        // Abstract classes and classes marked [NonPersistent] have no table of their own.
        public bool HasTable => !Type.IsAbstract && !Type.IsDefined(typeof(NonPersistentAttribute), false);

        public IEnumerable<PersistentMember> Columns => new[] { Key }.Concat(Members);

        public PersistentMember FindMember(string name)
        {
            return Columns.FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        // The mapping of a class, or null when it is no persistent class with a key.
        public static PersistentClass Get(Type type)
        {
            if (type == null || !typeof(PersistentBase).IsAssignableFrom(type) || type.ContainsGenericParameters || type.Assembly == typeof(PersistentBase).Assembly)
            {
                return null;
            }
            lock (cache)
            {
                PersistentClass result;
                if (!cache.TryGetValue(type, out result))
                {
                    PropertyInfo key = FindKeyProperty(type);
                    result = key == null ? null : new PersistentClass { Type = type, Key = CreateMember(key) };
                    foreach (PropertyInfo property in key == null ? new PropertyInfo[0] : GetProperties(type))
                    {
                        PersistentMember member = property.Name == key.Name || property.DeclaringType.Assembly == typeof(PersistentBase).Assembly ? null : CreateMember(property);
                        if (member != null)
                        {
                            result.Members.Add(member);
                        }
                    }
                    foreach (FieldInfo field in key == null ? new FieldInfo[0] : type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                    {
                        PersistentMember member = field.IsInitOnly || field.IsDefined(typeof(NonPersistentAttribute), true) ? null : CreateMember(field, field.FieldType);
                        if (member != null)
                        {
                            result.Members.Add(member);
                        }
                    }
                    cache[type] = result;
                }
                return result;
            }
        }

        public static PersistentClass GetRequired(Type type)
        {
            PersistentClass result = Get(type);
            if (result == null)
            {
                throw new InvalidOperationException("The type " + type + " is not a persistent class with a key.");
            }
            return result;
        }

        // Public instance properties, the most derived one when a name is declared twice.
        private static IEnumerable<PropertyInfo> GetProperties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0)
                .GroupBy(p => p.Name).Select(g => g.OrderByDescending(p => Depth(p.DeclaringType)).First());
        }

        private static int Depth(Type type) => type == null ? 0 : 1 + Depth(type.BaseType);

        public static PropertyInfo FindKeyProperty(Type type)
        {
            List<PropertyInfo> properties = GetProperties(type).ToList();
            return properties.FirstOrDefault(p => p.IsDefined(typeof(KeyAttribute), true)) ?? properties.FirstOrDefault(p => p.Name == "Oid");
        }

        private static PersistentMember CreateMember(PropertyInfo property)
        {
            bool marked = property.IsDefined(typeof(PersistentAttribute), true) || property.IsDefined(typeof(DelayedAttribute), true) || property.IsDefined(typeof(KeyAttribute), true);
            if (property.IsDefined(typeof(NonPersistentAttribute), true) || !property.CanRead || property.GetSetMethod(marked) == null)
            {
                return null;
            }
            return CreateMember(property, property.PropertyType);
        }

        private static PersistentMember CreateMember(MemberInfo property, Type type)
        {
            PersistentMember member = new PersistentMember { Property = property, IsDelayed = property.IsDefined(typeof(DelayedAttribute), true) };
            if (typeof(PersistentBase).IsAssignableFrom(type))
            {
                PropertyInfo referencedKey = FindKeyProperty(type);
                member.IsReference = true;
                type = referencedKey == null ? typeof(object) : referencedKey.PropertyType;
            }
            member.SqlType = DbValues.SqlType(type);
            return member.SqlType == null ? null : member;
        }

        // The class itself (when it has a table) and its persistent subclasses in the loaded assemblies.
        public IEnumerable<PersistentClass> ConcreteClasses
        {
            get
            {
                // A class compiled again at run time shares its table with the older build: the newest is used.
                IEnumerable<PersistentClass> subclasses = KnownTypes.Where(t => t.Name != Type.Name && Type.IsAssignableFrom(t)).Select(Get)
                    .Where(c => c != null && c.HasTable).GroupBy(c => c.Table).Select(g => g.Last());
                return HasTable ? new[] { this }.Concat(subclasses) : subclasses;
            }
        }

        // Persistent classes of the loaded assemblies (found again after an assembly loads).
        public static List<Type> KnownTypes
        {
            get
            {
                List<Type> found = knownTypes;
                if (found != null)
                {
                    return found;
                }
                found = new List<Type>();
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    string name = assembly.GetName().Name;
                    if (name == "mscorlib" || name.StartsWith("System") || name.StartsWith("Mono.") || name.StartsWith("Microsoft."))
                    {
                        continue;
                    }
                    try
                    {
                        found.AddRange(assembly.GetTypes().Where(t => t.IsClass && Get(t) != null));
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        found.AddRange(e.Types.Where(t => t != null && t.IsClass && Get(t) != null));
                    }
                    catch (Exception)
                    {
                        // An assembly whose types cannot be read holds no usable persistent class.
                    }
                }
                knownTypes = found;
                return found;
            }
        }
    }

    // SQL helpers and schema work: tables and columns created when missing, XPObjectType rows.
    internal static class Schema
    {
        private static readonly ConditionalWeakTable<IDbConnection, HashSet<Type>> checkedTypes = new ConditionalWeakTable<IDbConnection, HashSet<Type>>();

        public static IDbCommand Command(IDbConnection connection, string sql, params object[] values)
        {
            IDbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            foreach (object value in values)
            {
                AddParameter(command, value);
            }
            return command;
        }

        public static string AddParameter(IDbCommand command, object value)
        {
            IDbDataParameter parameter = command.CreateParameter();
            parameter.ParameterName = "@p" + command.Parameters.Count;
            parameter.Value = DbValues.ToDb(value);
            command.Parameters.Add(parameter);
            return parameter.ParameterName;
        }

        public static object Scalar(IDbConnection connection, string sql, params object[] values)
        {
            using (IDbCommand command = Command(connection, sql, values))
            {
                return command.ExecuteScalar();
            }
        }

        public static void Execute(IDbConnection connection, string sql, params object[] values)
        {
            using (IDbCommand command = Command(connection, sql, values))
            {
                command.ExecuteNonQuery();
            }
        }

        public static List<object[]> Read(IDbCommand command)
        {
            List<object[]> rows = new List<object[]>();
            using (IDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    object[] row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
            }
            return rows;
        }

        public static List<object[]> Read(IDbConnection connection, string sql, params object[] values)
        {
            using (IDbCommand command = Command(connection, sql, values))
            {
                return Read(command);
            }
        }

        public static bool TableExists(IDbConnection connection, string table)
        {
            return Convert.ToInt64(Scalar(connection, "SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = @p0", table)) > 0;
        }

        public static HashSet<string> GetColumns(IDbConnection connection, string table)
        {
            return new HashSet<string>(Read(connection, "PRAGMA table_info([" + table + "])").Select(r => (string)r[1]), StringComparer.OrdinalIgnoreCase);
        }

        // Creates the class's table or adds its missing columns (once per connection and class unless forced)
        // and registers the class in XPObjectType.
        public static void Ensure(IDbConnection connection, PersistentClass info, bool force)
        {
            HashSet<Type> done = checkedTypes.GetOrCreateValue(connection);
            if (!force && done.Contains(info.Type))
            {
                return;
            }
            if (!TableExists(connection, info.Table))
            {
                IEnumerable<string> columns = info.Members.Select(m => "[" + m.Name + "] " + m.SqlType);
                Execute(connection, "CREATE TABLE [" + info.Table + "] ([" + info.Key.Name + "] " + info.Key.SqlType + " PRIMARY KEY, "
                    + string.Join(", ", columns.Concat(new[] { "[GCRecord] INTEGER" })) + ")");
            }
            HashSet<string> existing = GetColumns(connection, info.Table);
            foreach (string column in info.Columns.Select(m => "[" + m.Name + "] " + m.SqlType).Concat(new[] { "[GCRecord] INTEGER" }))
            {
                if (!existing.Contains(column.Substring(1, column.IndexOf(']') - 1)))
                {
                    Execute(connection, "ALTER TABLE [" + info.Table + "] ADD COLUMN " + column);
                }
            }
            Execute(connection, "CREATE TABLE IF NOT EXISTS [XPObjectType] ([OID] INTEGER PRIMARY KEY AUTOINCREMENT, [TypeName] TEXT UNIQUE, [AssemblyName] TEXT)");
            Execute(connection, "INSERT OR IGNORE INTO [XPObjectType] ([TypeName], [AssemblyName]) VALUES (@p0, @p1)", info.Type.FullName, info.Type.Assembly.GetName().Name);
            done.Add(info.Type);
        }
    }

    // Conversions between property values and SQLite values: TEXT for strings, Guids and dates (ISO), INTEGER
    // for integers, bools and enums, REAL for double and decimal, BLOB for bytes.
    internal static class DbValues
    {
        public static string SqlType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string) || type == typeof(Guid) || type == typeof(DateTime))
            {
                return "TEXT";
            }
            if (type.IsEnum || type == typeof(int) || type == typeof(long) || type == typeof(bool) || type == typeof(short) || type == typeof(byte))
            {
                return "INTEGER";
            }
            if (type == typeof(double) || type == typeof(decimal) || type == typeof(float))
            {
                return "REAL";
            }
            // Any other type, such as char, TimeSpan or the unsigned integers, gives null here, so
            // a property of that type is left out of the table in this stub. XPO itself maps these
            // types to columns.
            return type == typeof(byte[]) ? "BLOB" : null;
        }

        public static object ToDb(object value)
        {
            if (value is PersistentBase)
            {
                PersistentClass info = PersistentClass.Get(value.GetType());
                value = info == null ? null : info.Key.GetValue(value);
            }
            if (value == null)
            {
                return DBNull.Value;
            }
            if (value is bool || value is Enum)
            {
                return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture);
            }
            if (value is decimal || value is float)
            {
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            return value is Guid ? value.ToString() : value;
        }

        public static object FromDb(object value, Type type)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value is DBNull)
            {
                return type.IsValueType && target == type ? Activator.CreateInstance(type) : null;
            }
            if (target.IsInstanceOfType(value))
            {
                return value;
            }
            if (target == typeof(Guid))
            {
                return value is byte[] ? new Guid((byte[])value) : new Guid(value.ToString());
            }
            if (target.IsEnum)
            {
                long number;
                return value is string && !long.TryParse((string)value, out number) ? Enum.Parse(target, (string)value, true) : Enum.ToObject(target, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (target == typeof(bool) && value is string)
            {
                return (string)value == "1" || string.Equals((string)value, "true", StringComparison.OrdinalIgnoreCase);
            }
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }

    // Turns a criteria tree into an SQL condition whose values are parameters; throws NotSupportedException for
    // what has no column (the caller then filters in memory).
    internal static class SqlCriteria
    {
        private static readonly string[] signs = { " = ", " <> ", " > ", " < ", " <= ", " >= ", " LIKE " };

        public static string Build(CriteriaOperator criteria, PersistentClass info, IDbCommand command)
        {
            OperandProperty property = criteria as OperandProperty;
            OperandValue value = criteria as OperandValue;
            UnaryOperator unary = criteria as UnaryOperator;
            GroupOperator group = criteria as GroupOperator;
            BinaryOperator binary = criteria as BinaryOperator;
            if (criteria == null || (group != null && group.Operands.Count == 0))
            {
                return "1=1";
            }
            if (property != null)
            {
                PersistentMember member = info.FindMember(property.PropertyName);
                if (member == null && property.PropertyName != "GCRecord")
                {
                    throw new NotSupportedException(property.PropertyName);
                }
                return "[" + (member == null ? "GCRecord" : member.Name) + "]";
            }
            if (value != null)
            {
                return Schema.AddParameter(command, value.Value);
            }
            if (unary != null)
            {
                return unary.OperatorType == UnaryOperatorType.IsNull ? "(" + Build(unary.Operand, info, command) + " IS NULL)" : "(NOT " + Build(unary.Operand, info, command) + ")";
            }
            if (group != null)
            {
                return "(" + string.Join(group.OperatorType == GroupOperatorType.And ? " AND " : " OR ", group.Operands.Select(o => Build(o, info, command))) + ")";
            }
            if (binary == null)
            {
                throw new NotSupportedException(criteria.GetType().Name);
            }
            OperandValue right = binary.RightOperand as OperandValue;
            bool equality = binary.OperatorType <= BinaryOperatorType.NotEqual;
            if (right != null && right.Value == null && equality)
            {
                return "(" + Build(binary.LeftOperand, info, command) + (binary.OperatorType == BinaryOperatorType.Equal ? " IS NULL)" : " IS NOT NULL)");
            }
            // Texts (such as Guids) are equal without regard to case, as in Fit.
            string collation = equality ? " COLLATE NOCASE" : string.Empty;
            return "(" + Build(binary.LeftOperand, info, command) + signs[(int)binary.OperatorType] + Build(binary.RightOperand, info, command) + collation + ")";
        }
    }
}
