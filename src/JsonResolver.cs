using System.Collections.Generic;
using System.Linq;
using Utf8Json;

namespace LoG
{
    /// <summary>
    /// Finds a type's JSON formatter: the first of GetFormatters() that writes the type, else the
    /// first one GetResolvers() give; with none, values of the type are written as usual.
    /// </summary>
    public class JsonResolver : IJsonFormatterResolver
    {
        private IJsonFormatter[] _formatters;
        private IJsonFormatterResolver[] _resolvers;

        public IJsonFormatter<T> GetFormatter<T>()
        {
            _formatters ??= GetFormatters().ToArray();
            _resolvers ??= GetResolvers().ToArray();
            return _formatters.OfType<IJsonFormatter<T>>().FirstOrDefault()
                ?? _resolvers.Select(resolver => resolver.GetFormatter<T>()).FirstOrDefault(formatter => formatter != null);
        }

        /// <summary>
        /// The base has no resolvers of its own.
        /// </summary>
        protected virtual IEnumerable<IJsonFormatterResolver> GetResolvers()
        {
            yield break;
        }

        /// <summary>
        /// The base has no formatters of its own.
        /// </summary>
        protected virtual IEnumerable<IJsonFormatter> GetFormatters()
        {
            yield break;
        }
    }
}
