namespace Sydevan.CAM.Common
{
    using Serilog;
    using Sydevan.CAM.Common.Entities;
    using Sydevan.CAM.Common.Interfaces;
    using Sydevan.CAM.Common.Entities.Tooling;
    using Sydevan.CAM.Parser;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Drawing;
    using System.Dynamic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Xml;
    using System.Xml.Linq;
    using static Sydevan.CAM.Utilities.Processing.ProcHelper;
    using System.Text.RegularExpressions;

    /// <summary>
    /// A helper class
    /// </summary>
    public static class CommonHelper
    {
        /// <summary>
        /// Cache object properties for faster property access
        /// </summary>
        private static ConcurrentDictionary<Type, ConcurrentDictionary<string, PropertyInfo>> cachingTypes = new ConcurrentDictionary<Type, ConcurrentDictionary<string, PropertyInfo>>();

        /// <summary>
        /// Get max parallel degree for Async Parallel loops
        /// </summary>
        public static int MaxDegreeParallelism
        {
            // Leaves one core free for the calling thread, but never drops below one worker, so a
            // single-core machine still gets parallelism of 1.
            get => Math.Max(1, Environment.ProcessorCount - 1);
        }

        /// <summary>
        /// set default culture to English/Britain
        /// </summary>
        public static void SetCulture()
        {
            // The culture built here is never used; only the thread culture set below takes
            // effect.
            CultureInfo tempCulture = new CultureInfo(CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToUpper());

            // Fixes number and date formatting for the current thread only, so a decimal point is
            // always '.' when values are written out; other threads keep their own culture.
            Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(
                "en-GB");
        }

        /// <summary>
        /// Serialize rotation angle to string
        /// </summary>
        /// <param name="angle">angle value</param>
        /// <returns>string representation of the angle in degrees</returns>
        public static string Serialize(this RotationAngle angle)
        {
            // Each enum step is a quarter turn, so an underlying value of 3 serialises as "270".
            return (((int)angle) * 90).ToString();
        }

        /// <summary>
        /// Get the element with minimum from an enumerable type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="V"></typeparam>
        /// <param name="input"></param>
        /// <param name="act"></param>
        /// <returns></returns>
        public static T GetMinElement<T, V>(this IEnumerable<T> input, Func<T, V> act)
                 where V : IComparable<V>
        {
            // On ties the later element wins, because the running minimum is kept only when
            // strictly smaller. A null running minimum is always replaced by the next element.
            // Null or empty input yields the default of T instead of throwing.
            return input == null || !input.Any() ? default(T) : input.Aggregate((curMin, x) => (curMin != null && (act(curMin).CompareTo(act(x)) < 0) ? curMin : x));
        }

        /// <summary>
        /// Return the first element with the maximum value in an IEnumerable
        /// </summary>
        /// <typeparam name="T">Source type</typeparam>
        /// <typeparam name="V">Return type</typeparam>
        /// <param name="input">enumerable input</param>
        /// <param name="act">action to obtain operation value from</param>
        /// <returns></returns>
        public static T GetMaxElement<T, V>(this IEnumerable<T> input, Func<T, V> act)
                 where V : IComparable<V>
        {
            // Unlike the minimum, ties keep the earlier element, since the running maximum is kept
            // when greater or equal. Empty input throws from Aggregate rather than returning a
            // default.
            return input.Aggregate((curMax, x) => (curMax != null && (act(curMax).CompareTo(act(x)) >= 0) ? curMax : x));
        }

        /// <summary>
        /// Splits a list into groups
        /// </summary>
        /// <typeparam name="T">Internal type of list</typeparam>
        /// <param name="locations">Existing list</param>
        /// <param name="nSize">Size of group</param>
        /// <param name="remainder">Reminder items that couldn't make it to complete group</param>
        /// <returns>List of groups</returns>
        public static List<List<T>> SplitList<T>(List<T> locations, int nSize, out List<T> remainder)
        {
            // Works on a copy, so the caller's list is never modified; the leftovers are returned
            // through the out parameter.
            remainder = new List<T>(locations);
            List<List<T>> solution = new List<List<T>>();
            // For 10 items and a size of 3 this yields three groups of 3 and a remainder of 1. A
            // size of zero or less never lets the count fall below it, so the loop does not end.
            while (remainder.Count >= nSize)
            {
                // Cuts the head off the remainder, so groups keep their original order.
                solution.Add(TrimStart(remainder, nSize));
            }
            return solution;
        }

        /// <summary>
        /// Changes the current list of existing groups into new "trimmed group" taking new group into account
        /// </summary>
        private static List<T> TrimStart<T>(this List<T> l, int length)
        {
            // Copies the first items before they are removed in place, so the list shrinks by
            // exactly the given length.
            var items = l.Take(length).ToList();
            l.RemoveRange(0, length);
            return items;
        }

        /// <summary>
        /// Moves list items to the end until condition is true or number of iterations reach list length
        /// </summary>
        /// <typeparam name="T">list type</typeparam>
        /// <param name="list">desination list</param>
        /// <param name="condition">evaluate condition</param>
        /// <returns>solution</returns>
        public static List<T> ShiftUntil<T>(this List<T> list, Predicate<T> condition)
        {
            // Lists with fewer than two items cannot change by rotation, so they come back
            // untouched.
            if (list == null || list.Count < 2 || condition == null)
            {
                return list;
            }

            // Rotates the list in place at most once per element, so a condition that no item
            // meets ends with the list back in its starting order. For [a, b, c] where only c
            // matches, the result is [c, a, b].
            for (int i = 0; list.Count > 0 && !condition(list[0]) && i < list.Count; i++)
            {
                var temp = list[0];
                list.RemoveAt(0);
                list.Add(temp);
            }

            return list;
        }

        /// <summary>
        /// Gets item value based on key from dictionary, set default value
        /// </summary>
        /// <typeparam name="T">type of default value</typeparam>
        /// <param name="dictionary">dictionary</param>
        /// <param name="key">lookup key</param>
        /// <param name="result">default value</param>
        /// <returns>found or not</returns>
        public static bool GetAndParseValue<T>(this IDictionary<string, string> dictionary, string key, out T result)
        {
            if (dictionary.TryGetValue(key, out string resString))
            {
                // Conversion uses the current thread culture, and a value that does not convert
                // throws rather than returning false.
                result = (T)Convert.ChangeType(resString, typeof(T));
                return true;
            }
            result = default;
            return false;
        }

        /// <summary>
        /// Replaces a line break with a new one
        /// </summary>
        /// <param name="lines">Lines to be corrected</param>
        /// <param name="lineBreak">My line break</param>
        /// <returns>Single string</returns>
        public static string CorrectLineBreaks(this IEnumerable<string> lines, LineBreak lineBreak)
        {
            // Joining never yields null, so this branch always runs; the join only normalises the
            // separators afterwards.
            if (string.Join(Environment.NewLine, lines) is { } comparand)
                return CorrectLineBreaks(comparand, lineBreak);

            return null;
        }

        /// <summary>
        /// Replaces a line break with a new one
        /// </summary>
        /// <param name="lines">Lines to be corrected</param>
        /// <param name="lineBreak">My line break</param>
        /// <returns>Single string</returns>
        public static string CorrectLineBreaks(this string lines, LineBreak lineBreak)
        {
            // Values outside the four known kinds return the text unchanged.
            switch (lineBreak)
            {
                case LineBreak.LineFeed:
                    return ReplaceLineBreak(lines, "\n");
                case LineBreak.CarriageReturn:
                    return ReplaceLineBreak(lines, "\r");
                case LineBreak.CarriageReturnLineFeed:
                    return ReplaceLineBreak(lines, "\r\n");
                case LineBreak.LineFeedCarriageReturn:
                     return ReplaceLineBreak(lines, "\n\r");
                default:
                    return lines;
            }
        }

        /// <summary>
        /// Replaces a line break with a new one
        /// </summary>
        /// <param name="input">Input text</param>
        /// <param name="replaceWith"></param>
        /// <returns>Corrected text</returns>
        public static string ReplaceLineBreak(this string input, string replaceWith)
        {
            return ReplaceLineEndings(input, replaceWith);
        }
        private static string ReplaceLineEndings(string text, string replacement)
        {
            // Each CRLF, lone CR or lone LF counts as one break, so "a\r\nb\rc" with LF becomes
            // "a\nb\nc". A "\n\r" pair in the input counts as two breaks.
            return Regex.Replace(text, @"\r\n?|\n", replacement);
        }

        /// <summary>
        /// Checks the string value is zero
        /// </summary>
        /// <param name="input">String to examine</param>
        /// <returns>Is zero or not</returns>
        public static bool IsZero(this string? input)
        {
            // Blank or null text counts as zero. Otherwise any value within one millionth of zero,
            // parsed in the current culture, counts as zero; text that does not parse is not zero.
            return (string.IsNullOrWhiteSpace(input))
                || (double.TryParse(input.Trim(), out double result) && Math.Abs(result) < 0.000001);
        }

        /// <summary>
        /// Gets the Base64 repersentation of an image
        /// </summary>
        /// <param name="value">Image url</param>
        /// <returns>Base 64</returns>
        public static string GetBase64(this string value)
        {
            Log.Debug("Trying to make base 64 of " + value);
            {
                // The file is opened by path and stays locked until the image is disposed.
                using (Image image = Image.FromFile(value))
                {
                    using (MemoryStream imageStream = new MemoryStream())
                    {
                        // Always scales to 128 by 128 without keeping the aspect ratio, and saves
                        // in the source image's own format.
                        new Bitmap(image, new Size(128, 128)).Save(imageStream, image.RawFormat);
                        return Convert.ToBase64String(imageStream.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// Sets the value of a property on an object
        /// </summary>
        /// <param name="info">Information about the property</param>
        /// <param name="value">Value to store</param>
        /// <param name="destObject">Destination object</param>
        public static void SetProperty(this PropertyInfo info, object value, object destObject)
        {
            // Null values are never written, so a null source property leaves the destination
            // value as it is. The name is matched as described in getPropertyInfoIgnoreCase.
            if (value != null && getPropertyInfoIgnoreCase(info.Name, destObject, out PropertyInfo write))
            {
                if (!write.CanWrite)
                {
                    return;
                }
                // Only identical types, int to int?, double to int, int to double and anything to
                // string are converted; any other type pairing is skipped without a message.
                if (write.PropertyType == info.PropertyType)
                {
                    if (value != null)
                        write.SetValue(destObject, value);
                }
                else if (write.PropertyType == typeof(int?) && info.PropertyType == typeof(int))
                {
                    if (value != null)
                        write.SetValue(destObject, value);
                }
                else if (write.PropertyType == typeof(int) && info.PropertyType == typeof(double))
                {
                    if (value != null)
                        write.SetValue(destObject, (int)Math.Round((double)value));
                }
                else if (write.PropertyType == typeof(double) && info.PropertyType == typeof(int))
                {
                    if (value != null)
                        write.SetValue(destObject, (double)(int)value);
                }
                else if (write.PropertyType == typeof(string))
                {
                    if (value != null)
                        write.SetValue(destObject, value.ToString());
                }
            }
        }

        /// <summary>
        /// Casts a list of variables to a given source type
        /// </summary>
        /// <param name="vars">Variables</param>
        /// <param name="obj">Object to cast to</param>
        public static void CastProperties(List<SydevanVar> vars, object obj)
        {
            if (obj == null || vars == null)
            {
                return;
            }
            // Only variables whose name matches a public property exactly, including case, are
            // looked at.
            IEnumerable<string> properties = GetProperties(obj).Select(x => x.Name);
            foreach (SydevanVar? sydevanVarProp in vars.Where(x => properties.Contains(x.Name)))
            {
                // The property cache is shared by type across threads; the first lookup for a type
                // fills it with all of that type's public properties.
                if (!cachingTypes.GetOrAdd(obj.GetType(), new ConcurrentDictionary<string, PropertyInfo>(obj.GetType().GetProperties().ToDictionary(kv => kv.Name, kv => kv)))
                    .TryGetValue(sydevanVarProp.Name, out PropertyInfo prop))
                {
                    //Fail silently
                    Log.Warning($"Unable to get property with name {sydevanVarProp.Name} of {obj.GetType().Name}");
                }

                // Double values go through SydevanTryParse and int values through the
                // culture-dependent int.TryParse; a value that fails to parse leaves the property
                // unchanged.
                if (prop.PropertyType == typeof(double))
                {
                    double temp = 0;
                    if (SydevanTryParse(sydevanVarProp.Value, ref temp))
                        prop.SetValue(obj, temp);
                }
                else if (prop.PropertyType == typeof(int))
                {
                    if (int.TryParse(sydevanVarProp.Value, out int temp))
                        prop.SetValue(obj, temp);
                }
                else if (prop.PropertyType == typeof(string))
                {
                    prop.SetValue(obj, sydevanVarProp.Value);
                }
                else
                {
                    //Fail silently
                    Log.Warning($"Unable to write to {sydevanVarProp.Name} because inaccessible type");
                }
            }
        }

        /// <summary>
        /// Adds a list of items to an observable collection
        /// </summary>
        /// <typeparam name="T">Collection type</typeparam>
        /// <param name="current">Collection</param>
        /// <param name="values">list to add</param>
        public static void AddRange<T>(this ObservableCollection<T> current, IEnumerable<T> values)
        {
            if (current == null || values == null)
            {

            }
            else
            {
                // A null collection or null values make this a no-op.
                values?.ToList()?.ForEach(x => current.Add(x));
            }
        }

        /// <summary>
        /// Maps an object containing allowable property types to another object with the same properties name.
        /// Any property of type that exists in input will be copied to an equivalent named
        /// property in output if it exists in output, otherwise is omitted.
        /// Allowabled types are <see cref="string"/>, <see cref="int"/>, <see cref="double"/>, <see cref="bool"/>
        /// and <see cref="Tool"/>
        /// </summary>
        /// <param name="input">input object to copy properties from</param>
        /// <param name="output">output object to copy properties to</param>
        public static void MapToObject(object input, object output)
        {
            if (input == null || output == null)
            {
                return;
            }
            Type[] allowedTypes = new Type[]
            {
                typeof(string),
                typeof(int),
                typeof(double),
                typeof(bool),
                typeof(Tool)
            };
            List<PropertyInfo> source = GetProperties(input);
            // Only readable properties of the listed types, or nullable forms of them, are copied;
            // the destination still needs a writable property with a compatible type.
            foreach (PropertyInfo? info in source.Where(x => x.CanRead && (allowedTypes.Contains(x.PropertyType)
                                                                        || (Nullable.GetUnderlyingType(x.PropertyType) != null
                                                                           && allowedTypes.Contains(Nullable.GetUnderlyingType(x.PropertyType))))))
            {
                info.SetProperty(info.GetValue(input), output);
            }
        }
        // Get all the properties from the cache first.
        private static List<PropertyInfo> GetProperties(object input)
        {
            // The cached set lists all public properties of the type, including inherited ones.
            return cachingTypes.GetOrAdd(input.GetType(), new ConcurrentDictionary<string, PropertyInfo>(input.GetType().GetProperties().ToDictionary(kv => kv.Name, kv => kv))).Values.ToList();
        }

        /// <summary>
        /// Assign input properties to output without type matching.
        /// Any property exists in input will be copied to an equivalent named
        /// property in output if it exists in output, otherwise is omitted.
        /// Allowabled types are <see cref="string"/>, <see cref="int"/>, <see cref="double"/>, <see cref="bool"/>
        /// and <see cref="Tool"/>
        /// </summary>
        /// <param name="input">input object to copy properties from</param>
        /// <param name="output">output object to copy properties to</param>
        public static void MapToObjectAll(object input, object output)
        {
            if (input == null || output == null)
            {
                return;
            }
            List<PropertyInfo> source = GetProperties(input);
            // Unlike MapToObject, any readable and writable property is offered, but SetProperty
            // still skips type pairs it cannot convert.
            foreach (PropertyInfo? info in source.Where(x => x.CanWrite && x.CanRead))
            {
                info.SetProperty(info.GetValue(input), output);
            }
        }

        /// <summary>
        /// Converts a list of strings to a list of doubles, if any fails the items returns null
        /// </summary>
        /// <param name="valid"></param>
        /// <param name="strings"></param>
        /// <returns></returns>
        public static List<double> GetDoubles(out bool valid, params string[] strings)
        {
            valid = false;
            // Parsing follows the current thread culture; with en-GB set, "1,5" does not parse as
            // one and a half.
            IEnumerable<double?> temp = strings?.Select(x => double.TryParse(x, out double result) ? result : (double?)null);
            // A null array or any unparseable entry makes the whole result null with valid set to
            // false.
            valid = temp is { } doubles && doubles.All(x => x is not null);
            if (!valid)
            {
                return null;
            }

            // An empty list of strings counts as valid and yields an empty list.
            return temp.Cast<double>().ToList();
        }

        /// <summary>
        /// Gets PropertyInfo ignoring case and taking non-sydevan variables into account
        /// </summary>
        /// <param name="name">Name of property</param>
        /// <param name="baseObject">Object to examine</param>
        /// <param name="solution">PropertyInfo</param>
        /// <returns>Found true false</returns>
        private static bool getPropertyInfoIgnoreCase(string name, object baseObject, out PropertyInfo solution)
        {
            // An exact-case match is tried first; a case-insensitive search follows, and if
            // several names differ only in case, whichever the cache returns first is used.
            solution = baseObject.GetType().GetProperty(name);
            if (solution != null)
            {
                return true;
            }
            solution = GetProperties(baseObject).FirstOrDefault(x => x.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));
            if (solution == null)
            {
                // The two fixed names META and PARAM map onto alternate property names when
                // nothing matches directly.
                if ("META".Equals(name))
                {
                    solution = baseObject.GetType().GetProperty("PartDrawMeta");
                }
                else if ("PARAM".Equals(name))
                {
                    solution = baseObject.GetType().GetProperty("PartDrawParam");
                }
                return solution != null;
            }
            return true;
        }

        /// <summary>
        /// Get leafes for the object
        /// </summary>
        /// <typeparam name="T">generic type</typeparam>
        /// <param name="source">generic item</param>
        /// <param name="getChildren">function pointer for getting child items</param>
        /// <returns>Collections of leafs if child item collection is null</returns>
        public static IEnumerable<T> GetLeafs<T>(this T source, Func<T, IEnumerable<T>> getChildren)
        {
            // An item counts as a leaf when its children are null or empty. The children function
            // runs twice for each inner node, so it has to give the same result both times.
            if (getChildren.Invoke(source) is not { } children || !children.Any())
                yield return source;
            else foreach (var child in getChildren.Invoke(source))
            {
                foreach (var subParent in GetLeafs(child, getChildren))
                    yield return subParent;
            }
        }

        /// <summary>
        /// Sort XML document
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static XDocument Sort(this XDocument file)
        {
            // The declaration and top-level non-element nodes such as comments come first,
            // followed by the sorted root.
            return new XDocument(
                file.Declaration,
                file.Nodes().Where(child => child.NodeType != XmlNodeType.Element),
                Sort(file.Root));
        }

        private static XElement Sort(XElement element)
        {
            // Child elements whose text is empty or whitespace are dropped, even when they carry
            // attributes or nested elements. The rest are ordered by full name, namespace
            // included. OrderBy is stable, so siblings with the same name keep their order.
            return new XElement(element.Name,
                element.Attributes(),
                element.Nodes().Where(child => child.NodeType != XmlNodeType.Element),
                element.Elements()
                    .Where(child => !child.IsEmpty && !string.IsNullOrWhiteSpace(child.Value))
                    .OrderBy(child => child.Name.ToString())
                    .Select(child => Sort(child)));
        }

        /// <summary>
        /// Build a directory path from two parts
        /// </summary>
        /// <param name="dir">Child or full path in the case of absolute path</param>
        /// <param name="baseDir">Base directory</param>
        /// <returns>One directory path</returns>
        public static string BuidDirectoryPath(string dir, string baseDir)
        {
            if (string.IsNullOrWhiteSpace(dir))
            {
                // An empty or whitespace child falls back to the base directory, and a rooted
                // child replaces it completely.
                return baseDir;
            }
            else if (Path.IsPathRooted(dir))
            {
                return dir;
            }
            else
            {
                return Path.Combine(baseDir, dir);
            }
        }

        /// <summary>
        /// Checks if a string is a one word
        /// </summary>
        /// <param name="input">Input string</param>
        /// <returns>A single string and Underscore</returns>
        public static bool IsSingleWord(this string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return false;
            }
            // Letters, digits and underscores only, so "tool_1" passes and "tool 1" fails.
            return !input.Any(x => !char.IsLetter(x) && !char.IsDigit(x) && '_' != x);
        }

        /// <summary>
        /// Checks weather the first character of string is a digit or not
        /// </summary>
        /// <param name="input">Input string</param>
        /// <returns>Whether string starts with digit or not</returns>
        public static bool FirstCharIsDigit(this string? input)
        {
            // An empty separator set trims whitespace, so leading spaces are ignored before the
            // first character is checked.
            input = input?.TrimStart(new char[] { });
            if (string.IsNullOrWhiteSpace(input) || input.Length < 1)
            {
                return false;
            }
            return char.IsDigit(input[0]);
        }

        /// <summary>
        /// Checks that a string is a sentence
        /// </summary>
        /// <param name="input">Input string</param>
        /// <returns>Whether or not</returns>
        public static bool IsASentence(this string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return false;
            }
            // Like IsSingleWord but also allows whitespace, so "cut depth 2" passes.
            return !input.Any(x => !char.IsLetterOrDigit(x) && !char.IsWhiteSpace(x) && '_' != x);
        }

        /// <summary>
        /// Shallow clone a an object to dynamic object
        /// </summary>
        /// <param name="original">original source</param>
        /// <returns>Dynamic expando object clone</returns>
        public static ExpandoObject ShallowClone(this IDictionary<string, object> original)
        {
            ExpandoObject expando = new ExpandoObject();
            var _dict = (IDictionary<string, object>)expando;

            foreach (var kvp in original)
            {
                // Values are copied by reference, so nested objects are shared with the original
                // dictionary.
                _dict[kvp.Key] = kvp.Value;
            }
            return expando;

        }

        /// <summary>
        /// Format elapsed time in stop watch to readable format
        /// </summary>
        /// <param name="stopwatch">source watch</param>
        /// <param name="resest">reset watch or not</param>
        /// <returns>elapsed time milliseconds to seconds</returns>
        public static string FormatElapsedTime(this System.Diagnostics.Stopwatch stopwatch, bool resest = false)
        {
            // Values are read before any restart, so the result shows the time up to this call.
            long milliseconds = stopwatch.ElapsedMilliseconds;
            long hours = milliseconds / (1000 * 60 * 60);
            milliseconds %= (1000 * 60 * 60);
            long minutes = milliseconds / (1000 * 60);
            milliseconds %= (1000 * 60);
            long seconds = milliseconds / (1000);
            milliseconds %= 1000;
            if (resest)
            {
                stopwatch.Restart();
            }
            var text = new System.Text.StringBuilder();
            if (hours > 0)
            {
                text.Append(string.Format("{0} hours, ", hours));
            }
            if (minutes > 0)
            {
                text.Append(string.Format("{0} minutes, ", minutes));
            }
            if (seconds > 0)
            {
                text.Append(string.Format("{0} seconds, ", seconds));
            }
            // Milliseconds always appear when there are no whole seconds, so a zero reading gives
            // "0 milliseconds, " instead of an empty string. Every part ends in ", ", including
            // the last.
            if (milliseconds > 0 || seconds <= 0)
            {
                text.Append(string.Format("{0} milliseconds, ", milliseconds));
            }
            return text.ToString();
        }

        /// <summary>
        /// convert a collection of strings to a single one
        /// </summary>
        /// <param name="lines">input strings</param>
        public static string BuildTextFromLines(this IEnumerable<string> lines, LineBreak lineBreak)
        {
            // CorrectLineBreaks already returns one string, which Join treats as a sequence of
            // characters, putting a newline between every character.
            return string.Join(Environment.NewLine, lines?.CorrectLineBreaks(lineBreak));
        }

        /// <summary>
        /// Converts a collection of string to condition for single field name
        /// </summary>
        /// <param name="logicalOperator">logical operator</param>
        /// <param name="fieldName">field name</param>
        /// <param name="names">collection of string</param>
        public static string ConditionBuilder(string logicalOperator, string fieldName, IEnumerable<string> names)
        {
            string safeField = fieldName?.Replace("]", "]]");
            // Blank names are dropped. Quotes in values are doubled and closing brackets in the
            // field name are doubled, so O'Neil gives [Name] = 'O''Neil'.
            return string.Join($" {logicalOperator} ", names.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => $"[{safeField}] = '{s.Replace("'", "''")}'"));
        }
        /// <summary>
        /// Converts a collection of string to condition for single field name
        /// </summary>
        /// <param name="logicalOperator">logical operator</param>
        /// <param name="fieldName">field name</param>
        /// <param name="names">collection of string</param>
        public static string ConditionBuilder(string logicalOperator, string fieldName, params string[] names)
        {
            return ConditionBuilder(logicalOperator, fieldName, names.Where(s => !string.IsNullOrWhiteSpace(s)));
        }

        /// <summary>
        /// Checks that a file name is legal
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string? CheckIllegalName(string? input)
        {
            //ignore string and double values, we need them to remain as they are intended to be straight up
            if (string.IsNullOrEmpty(input) || input.StartsWith("\"") || double.TryParse(input, out double _))
            {
                return input;
            }

            //if the input is an expression, we cannot return anything but its raw representation
            FileNode node = InputExpression.ProcessNode(input.Trim(), InputExpression.SupportedLanguages.Sydevan, string.Empty, null, true);
            // Called for its effect on the node before raw content is read; if no raw form
            // results, the original input comes back.
            node.GetSydevanString();

            return node.content.raw ?? input;
        }

        /// <summary>
        /// Operation is along the side
        /// </summary>
        /// <param name="side">Operation side</param>
        /// <returns>True: Tool path is along the side, False: Operation is not along the side</returns>
        public static bool IsOnSide(this Side side)
        {
            // Only the four edge sides count; any other side value is not on a side.
            return
                side == Side.TopEdge ||
                side == Side.RightEdge ||
                side == Side.BottomEdge ||
                side == Side.LeftEdge;
        }

        /// <summary>
        /// Operation is a pocket
        /// </summary>
        /// <param name="optype">Operation type</param>
        /// <returns>True: Operation is a pocket, False: Operation is not a pocket</returns>
        public static bool IsPocket(this OperationType optype)
        {
            return optype == OperationType.InternalPocket;
        }
    }
}
