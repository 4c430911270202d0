/*
 * Looks up strings in a ResourceLoader and expands embedded <#key#> markers by loading each named
 * key recursively, so one resource string can include others. Macroize builds such a marker from a
 * key. When a key has no resource, the key text itself is used.
 */
using WelreVik;
using System.Collections.Generic;
using System.Linq;
using Windows.ApplicationModel.Resources;

namespace GalvoLio.Utils
{
    public class StringResourceLoader
    {
        private const string _begindelim = "<#";
        private const string _enddelim = "#>";

        public ResourceLoader ResLoader { get; set; }

        public StringResourceLoader(ResourceLoader resLoader)
        {
            ResLoader = resLoader;
        }

        /// <summary>
        /// Load string from resource. To embedding other string, use "&lt;#&lt;key&gt;#&gt;" to emdedding string identified by "&lt;key&gt;"
        /// </summary>
        /// <param name="key">The key of the string to be loaded</param>
        /// <param name="bReplaceMacro">Replace embedding key in the string specified by &lt;#key#>. Default true</param>
        /// <returns></returns>
        public string LoadString(string key, bool bReplaceMacro = true)
        {
            string rstring = ResLoader.GetString(key);
            // For a missing or empty resource, a call without expansion logs the key and returns
            // it. With expansion, the key itself is expanded, so passing literal text such as
            // "<#Title#> - x" as the key still works.
            if(string.IsNullOrEmpty(rstring))
            {
                if(!bReplaceMacro)
                {
                    Logging.Write("({0}) is not found in string resource", key);
                    return key;
                }
                rstring = key;
            }

            if (bReplaceMacro)
            {
                // Splitting on "<#" leaves any text before the first marker as its own piece, and
                // each later piece starts with a key. For example, "A<#B#>C" gives ["A", "B#>C"].
                var lst = new List<string>(rstring.Split(new string[] { _begindelim }, System.StringSplitOptions.RemoveEmptyEntries));
                for (int i = 0; i < lst.Count; i++)
                {
                    string s = lst[i];
                    if(s.Contains(_enddelim))
                    {
                        // "B#>C" splits into ["B", "C"], while "B#>" gives just ["B"] because
                        // empty entries are dropped. Three or more parts mean an extra "#>", and
                        // then the whole key is returned unexpanded.
                        string[] v = s.Split(new string[] { _enddelim }, System.StringSplitOptions.RemoveEmptyEntries);
                        if(v.Length > 2)
                        {
                            Logging.Write("Invalid string macro expression: {0}", key);
                            return key;
                        }
                        // Both inserts go at i, so the loaded value of the key ends up first and
                        // the trailing text second. The loop then moves on to the trailing text,
                        // which cannot contain "#>" after the split.
                        lst.RemoveAt(i);
                        if(v.Length == 2)
                        {
                            lst.Insert(i, v[1]);
                        }
                        lst.Insert(i, LoadString(v[0]));
                    }
                }
                return string.Join("", lst.ToArray());
            }
            else
            {
                return rstring;
            }
        }

        /// <summary>
        /// Macroize("Name") gives "&lt;#Name#&gt;", the form that LoadString expands.
        /// </summary>
        public static string Macroize(string macro)
        {
            return (_begindelim + macro + _enddelim);
        }
    }
}
