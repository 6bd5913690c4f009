/*
 * Base for attributes placed on a property or field to convert a value to a given type; each
 * subclass supplies ChangeType.
 */
using System;

namespace Torsatra.JsonApi.Attributes
{
    /// <summary>
    /// AllowMultiple is not set, so a member can carry at most one converter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public abstract class JsonApiConverterAttribute : Attribute
    {
        public abstract object ChangeType(object value, Type type);
    }
}
