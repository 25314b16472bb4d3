/*
 * Process-wide file logger, created lazily as a double-checked-lock singleton. The constructor
 * reads the level and size limit from the application's current-user registry key, falling back to
 * INFORM and 1 MiB when the key is absent. No path is set until Init or CheckAndFlip runs, so Log
 * writes nothing before then. Each Log call opens the file, appends one timestamped line and
 * closes it under a lock.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Common
{
    public sealed class Logging
    {

        private volatile static Logging _instance;
        private static object _syncRoot = new Object();
        private string _path;
        private int _loglvl;
        private long _fileMaxSize;

        private Logging()
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(Utils.AppHive);
            if (key != null)
            {
                _loglvl = (int)key.GetValue("LoggingLevel", (int)LogOption.INFORM);
                // The registry value is unboxed as int and then widened, so the limit must be
                // stored as a 32-bit value; the default 0x100000 is 1048576 bytes.
                _fileMaxSize = (int)key.GetValue("LogFileSize", (0x100000));
                key.Close();
            }
            else
            {
                _loglvl = (int)LogOption.INFORM;
                _fileMaxSize = 1048576L;
            }
        }

        public static Logging Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                            _instance = new Logging();
                    }
                }
                return _instance;
            }
        }


        public void Init(int lvl, long filesize, string FilePath)
        {
            _path = FilePath;
            _loglvl = lvl;
            _fileMaxSize = filesize;
            CheckAndFlip(FilePath);
        }

        public void  CheckAndFlip(string FilePath)
        {
            FileInfo fileinfo = new FileInfo(FilePath);
            // Rollover happens only here, not on each Log: for example, a 2 MB "app.log" with a 1
            // MB limit becomes "app.log-", replacing any earlier copy, so only one previous file
            // is kept.
            if (fileinfo.Exists && fileinfo.Length > _fileMaxSize)
            {
                string newpath = FilePath + "-";
                if (File.Exists(newpath)) File.Delete(newpath);
                File.Move(FilePath, newpath);
            }
            _path = FilePath;
        }
        public void Log(int lvl, string logtxt)
        {
            lock (this)
            {
                // Smaller levels are more severe: with the level set to 2 (WARNING), levels 1 and
                // 2 are written and 3 (INFORM) is dropped.
                if (lvl > _loglvl || string.IsNullOrEmpty(_path))
                {
                    return;
                }
                using (StreamWriter outputFile = File.AppendText(_path))
                {
                    outputFile.WriteLine("{0:yy/MM/dd HH:mm:ss:ffffff}:{1}", DateTime.Now, logtxt);
                }
            }
        }

        public void Log(int lvl, string message, params object[] arglist)
        {
            // Filtering before String.Format skips formatting for dropped messages; the inner Log
            // checks the level again under its lock.
            if(lvl <= _loglvl)
                Log(lvl, String.Format(message, arglist));
        }

        void Log(int lvl, string logMessage, TextWriter w)
        {
            w.WriteLine("{0:yy/MM/dd HH:mm:ss:ffffff}:{1}", DateTime.Now, logMessage);
            w.Flush();
        }
    }

    /// <summary>Logging levels</summary>
    public enum LogOption
    {
        /// <summary>
        /// A message is written when its level is at most the configured level.
        /// </summary>
        ERROR = 1,
        WARNING = 2,
        INFORM = 3
    }
}
