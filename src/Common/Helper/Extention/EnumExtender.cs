using System;
using System.Linq;
using System.Reflection;

namespace Common.Helper.Extention
{
    public static class EnumExtender
    {
        /// <summary>The attribute of type <typeparamref name="TAttr"/> on the enum member, or null.</summary>
        public static TAttr GetAttribute<TAttr>(this System.Enum value) where TAttr : Attribute
        {
            return value.GetType().GetField(value.ToString())?.GetCustomAttribute<TAttr>();
        }

        /// <summary>The member's first-declared name, where aliases give one value several names.</summary>
        public static string FirstName(this System.Enum value)
        {
            return value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static).First(f => f.GetValue(null).Equals(value)).Name;
        }

        /// <summary>The number the member stands for (0 for a null nullable enum).</summary>
        public static int ToInt(this System.Enum value)
        {
            return Convert.ToInt32(value);
        }

        public static T ToEnum<T>(this int value) where T : struct, System.Enum
        {
            return (T)System.Enum.ToObject(typeof(T), value);
        }

        public static T? ToEnumOrNull<T>(this int? value) where T : struct, System.Enum
        {
            return value.HasValue ? value.Value.ToEnum<T>() : (T?)null;
        }

        public static int? ToIntOrNull<T>(this T? value) where T : struct, System.Enum
        {
            return value.HasValue ? Convert.ToInt32(value.Value) : (int?)null;
        }
    }
}
