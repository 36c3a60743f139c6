using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

namespace SolnoLix.Core.Extensions
{
    /// <summary>
    /// Extensions for <see cref="Object"/>.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// Clones the specified target.
        /// </summary>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <param name="target">The target.</param>
        /// <returns>A clone of the target.</returns>
        public static TValue Clone<TValue>(this TValue target)
        {
            // Boxing lets one null test serve every TValue. A non-nullable value type never takes
            // the early return.
            object source = target;

            if (source == null)
                return default(TValue);

            // This makes a deep copy by a serialization round trip, so every object in the graph
            // must be serializable or Serialize throws.
            BinaryFormatter binaryFormatter = new BinaryFormatter();

            using (MemoryStream memoryStream = new MemoryStream())
            {
                binaryFormatter.Serialize(memoryStream, source);
                // The stream is rewound so Deserialize starts at the first byte that was just
                // written.
                memoryStream.Seek(0, SeekOrigin.Begin);

                return (TValue)binaryFormatter.Deserialize(memoryStream);
            }
        }

        /// <summary>
        /// Determines whether this instance is contained in the specified enumerable.
        /// </summary>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <param name="obj">The object.</param>
        /// <param name="enumerable">The enumerable to check.</param>
        /// <returns><c>true</c> if this instance is contained in the specified enumerable; otherwise, <c>false</c>.</returns>
        public static bool IsIn<TValue>(this TValue obj, params TValue[] enumerable)
        {
            // Uses the default equality comparer. With no extra arguments the array is empty, so
            // the result is false.
            return enumerable.Contains(obj);
        }

        /// <summary>
        /// Method which returns either the value of the object or null
        /// if the object is also null (as opposed to a non-existent reference).
        /// </summary>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <typeparam name="TOutput">The type of the output.</typeparam>
        /// <param name="obj">The object.</param>
        /// <param name="callback">The callback.</param>
        /// <returns>The result of the callback, or null.</returns>
        public static TOutput ValueOrNull<TValue, TOutput>(this TValue obj, Func<TValue, TOutput> callback)
            where TValue : class
            where TOutput : class
        {
            // The callback runs only for a non-null obj. Given the class constraint,
            // default(TOutput) is null.
            if (obj != null)
                return callback(obj);
            else
                return default(TOutput);
        }

        /// <summary>
        /// Method which returns either the value of the object or its default value
        /// if the object is also null (as opposed to a non-existent reference).
        /// </summary>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <typeparam name="TOutput">The type of the output.</typeparam>
        /// <param name="obj">The object.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The result of the callback, or the supplied default value.</returns>
        public static TOutput ValueOrDefault<TValue, TOutput>(this TValue obj, Func<TValue, TOutput> callback, TOutput defaultValue)
            where TValue : class
            where TOutput : class
        {
            // defaultValue is used only when obj is null, so a callback that returns null still
            // yields null.
            if (obj != null)
                return callback(obj);
            else
                return defaultValue;
        }

        /// <summary>
        /// Provides a concise way to perform an operation on this value if it is not null.
        /// </summary>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <param name="obj">The object.</param>
        /// <param name="action">The action.</param>
        /// <returns>The default value of the object if it is null; otherwise the object.</returns>
        public static TValue DoAction<TValue>(this TValue obj, Action<TValue> action)
        {
            // A null input skips the action and returns default. Otherwise the same instance comes
            // back, which lets calls be chained.
            if (obj == null)
                return default(TValue);

            action(obj);

            return obj;
        }
    }
}
