/*
 * Shared helpers for the app: an Image subclass that only declares bindable ImageList, Loop and
 * Animate properties, string-keyed dictionary and list type aliases, static parsing, JSON and
 * logging utilities, and a one-shot delayed callback built on a cancellation token source. The
 * helpers hold no shared state, and the timer needs no call after construction except an optional
 * Dispose to stop it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

using Xamarin.Forms;

namespace RalsaRio
{
    public class AnimatedImage : Image
    {
        /// <summary>
        /// Defaults to null and binds TwoWay by default, so a value set through the property flows
        /// back to a bound source; nothing in this class reads the string-to-int entries.
        /// </summary>
        public static readonly BindableProperty ImageListProperty =
          BindableProperty.Create(propertyName: "ImageList",
            returnType: typeof(Dictionary<string, int>),
            declaringType: typeof(AnimatedImage),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            validateValue: null, propertyChanged: null, propertyChanging: null, coerceValue: null, defaultValueCreator: null);

        /// <summary>
        /// Loop and Animate both default to false and bind OneWay; this class only stores them,
        /// with no code here acting on them.
        /// </summary>
        public static readonly BindableProperty LoopProperty =
BindableProperty.Create(propertyName: "Loop",
          returnType: typeof(bool),
          declaringType: typeof(AnimatedImage),
          defaultValue: false,
          defaultBindingMode: BindingMode.OneWay,
          validateValue: null, propertyChanged: null, propertyChanging: null, coerceValue: null, defaultValueCreator: null);

        public static readonly BindableProperty AnimateProperty =
         BindableProperty.Create(propertyName: "Animate",
           returnType: typeof(bool),
           declaringType: typeof(AnimatedImage),
           defaultValue: false,
           defaultBindingMode: BindingMode.OneWay,
           validateValue: null, propertyChanged: null, propertyChanging: null, coerceValue: null, defaultValueCreator: null);

        public Dictionary<string, int> ImageList
        {
            get
            {
              return (Dictionary<string, int>)GetValue(ImageListProperty);
            }
            set
            {

                SetValue(ImageListProperty, value);
            }
        }

        public bool Animate
        {
            get
            {
                return (bool)GetValue(AnimateProperty);
            }
            set
            {
                SetValue(AnimateProperty, value);
            }
        }

        public bool Loop
        {
            get
            {
                return (bool)GetValue(LoopProperty);
            }
            set
            {
                SetValue(LoopProperty, value);
            }
        }
    }
}

namespace RalsaRio
{
    public class HDic : Dictionary<string, string>
    {
    }

    public class HArr : List<string>
    {

    }
}


namespace RalsaRio
{
    internal class HCommon
    {
        /// <summary>
        /// Commas are stripped first, so "1,234" becomes "1234" and returns 1234; any text
        /// Int32.Parse rejects, such as "abc", "3.5" or "3,000,000,000" (above Int32.MaxValue), is
        /// swallowed and yields 0; str must not be null because Replace runs outside the try.
        /// </summary>
        public static int Str2Int(string str)
        {
            string tmp = str.Replace(",", "");

            int i = 0;
            try
            {
                i = Int32.Parse(tmp);

            }
            catch { }

            return i;
        }

        /// <summary>
        /// Unlike Str2Int, this lets JObject.Parse throw when the text is not a JSON object.
        /// </summary>
        public static JObject Json(string data)
        {
            return JObject.Parse(data);
        }
        public static string JsonEncode(object data)
        {
            return JsonConvert.SerializeObject(data);
        }

        public static void Log(object data)
        {
        }
        public static void Log(string data)
        {

        }

        public static void Log<T>(List<T> collection)
        {
            Log(collection, "\t");
        }
        /// <summary>
        /// Each element's ToString result goes to Log(string) one at a time, so a null element
        /// throws.
        /// </summary>
        public static void Log<T>(List<T> collection, string delimiter)
        {
            var count = collection.Count;
            for (var index = 0; index < count; index++)
            {
                Log(collection[index].ToString());
            }
        }

        public static void Log<T>(ObservableCollection<T> collection)
        {
            Log(collection, "\t");
        }
        public static void Log<T>(ObservableCollection<T> collection, string delimiter)
        {
            var count = collection.Count;
            for (var index = 0; index < count; index++)
            {
                Log(collection[index].ToString());
            }
        }
    }


    /// <summary>
    /// Runs the callback once, with state, after dueTime milliseconds, using this source's own
    /// Token for the delay; the continuation only runs if the delay completed, so a cancelled delay
    /// skips the callback.
    /// </summary>
    internal sealed class Timer : System.Threading.CancellationTokenSource, IDisposable
    {
        internal Timer(TimerCallback callback, object state, int dueTime, int period)
        {
            System.Threading.Tasks.Task.Delay(dueTime, Token)
                .ContinueWith(
                    (t, s) =>
                    {
                        var tuple = (Tuple<TimerCallback, object>)s;
                        tuple.Item1(tuple.Item2);
                    },
                    Tuple.Create(callback, state), System.Threading.CancellationToken.None,
                    System.Threading.Tasks.TaskContinuationOptions.OnlyOnRanToCompletion | System.Threading.Tasks.TaskContinuationOptions.ExecuteSynchronously,
                    System.Threading.Tasks.TaskScheduler.Default);
        }

        /// <summary>
        /// Hides the base Dispose and only cancels, so disposing before dueTime elapses stops the
        /// callback, while disposing afterwards has no effect on a callback already run.
        /// </summary>
        public new void Dispose()
        {
            Cancel();
        }
    }
}
