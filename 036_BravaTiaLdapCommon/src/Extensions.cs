using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.LdapModels;
using Newtonsoft.Json;
using Novell.Directory.Ldap;

namespace BravaTia.Ldap.Common
{
    public static class Extensions
    {
        private static readonly string[] GroupObjectClasses = { "group", "groupOfNames", "groupOfUniqueNames" };

        public static bool EqualsIgnoringCase(this string value, string other)
        {
            return string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Awaits the selector for one item after the other, keeping the order.</summary>
        public static async Task<List<TResult>> SelectAsync<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, Task<TResult>> selector)
        {
            var result = new List<TResult>();
            foreach (var item in source)
            {
                result.Add(await selector(item));
            }

            return result;
        }

        public static void Each<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action) => Each(source, action);

        /// <summary>A copy made through JSON, so nothing is shared with the original.</summary>
        public static T DeepCloneEx<T>(this object obj)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(obj,
                new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }));
        }

        public static T DeepClone<T>(this T obj) => obj.DeepCloneEx<T>();

        /// <summary>Arrays of size items, the last one shorter.</summary>
        public static IEnumerable<T[]> Split<T>(this T[] array, int size) => array.Chunk(size);

        /// <summary>Groups of size items, the last one shorter: 7 items at 3 give 3, 3 and 1.</summary>
        public static IEnumerable<IEnumerable<T>> Batch<T>(this IEnumerable<T> source, int size) => source.Chunk(size);

        public static ILdapAttribute GetValueOrDefault(this IDictionary<string, ILdapAttribute> attributes, string name, ILdapAttribute defaultValue)
        {
            return attributes.TryGetValue(name, out var value) ? value : defaultValue;
        }

        /// <summary>Logs the start and the end of the operation with its duration and, if given, its result.</summary>
        public static T LogOperation<T>(this NLog.ILogger logger, Func<T> operation, string operationName, Func<T, string> getResult = null)
        {
            logger.Debug($"{operationName} started");
            var watch = Stopwatch.StartNew();
            var result = operation();
            logger.Debug($"{operationName} finished in {watch.ElapsedMilliseconds} ms" + (getResult != null ? $", {getResult(result)}" : ""));
            return result;
        }

        public static async Task LogAsyncOperation(this NLog.ILogger logger, Func<Task> operation, string operationName)
        {
            logger.Debug($"{operationName} started");
            var watch = Stopwatch.StartNew();
            await operation();
            logger.Debug($"{operationName} finished in {watch.ElapsedMilliseconds} ms");
        }

        /// <summary>
        /// The value of a property, or of a dotted path of properties such as "name.givenName",
        /// found ignoring case; texts and numbers as they are, other values as JSON.
        /// </summary>
        public static ILdapAttribute GetCompositePropertyAttribute<T>(this T obj, string propertyPath)
        {
            object value = obj;
            foreach (var name in propertyPath.Split('.'))
            {
                value = value?.GetType()
                    .GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)?
                    .GetValue(value);
            }

            var text = value is null or IConvertible
                ? Convert.ToString(value, CultureInfo.InvariantCulture)
                : JsonConvert.SerializeObject(value);
            return new AzureLdapAttribute(text);
        }

        public static bool IsGroup(this LdapEntry entry)
        {
            var objectClasses = entry.GetAttribute("objectClass")?.StringValueArray ?? Array.Empty<string>();
            return objectClasses.Any(c => GroupObjectClasses.Contains(c, StringComparer.OrdinalIgnoreCase));
        }

        public static IEnumerable<string> GetParentsDn(this string distinguishedName)
        {
            return DistinguishedName.GetParentsDn(distinguishedName);
        }
    }
}
