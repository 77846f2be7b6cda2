/*
 * Appends timestamped lines to one file without making callers wait on disk I/O. Log puts a line
 * on a queue and signals the background thread started by the constructor. That thread then drains
 * the queue into the file. Stop ends the thread's loop. CleanupOldLogs deletes the file once its
 * creation time is more than 30 days old.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;

namespace ChamonixWPF.Class
{
    #region 通信ログ用クラス
    public class CommunicationLogger
    {
        private readonly string _filePath;
        private readonly int _logRetentionDays = 30; // ログの保持日数
        private readonly ConcurrentQueue<string> _logQueue = new();
        private readonly AutoResetEvent _logEvent = new(false);
        private bool _running = true;

        public CommunicationLogger(string filePath)
        {
            _filePath = filePath;

            // As a background thread it does not keep the process alive, so lines still queued at
            // exit may never be written.
            Thread logWriterThread = new(ProcessLogQueue) { IsBackground = true };
            logWriterThread.Start();
        }

        public void Log(string message)
        {
            // The timestamp is taken when Log is called, not when the line is written, so lines
            // keep their calling order and time.
            _logQueue.Enqueue($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {message}");
            _logEvent.Set(); // スレッドを動作させる
        }

        private void ProcessLogQueue()
        {
            while (_running)
            {
                // An AutoResetEvent collapses several Set calls made before the wake into one
                // signal, so the inner loop drains the whole queue each time.
                _logEvent.WaitOne(); // ログが追加されるのを待つ
                while (_logQueue.TryDequeue(out string? logMessage))
                {
                    if (!string.IsNullOrEmpty(logMessage))
                    {
                        try
                        {
                            File.AppendAllText(_filePath, logMessage + Environment.NewLine);
                        }
                        catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                        {
                            // 書き込めないログは捨てる (このスレッドで例外を投げるとアプリケーションが終了する)
                        }
                    }
                }
            }
        }

        public void Stop()
        {
            // Set wakes the waiting thread so it sees the flag. Lines already queued are still
            // drained before the loop exits.
            _running = false;
            _logEvent.Set();
        }

        public void CleanupOldLogs()
        {
            if (File.Exists(_filePath))
            {
                var creationTime = File.GetCreationTime(_filePath);
                // Age is counted from creation, not last write. Example: a file created 31 days
                // ago is deleted even if it was written today.
                if (creationTime.AddDays(_logRetentionDays) < DateTime.Now)
                {
                    File.Delete(_filePath);
                    Console.WriteLine("削除: " + _filePath);
                }
            }
        }
    }
    #endregion
}
