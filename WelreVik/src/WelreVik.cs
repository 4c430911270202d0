/*
 * Provides a scope-tracing logger that appends timestamped, per-thread-indented lines to a file in
 * the Pictures library, plus a small DataContract serializer used for its options. Setting logFile
 * names the files and turns logging on only when the .log file already exists. It also reads the
 * .opts.xml switches and rewrites that file when it can't be parsed. Every write method builds a
 * line, enqueues it under queuelock and calls WriteLine, which lets one thread at a time drain the
 * whole queue onto the end of the file. A Logging instance marks a scope: construction writes an
 * entry line and raises its thread's indent, and Dispose writes the matching exit line and lowers
 * it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;

namespace WelreVik
{
    /// <summary>
    /// The level of a message written with Logging.LogMessage.
    /// </summary>
    public enum LogLevels
    {
        PROBLEM
    }

    /// <summary>
    /// Converts an object of type T to and from DataContractSerializer XML bytes, held entirely in
    /// memory.
    /// </summary>
    public class DataSerializer<T>
    {
        /// <summary>
        /// The returned array is the whole XML document that WriteObject produced.
        /// </summary>
        public static byte[] Serialize(T obj)
        {
            var serializer = new DataContractSerializer(typeof(T));
            using (MemoryStream os = new MemoryStream())
            {
                serializer.WriteObject(os, obj);
                return os.ToArray();
            }
        }

        public static T Deserialize(byte[] val)
        {
            // The bytes are copied into a fresh stream, so the caller's array is only read.
            using (MemoryStream ms = new MemoryStream())
            {
                ms.Write(val, 0, val.Length);
                // Writing leaves the position at the end; without rewinding, ReadObject would find
                // no data.
                ms.Seek(0, SeekOrigin.Begin);

                var serializer = new DataContractSerializer(typeof(T));
                // Malformed bytes make ReadObject throw; a null result is turned into an
                // InvalidCastException, so callers never receive null from this method.
                var obj = serializer.ReadObject(ms);
                if (obj != null)
                    return (T)obj;
                throw new InvalidCastException("Fail to deserialize data");
            }
        }
    }

    public class Logging : IDisposable
    {
        /// <summary>
        /// Options read from the .opts.xml file; DataMember lets the serializer fill the private
        /// setter.
        /// </summary>
        [DataContract(Name = "LogSwitches")]
        private class LogSwitches
        {
            [DataMember]
            public bool HttpLoggingEnabled { get; private set; }

            public LogSwitches()
            {
                // HTTP headers and bodies stay out of the log unless the options file sets this to
                // true.
                HttpLoggingEnabled = false;
            }
        }

        /// <summary>
        /// Decides IsLoggingEnabled_ from the current logFile_ and loads switches_. Every exception
        /// is swallowed, so a failure here leaves logging as far as it got rather than surfacing to
        /// the setter.
        /// </summary>
        static async Task CheckLoggingEnabled()
        {
            try
            {
                // Starts disabled, so an empty name or a missing .log file leaves logging off.
                IsLoggingEnabled_ = false;
                if (string.IsNullOrEmpty(logFile_))
                    return;

                // GetFileAsync throws when the file is missing, and the outer catch then leaves
                // logging disabled. This code never creates the .log file, so logging stays off
                // until it exists.
                StorageFile logOptionsFile = await KnownFolders.PicturesLibrary.GetFileAsync(MainLogFile);
                if (logOptionsFile != null)
                {
                    // Logging is switched on before the options are read, so a broken options file
                    // doesn't turn it off.
                    IsLoggingEnabled_ = true;
                    try
                    {
                        // OpenIfExists creates an empty options file when none exists.
                        StorageFile logStorageFile = await KnownFolders.PicturesLibrary.CreateFileAsync(LogOptionsFile, CreationCollisionOption.OpenIfExists);
                        if (logStorageFile != null)
                        {
                            using (var stream = await logStorageFile.OpenAsync(FileAccessMode.ReadWrite))
                            {
                                stream.Seek(0);
                                DataReader dataReader = new DataReader(stream);
                                // The whole file is loaded into the reader at once, so ReadBytes
                                // below can fill a buffer of the stream's full size.
                                await dataReader.LoadAsync((uint)stream.Size);

                                bool validOptions = false;
                                try
                                {
                                    byte[] options = new byte[stream.Size];
                                    dataReader.ReadBytes(options);
                                    switches_ = DataSerializer<LogSwitches>.Deserialize(options);
                                    validOptions = true;
                                }
                                catch (Exception)
                                {
                                    validOptions = false;
                                }
                                // Example: on a first run the options file is new and empty,
                                // deserializing zero bytes fails, and the file is filled with the
                                // current switches_, which by default has HttpLoggingEnabled
                                // false.
                                if (!validOptions)
                                {
                                    // The file is emptied first, so no bytes of the invalid
                                    // content stay beyond the length of the new XML.
                                    stream.Seek(0);
                                    stream.Size = 0;
                                    DataWriter dataWriter = new DataWriter(stream);
                                    dataWriter.WriteBytes(DataSerializer<LogSwitches>.Serialize(switches_));
                                    await dataWriter.StoreAsync();
                                }
                            }
                        }
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Log and options names share the logFile_ prefix, so changing logFile_ moves both.
        /// </summary>
        private static string MainLogFile
        {
            get { return logFile_ + ".log"; }
        }

        private static string LogOptionsFile
        {
            get { return logFile_ + ".opts.xml"; }
        }

        public static string logFile
        {
            set
            {
                logFile_ = value;
                // The setter blocks for up to five seconds; if the check takes longer, the setter
                // returns and the check keeps running, so IsLoggingEnabled_ may change afterwards.
                CheckLoggingEnabled().Wait(TimeSpan.FromSeconds(5));
            }
        }

        private static string FormatLogHeader()
        {
            var dt = DateTime.Now;
            // Produces day, abbreviated month, two-digit year and 12-hour time to ten-thousandths
            // of a second with AM/PM, then the managed thread id in parentheses, each part
            // followed by a tab.
            return dt.ToString("dd-MMM-yy hh:mm:ss.ffff tt") + "\t(" + Environment.CurrentManagedThreadId + ")\t";
        }

        /// <summary>
        /// Returns one tab per level: 3 gives three tabs, while zero or a negative count gives an
        /// empty string.
        /// </summary>
        protected static string FormatIndent(int ind)
        {
            string indent = "";
            while (ind-- > 0)
                indent += "\t";
            return indent;
        }

        public static void Write(string format, params object[] args)
        {
            if (IsLoggingEnabled_)
            {
                // The indent is the calling thread's current depth, so messages written inside a
                // scope line up under its entry line.
                String message = FormatLogHeader() + FormatIndent(indent[Environment.CurrentManagedThreadId]) + "  " + System.String.Format(format, args) + "\r\n";
                lock (queuelock)
                {
                    logQueue.Enqueue(message);
                }
                WriteLine();
            }
        }

        public static void WriteHttpRequest(String method, String location)
        {
            if (IsLoggingEnabled_)
            {
                String message = FormatLogHeader() + FormatIndent(indent[Environment.CurrentManagedThreadId]) + "  HTTP " + method + " " + location + "\r\n";
                lock (queuelock)
                {
                    logQueue.Enqueue(message);
                }
                WriteLine();
            }
        }

        public static void WriteHttpResponse(String status, String headers)
        {
            if (IsLoggingEnabled_)
            {
                String message = FormatLogHeader() + FormatIndent(indent[Environment.CurrentManagedThreadId]) + "  Status code = " + status + "\r\n";
                // The headers text is appended after the status line's line break as given, with
                // no header or indent of its own.
                if (switches_.HttpLoggingEnabled)
                    message += headers;
                lock (queuelock)
                {
                    logQueue.Enqueue(message);
                }
                WriteLine();
            }
        }

        public static void WriteHttpContent(String content)
        {
            // Body logging also depends on the HTTP switch.
            if (IsLoggingEnabled_ && switches_.HttpLoggingEnabled)
            {
                String message = FormatLogHeader() + FormatIndent(indent[Environment.CurrentManagedThreadId]) + "  " + content + "\r\n";
                lock (queuelock)
                {
                    logQueue.Enqueue(message);
                }
                WriteLine();
            }
        }

        public static void WriteException(Exception e)
        {
            // The stack trace goes on a second line, starting after five spaces.
            Write("(##) {0}: {1}\n     {2}", e.GetType().Name, e.Message, e.StackTrace);
        }

        public static void Flush()
        {
            if (IsLoggingEnabled_)
            {
                bool pending;
                lock (queuelock)
                {
                    pending = logQueue.Count > 0;
                }
                // WriteLine is called after queuelock is released: its drain runs on another
                // thread and takes queuelock itself.
                if (pending)
                {
                    WriteLine();
                }
            }
        }
        /// <summary>
        /// Drains the queue onto the end of the .log file. TryEnter makes a caller return at once
        /// while another thread is draining, so its message stays queued until that drain or a
        /// later call writes it.
        /// </summary>
        protected static void WriteLine()
        {
            if (logFile_ != null && Monitor.TryEnter(writelock))
            {
                try
                {
                    // Each continuation is waited on, so this thread blocks until the bytes are
                    // stored and then releases writelock itself, as Monitor.Exit requires of the
                    // thread that entered.
                    KnownFolders.PicturesLibrary.GetFileAsync(MainLogFile).AsTask().
                        ContinueWith(t =>
                        {
                            try
                            {
                                t.Wait();
                                if (t.Status == TaskStatus.RanToCompletion)
                                {
                                    var logFile = t.Result;
                                    if (logFile == null)
                                    {
                                        return;
                                    }
                                    logFile.OpenAsync(FileAccessMode.ReadWrite).AsTask().
                                        ContinueWith(t2 =>
                                        {
                                            try
                                            {
                                                t2.Wait();
                                                if (t2.Status == TaskStatus.RanToCompletion)
                                                {
                                                    var stream = t2.Result;
                                                    // Seeking to the current size makes the write append
                                                    // rather than overwrite.
                                                    stream.Seek(stream.Size);
                                                    using (DataWriter dw = new DataWriter(stream))
                                                    {
                                                        lock (queuelock)
                                                        {
                                                            // Lines are dequeued before the store; if StoreAsync
                                                            // then fails, the exception is swallowed and those
                                                            // lines are not written.
                                                            while (logQueue.Count > 0)
                                                            {
                                                                var line = logQueue.Dequeue();
                                                                dw.WriteBytes(Encoding.UTF8.GetBytes(line));
                                                            }
                                                        }
                                                        dw.StoreAsync().AsTask().
                                                            ContinueWith(t3 =>
                                                            {
                                                                t3.Wait();
                                                            }).Wait();
                                                    }
                                                }
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }).Wait();
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }).
                        Wait();
                }
                catch (Exception)
                {
                }
                finally
                {
                    Monitor.Exit(writelock);
                }
            }
        }

        /// <summary>
        /// Indent depth this scope started at and the thread it was created on, used again by
        /// Dispose.
        /// </summary>
        private int ind_;
        private int tid_;

        protected void Init(object caller, String method, String format, params Object[] args)
        {
            if (IsLoggingEnabled_)
            {
                tid_ = Environment.CurrentManagedThreadId;
                // The post-increment keeps the depth before entry: the first scope on a thread
                // gets 0 and leaves the thread at 1, so a nested scope gets 1.
                ind_ = indent[tid_]++;
                // line_ keeps a {0} placeholder so the same text can be formatted with "(->)" on
                // entry and "(<-)" on exit; braces of the logged text are doubled for that.
                line_ = "{0}\t";
                line_ += FormatIndent(ind_);
                // Without a caller the line shows only the method name, with no type prefix.
                if (caller != null)
                    line_ += caller.GetType().FullName + ".";
                line_ += (method + "\t" + String.Format(format, args)).Replace("{", "{{").Replace("}", "}}") + "\r\n";
                lock (queuelock)
                {
                    logQueue.Enqueue(FormatLogHeader() + String.Format(line_, "(->)"));
                }
                WriteLine();
            }
        }

        private String line_ = "";

        /// <summary>
        /// CallerMemberName fills method with the calling member's name; because method comes
        /// before args, a third positional argument fills method, so args are reached only when
        /// method is passed or named.
        /// </summary>
        public Logging(object caller, String format, [System.Runtime.CompilerServices.CallerMemberName] String method = null, params Object[] args)
        {
            Init(caller, method, format, args);
        }

        public Logging(object caller, [System.Runtime.CompilerServices.CallerMemberName] String method = null)
        {
            Init(caller, method, "");
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && IsLoggingEnabled_)
            {
                // The count belongs to the constructing thread. If Dispose runs on another thread,
                // that thread is given the same value: built on thread 5 at depth 2, thread 5 goes
                // back to 2 and the disposing thread is set to 2 as well.
                indent[tid_]--;
                int tid = Environment.CurrentManagedThreadId;
                if (tid != tid_)
                {
                    indent[tid] = indent[tid_];
                }
                lock (queuelock)
                {
                    // Reuses line_ from Init, so the exit line matches the entry line except for
                    // the marker.
                    logQueue.Enqueue(FormatLogHeader() + String.Format(line_, "(<-)"));
                }
                WriteLine();
            }
        }

        /// <summary>
        /// Writes a message of this scope with its level, as "PROBLEM: message".
        /// </summary>
        public void LogMessage(String message, LogLevels level)
        {
            // Goes through the static Write, so the indent is the thread's current depth, not this
            // scope's ind_.
            Write("{0}: {1}", level, message);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Shared by all instances; replaced only when the options file deserializes successfully.
        /// </summary>
        private static LogSwitches switches_ = new LogSwitches();
        /// <summary>
        /// Empty until logFile is set, so logging starts disabled.
        /// </summary>
        private static String logFile_ = "";
        private static bool IsLoggingEnabled_;
        /// <summary>
        /// Pending lines from all threads; every access is made under queuelock.
        /// </summary>
        private static readonly Queue<String> logQueue = new Queue<string>();
        private static readonly object queuelock = new object();
        private static readonly object writelock = new object();
        /// <summary>
        /// Per-thread indent depths keyed by managed thread id.
        /// </summary>
        private static readonly IndentHelper indent = new IndentHelper(new Dictionary<int, int>());

        protected class IndentHelper {
            private readonly Dictionary<int,int> ind_;
            public IndentHelper(Dictionary<int,int> ind) {
                ind_ = ind;
            }

            /// <summary>
            /// Reading an unknown id adds it at 0 and returns 0. Each read or write takes the
            /// dictionary's lock on its own, so a ++ is two separate locked steps.
            /// </summary>
            public int this[int id]
            {
                get
                {
                    lock (ind_)
                    {
                        if (!ind_.ContainsKey(id))
                        {
                            ind_.Add(id, 0);
                        }
                        return ind_[id];
                    }
                }
                set
                {
                    lock (ind_)
                    {
                        ind_[id] = value;
                    }
                }
            }
        }

    }
}
