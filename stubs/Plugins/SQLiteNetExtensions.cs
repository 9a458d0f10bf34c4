// Stand-in for the SQLiteNetExtensions and SQLiteNetExtensions.Async packages, which NuGet does not
// serve here. Only the members the app calls. The app has no relationship attributes, so the
// "WithChildren" calls are plain Insert/Update plus the [TextBlob] round trip: each such property is
// stored as JSON in the string property the attribute names, and read back by GetChildrenAsync.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Attributes
{
    /// <summary>
    /// Kept out of the table (an IgnoreAttribute); its JSON lives in the TextProperty column.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class TextBlobAttribute : IgnoreAttribute
    {
        public TextBlobAttribute(string textProperty)
        {
            TextProperty = textProperty;
        }

        public string TextProperty { get; }
    }
}

namespace SQLiteNetExtensions.Extensions
{
    public static class WriteOperations
    {
        public static void InsertWithChildren<T>(this SQLiteConnection conn, T element, bool recursive = false)
        {
            TextBlobs.Write(element);
            conn.Insert(element);
        }

        public static void InsertAllWithChildren(this SQLiteConnection conn, IEnumerable elements, bool recursive = false)
        {
            foreach (var element in elements)
            {
                TextBlobs.Write(element);
                conn.Insert(element);
            }
        }

        public static void UpdateWithChildren<T>(this SQLiteConnection conn, T element)
        {
            TextBlobs.Write(element);
            conn.Update(element);
        }
    }

    internal static class TextBlobs
    {
        public static void Write(object element)
        {
            foreach (var (blob, text) in Properties(element.GetType()))
            {
                var value = blob.GetValue(element);
                text.SetValue(element, value == null ? null : JsonConvert.SerializeObject(value));
            }
        }

        public static void Read(object element)
        {
            foreach (var (blob, text) in Properties(element.GetType()))
            {
                var json = (string)text.GetValue(element);
                blob.SetValue(element, json == null ? null : JsonConvert.DeserializeObject(json, blob.PropertyType));
            }
        }

        private static (PropertyInfo Blob, PropertyInfo Text)[] Properties(Type type)
        {
            return type.GetProperties()
                .Select(p => (Blob: p, Attribute: p.GetCustomAttribute<TextBlobAttribute>()))
                .Where(p => p.Attribute != null)
                .Select(p => (p.Blob, type.GetProperty(p.Attribute.TextProperty)))
                .ToArray();
        }
    }
}

namespace SQLiteNetExtensionsAsync.Extensions
{
    public static class ReadOperations
    {
        /// <summary>
        /// The element's columns are already loaded; this fills its [TextBlob] properties.
        /// </summary>
        public static Task GetChildrenAsync<T>(this SQLiteAsyncConnection conn, T element, bool recursive = false)
        {
            SQLiteNetExtensions.Extensions.TextBlobs.Read(element);
            return Task.CompletedTask;
        }
    }
}
