/*
 * Main acts on its first argument. "ObvatorCloud" stores the '|'-separated paths from args[1] and
 * runs the WPF app, whose window replaces those files. "AddAutoStart" and "RemoveAutoStart" set or
 * clear the ObteVel value under the machine-wide Run key. With fewer than two arguments it does
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Windows;
using Microsoft.Win32;

namespace update
{
    static class Program
    {
        /// <summary>
        /// 更新文件
        /// </summary>
        public static List<string> UpdateFiles;


        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                // RemoveAutoStart also needs a second argument here, even though it never reads
                // it.
                return;
            }

            if (args[0] == "ObvatorCloud") // 更新
            {
                // For example, "update\a.dll|update\b.dll" becomes two entries.
                UpdateFiles = args[1].Split('|').ToList();
                App app = new App();
                app.InitializeComponent();
                // Run blocks until the app exits.
                app.Run();
            }
            if (args[0] == "AddAutoStart" && args.Length > 2)
            {
                // This needs a third argument, and args[1] and args[2] are joined with a single
                // space into the Run value.
                UpdateRegistry(args[1] + " " + args[2]);
            }
            if (args[0] == "RemoveAutoStart")
            {
                UpdateRegistry("", false);
            }

        }

        private static void UpdateRegistry(string startPath, bool add = true)
        {
            try
            {
                // Opens the Run key for full access, or creates it if it is missing.
                RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl) ?? Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");
                if (registryKey == null) return;
                // Deleting any existing value first means removal leaves no ObteVel entry.
                if (registryKey.GetValue("ObteVel") != null)
                {
                    registryKey.DeleteValue("ObteVel");
                }
                if (add)
                {
                   
                    registryKey.SetValue("ObteVel", startPath);
                    MessageBox.Show("设置自动启动成功\r" + startPath, "成功", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    MessageBox.Show("取消自动启动成功\r" + startPath, "成功", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }

            }
            catch (Exception e)
            {
                MessageBox.Show("设置自动启动失败: \r" + e.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            
        }

    }
}
