/*
 * Marks a property or field with a JSON:API attribute name, together with the string comparison to
 * use for that name; one member may carry several names.
 */
using System;
using JetBrains.Annotations;

namespace Torsatra.JsonApi.Attributes
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
    public class JsonApiAttributeAttribute : Attribute
    {
        /// <summary>
        /// Comparison defaults to Ordinal, which is case-sensitive.
        /// </summary>
        public JsonApiAttributeAttribute([NotNull] string name, StringComparison comparison = StringComparison.Ordinal)
        {
            Name       = name;
            Comparison = comparison;
        }

        [NotNull]
        public string Name { get; private set; }

        public StringComparison Comparison { get; private set; }
    }
}
