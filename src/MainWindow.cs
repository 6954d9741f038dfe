using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;

namespace update
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set by UpdateFile when a file could not be updated.
        /// </summary>
        private static bool _fileFailed;

        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Update runs on a pool thread so the file work never blocks the window. UiCallback
            // travels as the state object and is called from that worker thread.
            ThreadPool.QueueUserWorkItem(Update, (Action<bool>) UiCallback);
        }

        /// <summary>
        /// 主界面 UI 回调
        /// </summary>
        /// <param name="success"></param>
        private void UiCallback(bool success)
        {

            if(success)
            {
                // Called from the worker thread, so starting the process and closing the window
                // are marshalled to the UI thread.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Process p = new Process
                    {
                        StartInfo =
                        {
                            FileName = "ObteVel.exe"
                        }
                    };
                    p.Start();
                    // Closing the only window ends app.Run in Main, which ends the process.
                    Close();
                }));
            }
            else
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show("应用程序更新失败.", "更新失败", MessageBoxButton.OK, MessageBoxImage.Warning);
                    Close();
                }));
            }
            
        }

        /// <summary>
        /// 更新文件
        /// </summary>
        /// <param name="state"></param>
        private static void Update(object state)
        {
            if (!(state is Action<bool> originalThreadCallBack))
            {
                return;
            }
            try
            {
                var i = 0;
                // At most 26 passes of 200 ms (about 5.2 s). Each pass kills only the first match,
                // and the loop stops as soon as no ObteVel process is found.
                while(i <= 25) //循环条件是让进程一直保持关闭 (最多关闭 5 秒)
                {
                    var killProcesses = Process.GetProcessesByName("ObteVel"); //将要更新的进程
                    if(killProcesses.Length == 0) { break; }
                    killProcesses[0].Kill(); //关闭进程
                    i++;
                    Thread.Sleep(200);
                }
                // UpdateFile catches its own errors, so one bad file does not stop the rest; it is
                // still reported as a failed update.
                Program.UpdateFiles.ForEach(UpdateFile);// 遍历需要更新的文件并更新该文件
                originalThreadCallBack(!_fileFailed);
            }
            catch
            {
                originalThreadCallBack(false);
            }
        }

        /// <summary>
        /// 更新文件
        /// </summary>
        /// <param name="filePath"></param>
        private static void UpdateFile(string filePath)
        {
            var newFile = new FileInfo(filePath); // 将要更新的新文件
            var file = new FileInfo(filePath.Replace("update\\", "")); //旧文件
            var backupFile = new FileInfo(filePath.Replace("update\\", "backup\\")); //到备份目录文件

            try
            {
                if (backupFile.Directory is { Exists: false })
                {
                    backupFile.Directory.Create();
                }

                if (file.Exists) //旧文件是否存在
                {
                    // The backup is overwritten on each run, so only the most recent replaced copy
                    // is kept.
                    File.Copy(file.FullName, backupFile.FullName, true); // 将该旧文件和备份目录下同名文件覆盖 (备份)
                }
                if (file.Directory is { Exists: false }) // 将要更新的文件的目录是否存在
                {
                    file.Directory.Create();
                }
                File.Copy(newFile.FullName, file.FullName, true); // 将该新文件和 file 文件覆盖 (更新)
                // This is reached only after the copy succeeded, so a failed copy leaves the
                // delivered file in place.
                File.Delete(newFile.FullName); // 删除该新文件
            }
            catch
            {
                _fileFailed = true;
            }
        }
    }
}
