/*
 * Extension that wraps each name in double quotes and joins them with ", ". For example, a and b
 * give "a", "b", and empty input gives an empty string.
 */
namespace GalvoLio.Utils
{
    using System.Collections.Generic;
    using System.Linq;

    internal static class FileNameListUtil
    {
        public static string QuoteAndJoin(this IEnumerable<string> filenames)
        {
            return string.Join(", ", filenames.Select(name => "\"" + name + "\""));
        }
    }
}
