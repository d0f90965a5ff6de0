using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

namespace MilaRo.Common.Diagnostics
{
    /// <summary>
    /// Writes through System.Diagnostics.Trace, so output goes to every registered listener,
    /// including the log file added by Init and any MemoryTraceListener.
    /// </summary>
    public static class Logger
    {
        public enum LogLevel
        {
            /// <summary>
            /// Lower numbers are more severe. A message is written when its level is less than or
            /// equal to the configured level.
            /// </summary>
            E = 0,
            W = 1, 
            I = 2, 
            D = 3, 
            T = 4, 
        }

        private static LogLevel _level = LogLevel.I;
        private static TextWriterTraceListener twtl;
        private static FileStream fs;

        /// <summary>
        /// Synchronized on the type, so concurrent log lines are never interleaved.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        [DebuggerStepThrough]
        private static void Write(LogLevel level, string category, string format, params object[] args)
        {
            if (_level < level) { return; }

            try
            {
                // With no args, format is written verbatim, so braces in a plain message do not
                // cause a FormatException.
                if (args.Length == 0)
                {
                    Trace.WriteLine(level.ToString() + " - " + Now() + " - " + category + " - " + format);
                }
                else 
                {
                    Trace.WriteLine(level.ToString() + " - " + Now() + " - " + category + " - " + 
                        string.Format(format, args));
                }
            }
            catch (Exception) { }

            return;
        }

        /// <summary>
        /// Always true, since E is the lowest level.
        /// </summary>
        public static bool IsE { get { return _level >= LogLevel.E; } }

        [DebuggerStepThrough]
        public static void E(string category, object value)
        {
            Write(LogLevel.E, category, value == null ? "null" : value.ToString());
        }

        [DebuggerStepThrough]
        public static void E(string category, string format, params object[] args)
        {
            Write(LogLevel.E, category, format, args);
        }

        public static bool IsW { get { return _level >= LogLevel.W; } }

        [DebuggerStepThrough]
        public static void W(string category, object value)
        {
            Write(LogLevel.W, category, value == null ? "null" : value.ToString());
        }

        [DebuggerStepThrough]
        public static void W(string category, string format, params object[] args)
        {
            Write(LogLevel.W, category, format, args);
        }

        public static bool IsI { get { return _level >= LogLevel.I; } }

        [DebuggerStepThrough]
        public static void I(string category, object value)
        {
            Write(LogLevel.I, category, value == null ? "null" : value.ToString());
        }

        [DebuggerStepThrough]
        public static void I(string category, string format, params object[] args)
        {
            Write(LogLevel.I, category, format, args);
        }

        public static bool IsD { get { return _level >= LogLevel.D; } }

        [DebuggerStepThrough]
        public static void D(string category, object value)
        {
            Write(LogLevel.D, category, value == null ? "null" : value.ToString());
        }

        [DebuggerStepThrough]
        public static void D(string category, string format, params object[] args)
        {
            Write(LogLevel.D, category, format, args);
        }

        public static bool IsT { get { return _level >= LogLevel.T; } }

        [DebuggerStepThrough]
        public static void T(string category, object value)
        {
            Write(LogLevel.T, category, value == null ? "null" : value.ToString());
        }

        [DebuggerStepThrough]
        public static void T(string category, string format, params object[] args)
        {
            Write(LogLevel.T, category, format, args);
        }

        /// <summary>
        /// "hh" is a 12-hour clock with no AM/PM marker, so 1 pm and 1 am both print as 01.
        /// </summary>
        private static string Now() { return DateTime.Now.ToString("hh:mm:ss.FFF"); }

        /// <summary>
        /// Should be called once. Each call deletes and recreates the log file and adds another
        /// listener, which would duplicate output.
        /// </summary>
        public static void Init(LogLevel level)
        {
            _level = level;

            string dir = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Evritra");
            // Directory creation sits outside the try, so a failure there propagates out of Init.
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            string strExeName = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().CodeBase);
            string strLogFileName = Path.Combine(dir, strExeName + ".log");

            try
            {
                // The previous run's log is deleted, so the file holds only the current session.
                if (File.Exists(strLogFileName))
                {
                    File.Delete(strLogFileName);
                }
                // FileShare.ReadWrite lets other processes read the log while it is open.
                fs = new FileStream(strLogFileName,
                    FileMode.OpenOrCreate, FileAccess.ReadWrite,
                    FileShare.ReadWrite);
                twtl = new TextWriterTraceListener(fs);
                Trace.Listeners.Add(twtl);
                // AutoFlush applies to all Trace listeners and makes every line reach the file
                // immediately.
                Trace.AutoFlush = true;
            }
            catch (Exception) { }

            I("Logger", "Today is: {0}", DateTime.Today.ToShortDateString());
            I("Logger", "Add Output: {0}", strLogFileName);
            I("Logger", "\r\n");
        }

        public static StackTrace GetStackTrace()
        {
            // Skipping one frame leaves out GetStackTrace itself. GetStackTraceAsString still
            // appears as the top frame.
            return new StackTrace(1, true);
        }

        public static string GetStackTraceAsString()
        {
            StackTrace st = GetStackTrace();
            var sb = new StringBuilder(" @" + Thread.CurrentThread.Name + "\n");
            for (int i = 0; i < st.FrameCount; ++i)
            {
                StackFrame sf = st.GetFrame(i);
                var sbParams = new StringBuilder();
                var mi = sf.GetMethod();
                var pis = mi.GetParameters();
                foreach (var pi in pis)
                {
                    if (sbParams.Length > 0)
                    {
                        sbParams.Append(",");
                    }
                    sbParams.AppendFormat("{0} {1}", pi.ParameterType.Name, pi.Name);
                }
                sb.AppendFormat("{0}.{1}({2}) - {3} ({4})\n",
                    sf.GetMethod().ReflectedType.FullName,
                    sf.GetMethod().Name,
                    sbParams.ToString(),
                    Path.GetFileName(sf.GetFileName()),
                    sf.GetFileLineNumber());

                // Stops after the first frame with no source file, typically framework code, after
                // printing it with a trailing "...".
                if (sf.GetFileName() == null || sf.GetFileName().Length == 0)
                {
                    sb.Append("...");
                    break;
                }
            }
            return sb.ToString();
        }

        private static void UnitTest()
        {
            Trace.TraceError("message");     
            //TraceInformation(String)   Writes an informational message.   
            Trace.TraceInformation("message");     
            //TraceWarning(String)   Writes a warning message.   
            Trace.TraceWarning("Warning");     
            //Fail(String, String)    Emits an error message to the listeners you specify.   
            Trace.Fail("message", "detailMessage");     
            //Assert(Boolean, String)Checks for a condition; if the condition is false, outputs a specified message and displays a message box that shows the call stack.
            Trace.Assert(false, "message");     
            //Write(String)   Writes a message to the trace listeners in the Listeners collection.   
            Trace.Write("message");     
            //Write(String, String)   Writes a category name and a message to the trace listeners in the Listeners collection.   
            Trace.Write("message", "category");     
            //WriteLine(String)   Writes a message to the trace listeners in the Listeners collection.   
            Trace.WriteLine("message");     
            //WriteLine(String, String)   Writes a category name and a message to the trace listeners in the Listeners collection.   
            Trace.WriteLine("message", "category");     
            //WriteIf(Boolean, String)    Writes a message to the trace listeners in the Listeners collection if a condition is true.   
            Trace.WriteIf(true, "message");     
            //WriteIf(Boolean, String, String)    Writes a message to the trace listeners in the Listeners collection if a condition is true.   
            Trace.WriteIf(true, "message", "category");     
            //WriteIf(Boolean, String)   Writes a message to the trace listeners in the Listeners collection if a condition is true.   
            Trace.WriteIf(false, "not message");     
            //WriteIf(Boolean, String, String)   Writes a message to the trace listeners in the Listeners collection if a condition is true.   
            Trace.WriteIf(false, "not message", "category");

            I("CATEGORY1", 123);
            W("CATEGORY2", 123);
            E("Category3", "adfasdf");
            I("CATEGORY4", "{0} - {1}", 123, "abc");
        }
    }
}
