namespace System.Runtime.CompilerServices
{
    using System;

    /// <summary>
    /// Specifies the default nullable flag for a type, method, or parameter.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Struct |
        AttributeTargets.Method |
        AttributeTargets.Interface |
        AttributeTargets.Delegate,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// One flag sets the default nullability for every member inside the annotated scope.
        /// </summary>
        public readonly byte Flag;

        /// <summary>
        /// Constructor.
        /// </summary>
        public NullableContextAttribute(byte c) => Flag = c;
    }

    /// <summary>
    /// Marks the nullability of a single type use, where one flag may be given for each type in a
    /// nested or generic type.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Property |
        AttributeTargets.Field |
        AttributeTargets.Event |
        AttributeTargets.Parameter |
        AttributeTargets.ReturnValue |
        AttributeTargets.GenericParameter,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        /// <summary>
        /// With several flags, each entry covers one type in the order the type is written, e.g.
        /// three flags for a generic type with two type arguments.
        /// </summary>
        public readonly byte[] NullableFlags;

        /// <summary>
        /// Initializes a new instance of the <see cref="NullableAttribute"/> class.
        /// </summary>
        /// <param name="c">
        /// Specifies whether the annotated item is annotated (<c>2</c>), or not (<c>1</c>).
        /// </param>
        public NullableAttribute(byte c) => NullableFlags = new[] { c };

        /// <summary>
        /// Initializes a new instance of the <see cref="NullableAttribute"/> class.
        /// </summary>
        public NullableAttribute(byte[] c) => NullableFlags = c;
    }

}
namespace Microsoft.CodeAnalysis
{
    using System;

    /// <summary>
    /// Indicates that the compiler generated a particular symbol.
    /// </summary>
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}
