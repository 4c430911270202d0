/*
 * Extension that wraps each file name in double quotes and joins them with a comma and space.
 */
using System.Collections.Generic;
using System.Linq;
using Windows.ApplicationModel.Resources;



namespace GalvoLio
{
    static class FileNameListUtil
    {
        public static string QuoteAndJoin(this IEnumerable<string> filenames)
        {
            return string.Join(", ", filenames.Select(name => "\"" + name + "\""));
        }
    }
}
