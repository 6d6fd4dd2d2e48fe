/*
 * Writes timestamped, thread-tagged lines to one log file per process, through static state shared
 * by every caller. Nothing is written until Init sets the level, size cap and directory. Init then
 * records the settings and the file version of each loaded module. Each Write filters by level,
 * trims the oldest lines when the file would pass the cap, and appends under a lock, so lines from
 * different threads in this process do not interleave.
 */
namespace NorroVio
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;

    public class Log
    {
        public enum LogLevel
        {
            Off = 0,
            Minimal,
            Default,
            Maximum,
        }

        public static string LogFileName { get { return LogFile; } }

        private static bool _bInitialized = false;
        private static object ProcessLock = new object();
        private static LogLevel CurrentLogLevel = LogLevel.Default;
        private static string LogFile = "";
        /// <summary>
        /// Cap in megabytes; zero or less turns trimming off.
        /// </summary>
        private static int MaxLogSize = 10;

        public static void Init(LogLevel plevel, int pMaxSize, string pDirectory)
        {
            CurrentLogLevel = plevel;
            MaxLogSize = pMaxSize;
            // The file name is the process name plus .log, in the given directory.
            LogFile = Utils.AddBS(pDirectory) + System.Diagnostics.Process.GetCurrentProcess().ProcessName + ".log";
            _bInitialized = true;
            Write("****************************************");
            Write("Logging ENABLED");
            Write(" Log Level: \t{0}({1})", (int)CurrentLogLevel, CurrentLogLevel.ToString());
            Write(" Max Size:  \t{0}", MaxLogSize);
            Write(" Debug File:\t{0}", LogFileName);
            Write("****************************************");

            Write("Modules/File Versions:");
            try
            {
                Process p = Process.GetCurrentProcess();

                foreach (ProcessModule module in p.Modules)
                {
                    try
                    {
                        Write("{0} - {1}", module.FileName, module.FileVersionInfo.FileVersion);
                    }
                    catch (ThreadAbortException tae)
                    {
                        throw tae;
                    }
                    catch (Exception ex)
                    {
                        Write("Error getting process module {0}: {1}", module.FileName, ex.ToString());
                    }
                }
            }
            catch (ThreadAbortException tae)
            {
                throw tae;
            }
            catch (Exception ex)
            {
                Write("Error getting process modules!: {0}", ex.ToString());
            }
            Write("****************************************");
            
        }

        public static void Write(string strData, params object[] args)
        {
            Write(LogLevel.Default, strData, args);
        }

        public static void Write(LogLevel level, string strData, params object[] args)
        {
            // Messages more detailed than the current level are dropped; at Minimal, for example,
            // Default and Maximum messages are skipped.
            if (!_bInitialized || level > CurrentLogLevel)
            {
                return;
            }
            lock (ProcessLock)
            {
                // Row format: local time to the millisecond, the managed thread id in brackets,
                // then the formatted message.
                string row = String.Format("{0} [{1}]: {2}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                    Thread.CurrentThread.ManagedThreadId, String.Format(strData, args));
                
                TruncateFileIfNeeded(row.Length);

                // The file is opened for each write and shared for reading, so others can view the
                // log while it grows.
                using(FileStream fs = File.Open(LogFile, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read))
                {
                    fs.Seek(0, SeekOrigin.End);
                    using(StreamWriter sw = new StreamWriter(fs))
                    {
                        sw.WriteLine(row);
                        sw.Flush();
                    }
                }
            }
        }

        /// <summary>
        /// Drops whole lines from the start until at least iLengthNeeded characters are gone,
        /// copies the rest to a .1 file, and then that file replaces the log. Example: needing 50
        /// characters, with leading lines of 30 and 30, drops both lines. Line lengths leave out
        /// newlines and count characters rather than bytes.
        /// </summary>
        private static void TruncateFileIfNeeded(int iLengthNeeded)
        {
            if (MaxLogSize <= 0)
            {
                return;
            }
            FileInfo fi = new FileInfo(LogFile);
            if (!fi.Exists || fi.Length + iLengthNeeded <= MaxLogSize * 1024 * 1024)
            {
                return;
            }
            string tempFile = LogFile + ".1";
            using(var r = File.OpenText(LogFile))
            {
                using (var w = File.CreateText(tempFile))
                {
                    int iCharsTruncated = 0;
                    string line;
                    while ((line = r.ReadLine()) != null)
                    {
                        if (iCharsTruncated >= iLengthNeeded)
                        {
                            w.WriteLine(line);
                        }
                        else
                        {
                            iCharsTruncated += line.Length;
                        }
                    }
                    w.Flush();
                }
            }
            File.Copy(tempFile, LogFile, true);
            File.Delete(tempFile);
        }
    }
}
