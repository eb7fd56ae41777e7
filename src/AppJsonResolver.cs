using System.Collections.Generic;
using Utf8Json;

namespace LoG
{
    /// <summary>
    /// Adds application formatters ahead of the base set. Resolvers are passed through unchanged.
    /// </summary>
    public class AppJsonResolver : JsonResolver
    {
        protected override IEnumerable<IJsonFormatterResolver> GetResolvers()
        {
            foreach (var resolver in base.GetResolvers())
                yield return resolver;
        }

        protected override IEnumerable<IJsonFormatter> GetFormatters()
        {
            // Yielded before the base formatters, so it wins for any type that both can handle.
            yield return new LogParameterFormatter();

            // Always search the application formatters first before falling back to the included formatter resolver
            foreach (var formatter in base.GetFormatters())
                yield return formatter;
        }
    }
}
