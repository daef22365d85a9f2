/*
 * Extension methods expose System.Type properties as method calls, so container code written as
 * type.IsClass() or type.BaseType() compiles against the standard Type API. Each method just
 * returns the matching property. A separate attribute marks the constructor that TinyIoC should
 * pick when building a type.
 */
using System;
using System.Reflection;

namespace TinyIoC
{
    /// <summary>
    /// Internal, so these call-style accessors are visible only inside this assembly.
    /// </summary>
    internal static class ReverseTypeExtender {

        public static bool IsClass(this Type type)
        {
            return type.IsClass;
        }
        public static bool IsAbstract(this Type type)
        {
            return type.IsAbstract;
        }
        public static bool IsInterface(this Type type)
        {
            return type.IsInterface;
        }
        public static bool IsPrimitive(this Type type)
        {
            return type.IsPrimitive;
        }
        public static bool IsValueType(this Type type)
        {
            return type.IsValueType;
        }
        public static bool IsGenericType(this Type type)
        {
            return type.IsGenericType;
        }
        public static bool IsGenericParameter(this Type type)
        {
            return type.IsGenericParameter;
        }
        public static bool IsGenericTypeDefinition(this Type type)
        {
            return type.IsGenericTypeDefinition;
        }
        public static Type BaseType(this Type type)
        {
            return type.BaseType;
        }
        public static Assembly Assembly(this Type type)
        {
            return type.Assembly;
        }

    }

}

namespace TinyIoC
{
    /// <summary>
    /// Attribute used to indicate which constructor TinyIOC should use when constructing a type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor, AllowMultiple = false, Inherited = false)]
    public sealed class TinyIoCConstructorAttribute : Attribute
    {
        /// <summary>
        /// Takes no arguments and carries no data; only its presence on a constructor matters.
        /// AllowMultiple set to false limits it to one use per constructor.
        /// </summary>
        public TinyIoCConstructorAttribute() 
        {
        }
    }
}
