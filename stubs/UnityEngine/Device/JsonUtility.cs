// Part of the Unity engine stand-in: JsonUtility.ToJson, writing what Unity's serializer writes: the public (or [SerializeField]) fields, not properties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Builds JSON by reflection. ToJson answers "" for null and "{}" for a primitive, enum,
    /// string, decimal or any IEnumerable; otherwise WriteObject walks SerializedFields (public or
    /// [SerializeField] fields, base class first, minus readonly, const and [NonSerialized] ones)
    /// and WriteValue writes each value by its declared type, recursing into nested objects. An
    /// object seven levels below the root is written as "{}". A one-dimensional array or
    /// List&lt;T&gt; is written as a JSON array only when its element type is not itself such a
    /// list. Floats and doubles use round-trip text, with ".0" added to whole numbers. A char is
    /// written as its code, and a null nested object is filled from its parameterless constructor
    /// when it has one.
    /// </summary>
    public static class JsonUtility
    {
        private const int MaxDepth = 7;

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        // As in Unity: null gives "", an object its serializable fields; enums are numbers, a null string is "", a null
        // [Serializable] object is written with its default values, dictionaries and properties are left out.
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            var type = obj.GetType();
            if (IsLeaf(type) || obj is IEnumerable)
            {
                return "{}";
            }
            var sb = new StringBuilder();
            WriteObject(sb, obj, type, prettyPrint, 0);
            return sb.ToString();
        }

        private static bool IsLeaf(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal);
        }

        private static List<FieldInfo> SerializedFields(Type type)
        {
            var fields = new List<FieldInfo>();
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (var t in chain)
            {
                var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                foreach (var f in t.GetFields(flags))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
                    {
                        continue;
                    }
                    if (IsSerializableFieldType(f.FieldType))
                    {
                        fields.Add(f);
                    }
                }
            }
            return fields;
        }

        private static Type ElementType(Type type)
        {
            if (type.IsArray && type.GetArrayRank() == 1)
            {
                return type.GetElementType();
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return type.GetGenericArguments()[0];
            }
            return null;
        }

        private static bool IsSerializableFieldType(Type type)
        {
            var element = ElementType(type);
            if (element != null)
            {
                return ElementType(element) == null && IsSerializableFieldType(element);
            }
            if (IsLeaf(type))
            {
                return type != typeof(decimal) && type != typeof(IntPtr) && type != typeof(UIntPtr);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return false;
            }
            if (type.IsAbstract || type.IsInterface || type.IsGenericType || typeof(Delegate).IsAssignableFrom(type))
            {
                return false;
            }
            if (type.IsValueType && type.Namespace == "UnityEngine")
            {
                return true;
            }
            return type.IsSerializable;
        }

        private static void NewLine(StringBuilder sb, bool pretty, int depth)
        {
            if (pretty)
            {
                sb.Append('\n').Append(' ', depth * 4);
            }
        }

        private static void WriteObject(StringBuilder sb, object obj, Type type, bool pretty, int depth)
        {
            sb.Append('{');
            if (depth < MaxDepth)
            {
                var first = true;
                foreach (var f in SerializedFields(type))
                {
                    if (!first)
                    {
                        sb.Append(',');
                    }
                    first = false;
                    NewLine(sb, pretty, depth + 1);
                    WriteString(sb, f.Name);
                    sb.Append(pretty ? ": " : ":");
                    WriteValue(sb, obj != null ? f.GetValue(obj) : null, f.FieldType, pretty, depth + 1);
                }
                if (!first)
                {
                    NewLine(sb, pretty, depth);
                }
            }
            sb.Append('}');
        }

        private static void WriteValue(StringBuilder sb, object value, Type type, bool pretty, int depth)
        {
            var element = ElementType(type);
            if (element != null)
            {
                sb.Append('[');
                var first = true;
                if (value != null)
                {
                    foreach (var item in (IEnumerable)value)
                    {
                        if (!first)
                        {
                            sb.Append(',');
                        }
                        first = false;
                        NewLine(sb, pretty, depth + 1);
                        WriteValue(sb, item, element, pretty, depth + 1);
                    }
                }
                if (!first)
                {
                    NewLine(sb, pretty, depth);
                }
                sb.Append(']');
                return;
            }
            if (type == typeof(string))
            {
                WriteString(sb, (string)value ?? string.Empty);
                return;
            }
            if (type == typeof(bool))
            {
                sb.Append((bool)value ? "true" : "false");
                return;
            }
            if (type.IsEnum)
            {
                sb.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
                return;
            }
            if (type == typeof(float))
            {
                WriteReal(sb, ((float)value).ToString("R", CultureInfo.InvariantCulture));
                return;
            }
            if (type == typeof(double))
            {
                WriteReal(sb, ((double)value).ToString("R", CultureInfo.InvariantCulture));
                return;
            }
            if (type == typeof(char))
            {
                sb.Append(((int)(char)value).ToString(CultureInfo.InvariantCulture));
                return;
            }
            if (type.IsPrimitive)
            {
                sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
                return;
            }
            if (value == null)
            {
                try
                {
                    value = Activator.CreateInstance(type);
                }
                catch (Exception)
                {
                    value = null;
                }
            }
            WriteObject(sb, value, type, pretty, depth);
        }

        private static void WriteReal(StringBuilder sb, string text)
        {
            if (text == "NaN" || text.Contains("Infinity"))
            {
                sb.Append(text);
                return;
            }
            sb.Append(text);
            if (text.IndexOf('.') < 0 && text.IndexOf('E') < 0)
            {
                sb.Append(".0");
            }
        }

        private static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (var c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20)
                        {
                            sb.Append("\\u").Append(((int)c).ToString("X4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
