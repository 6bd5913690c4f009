/*
 * Marks a class with one or more JSON:API type names.
 */
using System;
using JetBrains.Annotations;

namespace Torsatra.JsonApi.Attributes
{
    /// <summary>
    /// Inherited is false, so a derived class does not pick up its base class's type names through
    /// attribute lookup.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class JsonApiTypeAttribute : Attribute
    {
        public JsonApiTypeAttribute([NotNull] string typeName)
        {
            TypeName = typeName;
        }

        [NotNull]
        public string TypeName { get; private set; }
    }
}
