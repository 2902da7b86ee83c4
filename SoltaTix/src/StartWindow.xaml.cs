/*
 * Drives the startup splash window: it sets the system clock from the server and asks the server
 * for the latest version. If the user accepts an update, it syncs local orders and applies the
 * downloaded SQL scripts to a copy of the database, then hands over to Update.exe. Otherwise it
 * downloads race and project data, starts App.orderSyncThread and opens LoginWindow. A network
 * failure during the version check lets the user continue straight to login. An invalid
 * registration code sends the user to RegistRace, and any other base-data error shuts the
 * application down.
 */
using SoltaTix.Controls;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace SoltaTix
{
    /// <summary>
    /// StartWindow.xaml 的交互逻辑
    /// </summary>
    public partial class StartWindow : Window
    {
        [DllImport("Kernel32.dll")]
        public static extern bool SetLocalTime(ref SystemTime sysTime);
        public StartWindow()
        {
            InitializeComponent();
            this.Closing += StartWindow_Closing;
            // Field initializers run before the constructor body, so gifImage already exists here.
            panel.Children.Add(gifImage);
        }
        void StartWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            gifImage.StopAnimate();
        }
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            gifImage.StartAnimate();           
            // CheckVersion runs updateTime synchronously and returns at its first await, so
            // SQLiteUpdate.CheckUpdate can run before the version reply arrives.
            CheckVersion();
            SQLiteUpdate.CheckUpdate();
        }
        GifImage gifImage = new GifImage(Application.GetResourceStream(new Uri("/Resources/riding.gif", UriKind.Relative)).Stream); 
        void updateTime()
        {
            // Each component of the server DateTime is narrowed to ushort for SetLocalTime. Any
            // failure is only logged, so startup continues with the unchanged local clock.
            try {
                var result = DAL.KnightRequest.GetData<DAL.Model.CallDataResult<DateTime>>("GetTime", new Dictionary<string, string> { });
                SystemTime time = new SystemTime()
                {
                    wYear = (ushort)result.data.Year,
                    wMonth = (ushort)result.data.Month,
                    wDay = (ushort)result.data.Day,
                    wHour = (ushort)result.data.Hour,
                    wMinute = (ushort)result.data.Minute,
                    wSecond = (ushort)result.data.Second,
                    wMiliseconds = (ushort)result.data.Millisecond
                };
                SetLocalTime(ref time);
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex, "更新时间失败");
            }
        }
        async void CheckVersion()
        {
            try
            {
                updateTime();
                // The request runs on the thread pool and sends the local database version. A
                // WebException it raises resurfaces at this await and reaches the WebException
                // handler below.
                var result = await Task.Factory.StartNew(() => DAL.KnightRequest.GetData<DAL.Model.CallDataResult<DAL.Model.CashVersion>>("CheckVersion", new Dictionary<string, string> { { "databaseVersion", DAL.ConfigManage.version.ToString() } }));
                // synch stays false when no update is applied, which makes GetBaseDataAsync run
                // one more balance check after login opens.
                bool synch = false;
                if (result.status > 0 && result.data != null && App.Version < new Version(result.data.version) && MessageBox.Show("检测到有更新，是否现在更新应用程序?", "提示", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    lbStatus.Content = "更新准备中";
                    //检查本地是否有订单未同步
                    synch = await CheckBalanceAsync();
                    // Short-circuiting means the scripts run only after a successful sync. They
                    // are sorted by ascending version so that each script upgrades the result of
                    // the previous one.
                    if (synch && await Task.Factory.StartNew(() => HanderDatabase(result.data.dataVersions.OrderBy(p => p.version).ToArray())))
                    {
                        App.Current.Shutdown(110);
                        // The updater gets two space-separated arguments: the current version and
                        // the full package URL built from the host plus the returned path.
                        System.Diagnostics.Process.Start("Update.exe", string.Format("{0} {1}", App.Version.ToString(), WebRequest.SysSourceRequest.Host + result.data.url));
                        return;
                    }
                    else
                        MessageBox.Show("本地数据同步失败，无法更新!", "出错了！", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                // Not awaited; the method is async void, so CheckVersion finishes while the base
                // data loads.
                GetBaseDataAsync(synch);
                result = null;
            }
            catch (WebException ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex, "检测更新网络错误");
                this.Hide();
                if (MessageBox.Show("由于网络原因，检查更新失败，是否继续启动程序?", "检查更新失败", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // This path opens LoginWindow without downloading base data or starting
                    // App.orderSyncThread.
                    new LoginWindow().Show();
                }
                this.Close();
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex, "检查更新失败");
                MessageBox.Show(ex.Message, "检查更新失败", MessageBoxButton.OK, MessageBoxImage.Hand);
                this.Close();
            }
        }
        Task<bool> CheckBalanceAsync()
        {
            return Task.Factory.StartNew(new Func<bool>(CheckBalance));
        }
        /// <summary>
        /// Returns true only when both UpdateOrder and UpdateDialyBalance succeed. DialyBalance_Sys
        /// always runs first, and any exception is logged and becomes false.
        /// </summary>
        bool CheckBalance()
        {
            try
            {
                DAL.OrderManage.DialyBalance_Sys();
                if (DAL.OrderManage.UpdateOrder())
                    return DAL.OrderManage.UpdateDialyBalance();
                else
                    return false;
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex, "CheckBalance错误");
                return false;
            }
        }

        async void GetBaseDataAsync(bool synch)
        {
            lbStatus.Content = "骑士为您服务";
            try
            {
                await Task.Factory.StartNew(() =>
                {
                    // Only a WebException is swallowed here, so login still opens after a network
                    // failure. Every other exception propagates through the await to the handlers
                    // below.
                    try
                    {
                        var result = DAL.KnightRequest.GetData<DAL.Model.CallDataResult<DAL.Model.RaceInfoResult>>("GetRaceInfo");
                        if (result.status > 0)
                        {
                            DAL.RaceInfoManage.InsertOrUpdate(result.data.id, result.data.name, result.data.mobile, result.data.otherPayTypes);
                        }
                        DAL.RaceInfoManage.UpdateWorkStartTime();//更新工作开始时间
                        var config = DAL.ConfigManage.GetConfig();
                        // Sends the stored projectVersion when a config row exists; otherwise the
                        // request carries no parameters.
                        var pResult = DAL.KnightRequest.GetData<DAL.Model.ProjectDatasResult>("DownloadProjectDatas2", config != null ? new Dictionary<string, string> { { "version", config.projectVersion.ToString() } } : null);
                        if (pResult.status > 0)
                        {
                            if (pResult.datas == null || pResult.datas.Length == 0)
                                return;
                            DAL.RaceInfoManage.UpdateProject(pResult.datas);
                            DAL.ConfigManage.SetProjectVersion(pResult.version);
                        }
                    }
                    catch (WebException ex)
                    {
                        LogManager.GetCurrentClassLogger().Error(ex, "基础数据获取网络链接异常");
                    }
                });
            }
            catch (DAL.KnightCodeInvalidException ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex);
                this.Hide();
                // The invalid key is cleared before RegistRace is shown, so a fresh registration
                // can replace it.
                DAL.KnightRequest.clearAccessKey();//清除无效的accessKey
                MessageBox.Show(string.Format("注册码无效：{0}。", ex.Message), "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                new RegistRace().Show();
                this.Close();
                return;
            }
            catch (Exception ex)
            {
                this.Hide();
                LogManager.GetCurrentClassLogger().Error(ex, "基础数据获取异常");
                MessageBox.Show(string.Format("发生错误：{0}，如有疑问请联系开发人员。", ex.Message), "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                App.Current.Shutdown(110);
                return;
            }
            // Started only after base data loads successfully.
            App.orderSyncThread.Start();
            new LoginWindow().Show();
            this.Close();
            if (!synch)    //上次数据未同步成功，则再次同步一遍数据，确保一致
                await CheckBalanceAsync();
        }
        /// <summary>
        /// Works entirely on temp\temp.db, copied from Baselibrary.db and opened through the
        /// "TempEntities" connection name. For each version it downloads "{version}.sql", executes
        /// it and stamps Config.version. For example, versions 3 and 4 run 3.sql then 4.sql and
        /// leave Config.version at 4. An empty array returns true without touching any file.
        /// </summary>
        bool HanderDatabase(DAL.Model.CashDataBaseVersion[] versions)
        {
            string tempDatabasePath = Environment.CurrentDirectory + "\\Database\\temp\\";
            DAL.DataContext.BaseEntities tempEntities = null;
            try
            {
                if (versions.Length == 0)
                    return true;
                WebClient webClient = new WebClient();
                string databasePath = Environment.CurrentDirectory + "\\Database\\";
                if (!System.IO.Directory.Exists(tempDatabasePath))
                    System.IO.Directory.CreateDirectory(tempDatabasePath);
                // Overwrite is on, so a temp.db left by an earlier attempt is replaced.
                System.IO.File.Copy(databasePath + "Baselibrary.db", tempDatabasePath + "temp.db", true);
                tempEntities = new DAL.DataContext.BaseEntities("TempEntities");
                foreach (var p in versions)
                {
                    string sqlPath = string.Format("{0}{1}.sql", tempDatabasePath, p.version);
                    webClient.DownloadFile(WebRequest.SysSourceRequest.Host + p.url, sqlPath);
                    System.IO.StreamReader sr = new System.IO.StreamReader(sqlPath);
                    string sqlText = sr.ReadToEnd();
                    sr.Dispose();
                    tempEntities.Database.ExecuteSqlCommand(sqlText);
                    // SingleOrDefault throws on more than one row, and yields null on none, which
                    // fails at the next line. Either way the catch returns false.
                    DAL.DataContext.Config config = tempEntities.Config.SingleOrDefault();
                    config.version = p.version;
                    tempEntities.SaveChanges();
                }
                // The context is disposed before the copy, so its connection to temp.db is closed.
                tempEntities.Dispose();
                // The live Baselibrary.db is left untouched; the upgraded copy is written as
                // update.db.
                System.IO.File.Copy(tempDatabasePath + "temp.db", databasePath + "update.db", true);
                return true;
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex, "数据库升级失败");
                // A failed script or a missing config row skips the Dispose above, which would
                // leave the temp database open.
                tempEntities?.Dispose();
                return false;
            }

        }
    }
}
