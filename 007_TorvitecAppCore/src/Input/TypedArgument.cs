using System;

namespace Torvitec.App.Core.Input
{
    /// <summary>
    /// A constructor argument given by its type instead of by its parameter name.
    /// </summary>
    public sealed class TypedArgument<T> : ITypedArgument
    {
        public TypedArgument(T value)
        {
            Value = value;
        }

        public T Value { get; }

        Type ITypedArgument.Type => typeof(T);

        object ITypedArgument.Value => Value;
    }

    internal interface ITypedArgument
    {
        Type Type { get; }
        object Value { get; }
    }
}
