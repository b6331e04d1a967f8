// Stand-in for Unity (UnityEngine): what Unity's serializer copies when it instantiates an object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Serialization
	{
		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
			return IsSerializableType(f.FieldType);
		}

		private static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			if (t.IsGenericType || t.IsAbstract || t.IsInterface) return false;
			return t.IsValueType ? t.Namespace == "UnityEngine" || t.IsSerializable : t.IsSerializable;
		}

		internal static object Copy(object value, Type type, Func<object, object> remap)
		{
			// A null value stays null here, while Unity's serializer gives a null array, list or
			// serializable class field an empty or newly constructed value when it copies.
			if (value == null) return null;
			if (value is Object) return remap(value);
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string) return value;
			if (t.IsArray)
			{
				Array src = (Array)value;
				Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++) dst.SetValue(Copy(src.GetValue(i), t.GetElementType(), remap), i);
				return dst;
			}
			if (value is IList list && t.IsGenericType)
			{
				IList dst = (IList)Activator.CreateInstance(t);
				foreach (object o in list) dst.Add(Copy(o, t.GetGenericArguments()[0], remap));
				return dst;
			}
			if (t.IsValueType && t.Namespace == "UnityEngine") return value;
			object copy = t.IsValueType ? value : Activator.CreateInstance(t, true);
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerialized(f)) f.SetValue(copy, Copy(f.GetValue(value), f.FieldType, remap));
			return copy;
		}
	}
}
