/*
 * Appends timestamped, level-tagged lines to a UTF-8 text file named by the day, opening,
 * appending and closing the file on each call. The message is formatted before the lock is taken,
 * and the lock serialises folder creation and the append across threads in this process. Any I/O
 * failure is printed to the console and dropped, so Log never throws to callers. The four helpers
 * only choose the level tag.
 */
using System;
using System.IO;
using System.Text;

namespace EldeLix.Common
{
    public static class Logger
    {
        // 定义一个静态的锁对象，用于线程同步
        private static readonly object _lock = new object();

        // 日志文件目录
        private static string LogDirectory => "logs";

        // 日志文件路径 (带日期，方便归档查看)
        private static string LogFilePath => Path.Combine(LogDirectory, $"log_{DateTime.Today:yyyy-MM-dd}.txt");

        /// <summary>
        /// 写入一条日志
        /// </summary>
        /// <param name="message">日志内容</param>
        /// <param name="level">日志等级</param>
        public static void Log(string message, string level = "Info")
        {
            // 格式化日志内容
            var fullMessage = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] [{level}] {message}";

            // 加锁：确保同一时间只有一个线程写入文件
            lock (_lock)
            {
                // Errors while creating the folder or writing are swallowed so logging never
                // throws to callers.
                try
                {
                    // 确保目录存在
                    if (!Directory.Exists(LogDirectory))
                    {
                        // "logs" is a relative path, so the folder is created under the process's
                        // current working directory, which need not be beside the executable.
                        Directory.CreateDirectory(LogDirectory);
                    }

                    // 一次性打开文件、追加内容并关闭文件，避免长时间持有文件句柄
                    File.AppendAllText(LogFilePath, fullMessage + Environment.NewLine, Encoding.UTF8);
                }
                catch (Exception ex)
                {
                    // 避免日志记录本身报错导致程序崩溃
                    Console.WriteLine($"[Logger Error] 无法写入日志文件: {ex.Message}");
                }
            }
        }

        // 便捷方法
        public static void Info(string msg) => Log(msg, "INFO");
        public static void Warn(string msg) => Log(msg, "WARN");
        public static void Error(string msg) => Log(msg, "ERROR");
        public static void Debug(string msg) => Log(msg, "DEBUG");
    }
}
