/*
 * Turns launch at sign-in on or off for the running executable by writing or deleting one value
 * under the current user's Run registry key, and reports whether that value points at this
 * executable. SetAutoStart writes the quoted process path, and IsAutoStartEnabled reads it back,
 * strips the quotes and compares. Both methods catch every exception and print it to the console,
 * so callers get no error signal beyond a false result.
 */
using Microsoft.Win32;
using System;

namespace EldeLix.Common
{
    public static class AutoStartHelper
    {
        const string RunKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
        const string AppName = "ObneriaBiliSong"; // 你的程序名称或唯一标识

        /// <summary>
        /// 设置或取消开机自启
        /// </summary>
        /// <param name="enable">true=设置自启, false=取消自启</param>
        public static void SetAutoStart(bool enable)
        {
            try
            {
                using (RegistryKey? key = Registry.CurrentUser.OpenSubKey(RunKey, true))
                {
                    if (key == null)
                        throw new Exception("无法访问注册表项。");

                    if (enable)
                    {
                        // 使用当前程序的路径
                        string assemblyLocation = Environment.ProcessPath;
                        // The quotes keep a path with spaces together as one command, and
                        // IsAutoStartEnabled trims them off again before comparing.
                        key.SetValue(AppName, $"\"{assemblyLocation}\"");
                    }
                    else
                    {
                        key.DeleteValue(AppName, false);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("设置开机自启失败: " + ex.Message);
            }
        }

        /// <summary>
        /// 检查是否已设置开机自启
        /// </summary>
        public static bool IsAutoStartEnabled()
        {
            try
            {
                using (RegistryKey? key = Registry.CurrentUser.OpenSubKey(RunKey))
                {
                    if (key == null)
                        return false;

                    object? value = key.GetValue(AppName);
                    if (value != null)
                    {
                        // 与当前程序的路径比较
                        string currentPath = Environment.ProcessPath;
                        // An entry written from another location reads as disabled, for example a
                        // stored path left behind after the executable moved.
                        return value.ToString()?.Trim('"') == currentPath;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("检查开机自启状态失败: " + ex.Message);
            }

            return false;
        }
    }
}
