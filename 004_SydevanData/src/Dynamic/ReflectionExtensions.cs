/*
 * Tells whether a type exposes public properties named exactly Id and Name.
 */
using System;
using System.Reflection;

namespace Sydevan.Data.Dynamic
{
    public static class ReflectionExtensions
    {
        public static bool HasIdAndName(this Type type)
        {
            return type.GetProperty("Id") != null && type.GetProperty("Name") != null;
        }
    }
}
