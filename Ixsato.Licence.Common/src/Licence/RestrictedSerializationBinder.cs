/*
 * Limits which types BinaryFormatter may create while reading. Each type name in the stream is
 * resolved and accepted only if it comes from the core library or from the assembly of the type
 * given to the constructor, along with its element type and every generic argument, and is not a
 * delegate. Anything else, or a name that cannot be resolved, stops deserialization with
 * SerializationException.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Ixsato.Licence.Common.Licence;

internal sealed class RestrictedSerializationBinder : SerializationBinder
{
    private readonly Assembly _allowedAssembly;

    public RestrictedSerializationBinder(Type expectedType)
    {
        _allowedAssembly = expectedType.Assembly;
    }

    public override Type? BindToType(string assemblyName, string typeName)
    {
        // With throwOnError set to false, an unknown name gives null, which is then reported by
        // the same exception as a rejected type.
        var type = Type.GetType($"{typeName}, {assemblyName}", false);

        if (type == null || !IsAllowed(type))
        {
            throw new SerializationException($"Type '{typeName}' is not allowed.");
        }

        return type;
    }

    /// <summary>
    /// Arrays, pointers and by-ref types are judged by their element type, so LicenceFile[] passes
    /// because LicenceFile does. A generic type needs every argument to pass and must itself come
    /// from an allowed assembly. List&lt;string&gt; passes, but a list of a type from a third
    /// assembly does not.
    /// </summary>
    private bool IsAllowed(Type type)
    {
        if (type.HasElementType)
        {
            return IsAllowed(type.GetElementType()!);
        }

        if (type.IsGenericType && !type.GetGenericArguments().All(IsAllowed))
        {
            return false;
        }

        // Delegates are refused even when they come from an allowed assembly.
        if (typeof(Delegate).IsAssignableFrom(type))
        {
            return false;
        }

        return type.Assembly == _allowedAssembly || type.Assembly == typeof(object).Assembly;
    }
}
