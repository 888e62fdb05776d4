// Stand-in for Xamarin.Forms (package Xamarin.Forms): the value conversions that XAML attributes and bindings need.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    static class TypeConversion
    {
        public static object Convert(object value, Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null)
                return type.IsValueType && underlying == type ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            if (underlying == typeof(string))
                return System.Convert.ToString(value);
            var implicitOperator = FindImplicit(value.GetType(), value.GetType(), type) ?? FindImplicit(type, value.GetType(), type);
            if (implicitOperator != null)
                return Convert(implicitOperator.Invoke(null, new[] { value }), type);
            if (value is string text)
                return FromString(text, underlying);
            if (underlying.IsEnum)
                return Enum.ToObject(underlying, value);
            return System.Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
        }

        static MethodInfo FindImplicit(Type owner, Type from, Type to) =>
            owner.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m =>
                m.Name == "op_Implicit" && to.IsAssignableFrom(m.ReturnType) && m.GetParameters()[0].ParameterType.IsAssignableFrom(from));

        public static object FromString(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            var value = text.Trim();
            if (type == typeof(string) || type == typeof(object))
                return text;
            if (type.IsEnum)
                return Enum.Parse(type, value, true);
            if (type == typeof(Color) && value.StartsWith("#"))
                return Color.FromHex(value);
            if (type == typeof(Thickness))
            {
                var n = Numbers(value);
                // Two or three numbers, as in "10,20", throw IndexOutOfRangeException here, while
                // Xamarin.Forms reads two numbers as horizontal and vertical thickness.
                return n.Length == 1 ? new Thickness(n[0]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (type == typeof(Rectangle))
            {
                var n = Numbers(value);
                return new Rectangle(n[0], n[1], n[2], n[3]);
            }
            if (type == typeof(GridLength))
            {
                if (value.Equals("Auto", StringComparison.OrdinalIgnoreCase))
                    return GridLength.Auto;
                if (value.EndsWith("*"))
                    return new GridLength(value == "*" ? 1 : double.Parse(value.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
                return new GridLength(double.Parse(value, CultureInfo.InvariantCulture));
            }
            var named = (MemberInfo)type.GetField(value, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase)
                ?? type.GetProperty(value, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (named is FieldInfo field && type.IsAssignableFrom(field.FieldType))
                return field.GetValue(null);
            if (named is PropertyInfo property && type.IsAssignableFrom(property.PropertyType))
                return property.GetValue(null);
            var fromString = FindImplicit(type, typeof(string), type);
            if (fromString != null)
                return fromString.Invoke(null, new object[] { text });
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        static double[] Numbers(string text) =>
            text.Split(',').Select(part => double.Parse(part.Trim(), CultureInfo.InvariantCulture)).ToArray();
    }
}
