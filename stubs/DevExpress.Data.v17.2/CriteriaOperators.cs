// Stand-in for DevExpress filtering criteria (operator tree, evaluation on objects).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace DevExpress.Data.Filtering
{
    /// <summary>
    /// Only the comparison operators and Like are defined in this stub, while the DevExpress enum
    /// also has the arithmetic and bitwise operators.
    /// </summary>
    public enum BinaryOperatorType { Equal, NotEqual, Greater, Less, LessOrEqual, GreaterOrEqual, Like }

    public enum GroupOperatorType { And, Or }

    /// <summary>
    /// Only Not and IsNull are defined in this stub, while the DevExpress enum also has BitwiseNot,
    /// Plus and Minus.
    /// </summary>
    public enum UnaryOperatorType { Not, IsNull }

    // Base of the criteria tree: Parse builds it from text, Fit evaluates it on an object.
    public abstract class CriteriaOperator
    {
        public static CriteriaOperator Parse(string criteria, params object[] parameters)
        {
            return string.IsNullOrWhiteSpace(criteria) ? null : new CriteriaParser(criteria, parameters).ParseAll();
        }

        public bool Fit(object obj) => Convert.ToBoolean(Evaluate(obj) ?? false);

        public abstract object Evaluate(object obj);

        // Loose comparison: numbers (and enums, bools) by value, dates as dates, persistent objects by key,
        // anything else by its text without regard to case.
        public static int CompareValues(object left, object right)
        {
            left = Unwrap(left);
            right = Unwrap(right);
            if (left == null || right == null)
            {
                return (left == null ? 0 : 1) - (right == null ? 0 : 1);
            }
            if (left is IConvertible && right is IConvertible && !(left is string) && !(right is string) && !(left is DateTime) && !(right is DateTime))
            {
                return Convert.ToDecimal(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(right, CultureInfo.InvariantCulture));
            }
            if (left is DateTime || right is DateTime)
            {
                return Convert.ToDateTime(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToDateTime(right, CultureInfo.InvariantCulture));
            }
            return string.Compare(Convert.ToString(left, CultureInfo.InvariantCulture), Convert.ToString(right, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
        }

        private static object Unwrap(object value)
        {
            if (value == null || value is DBNull || value is bool)
            {
                return value is bool ? ((bool)value ? 1 : 0) : (object)null;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal || value is DateTime || value is Guid || value is byte[])
            {
                return value;
            }
            PropertyInfo key = type.GetProperties().FirstOrDefault(p => p.GetCustomAttributes(true).Any(a => a.GetType().Name == "KeyAttribute"))
                ?? type.GetProperty("Oid");
            return key != null ? key.GetValue(value, null) : value;
        }
    }

    // A property of the evaluated object; a dotted name walks through references.
    public class OperandProperty : CriteriaOperator
    {
        public OperandProperty(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; set; }

        public override object Evaluate(object obj)
        {
            foreach (string part in (PropertyName ?? string.Empty).Split('.'))
            {
                PropertyInfo property = obj == null ? null : obj.GetType().GetProperty(part);
                obj = property == null || property.GetIndexParameters().Length > 0 ? null : property.GetValue(obj, null);
            }
            return obj;
        }

        public override string ToString() => "[" + PropertyName + "]";
    }

    // A constant, or the value given for a ? parameter.
    public class OperandValue : CriteriaOperator
    {
        public OperandValue(object value)
        {
            Value = value;
        }

        public object Value { get; set; }

        public override object Evaluate(object obj) => Value;

        public override string ToString()
        {
            if (Value == null || Value is bool)
            {
                return Value == null ? "null" : Value.ToString().ToLowerInvariant();
            }
            bool number = Value is IConvertible && !(Value is string) && !(Value is DateTime) && !(Value is Enum);
            return number ? Convert.ToString(Value, CultureInfo.InvariantCulture) : "'" + Value.ToString().Replace("'", "''") + "'";
        }
    }

    public class BinaryOperator : CriteriaOperator
    {
        private static readonly string[] signs = { "=", "<>", ">", "<", "<=", ">=", "Like" };

        public BinaryOperator(CriteriaOperator left, CriteriaOperator right, BinaryOperatorType type)
        {
            LeftOperand = left;
            RightOperand = right;
            OperatorType = type;
        }

        public BinaryOperator(string propertyName, object value, BinaryOperatorType type = BinaryOperatorType.Equal)
            : this(new OperandProperty(propertyName), new OperandValue(value), type)
        {
        }

        public CriteriaOperator LeftOperand { get; set; }

        public CriteriaOperator RightOperand { get; set; }

        public BinaryOperatorType OperatorType { get; set; }

        public override object Evaluate(object obj)
        {
            object left = LeftOperand == null ? null : LeftOperand.Evaluate(obj);
            object right = RightOperand == null ? null : RightOperand.Evaluate(obj);
            if (OperatorType == BinaryOperatorType.Like)
            {
                string pattern = "^" + Regex.Escape(Convert.ToString(right)).Replace("%", ".*").Replace("_", ".") + "$";
                return left != null && Regex.IsMatch(Convert.ToString(left), pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            }
            int order = CompareValues(left, right);
            if (OperatorType <= BinaryOperatorType.NotEqual)
            {
                return (order == 0) == (OperatorType == BinaryOperatorType.Equal);
            }
            bool[] results = { order > 0, order < 0, order <= 0, order >= 0 };
            return left != null && right != null && results[(int)OperatorType - 2];
        }

        public override string ToString() => LeftOperand + " " + signs[(int)OperatorType] + " " + RightOperand;
    }

    public class UnaryOperator : CriteriaOperator
    {
        public UnaryOperator(UnaryOperatorType type, CriteriaOperator operand)
        {
            OperatorType = type;
            Operand = operand;
        }

        public UnaryOperatorType OperatorType { get; set; }

        public CriteriaOperator Operand { get; set; }

        public override object Evaluate(object obj)
        {
            object value = Operand == null ? null : Operand.Evaluate(obj);
            if (OperatorType == UnaryOperatorType.IsNull)
            {
                return value == null || value is DBNull;
            }
            return !Convert.ToBoolean(value ?? false);
        }

        public override string ToString() => (OperatorType == UnaryOperatorType.IsNull ? "IsNull(" : "Not (") + Operand + ")";
    }

    public class GroupOperator : CriteriaOperator
    {
        public GroupOperator(GroupOperatorType type, params CriteriaOperator[] operands)
        {
            OperatorType = type;
            Operands = operands.Where(o => o != null).ToList();
        }

        public GroupOperatorType OperatorType { get; set; }

        public List<CriteriaOperator> Operands { get; private set; }

        public override object Evaluate(object obj)
        {
            return OperatorType == GroupOperatorType.And ? Operands.All(o => o.Fit(obj)) : Operands.Count == 0 || Operands.Any(o => o.Fit(obj));
        }

        public override string ToString() => "(" + string.Join(OperatorType == GroupOperatorType.And ? " And " : " Or ", Operands) + ")";
    }
}
