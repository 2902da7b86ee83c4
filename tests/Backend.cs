using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using DAL;
using DAL.Model;
using KnightServer;

namespace Enterprise.Tests
{
    /// <summary>
    /// Tests against the backend stand-in (stubs/KnightServer), started once in this process at the `host` of
    /// App.config and reset to its seed data before each test. They start behind the machine binding (no
    /// accessKey.key): the start data is fetched as StartWindow does, then the staff member logs in.
    /// </summary>
    public abstract class Backend : Db
    {
        static readonly Server server = StartServer();

        static Server StartServer()
        {
            var s = new Server(System.Configuration.ConfigurationManager.AppSettings["host"]);
            s.Start();
            return s;
        }

        /// <summary>Reads what the stand-in was sent, under its lock.</summary>
        protected static T Seen<T>(Func<Store, T> read)
        {
            lock (server) return read(server.Store);
        }

        /// <summary>Runs the action while the stand-in cannot be reached.</summary>
        protected static void Unreachable(Action action)
        {
            server.Stop();
            try { action(); }
            finally { server.Start(); }
        }

        protected Backend()
        {
            server.Reset();
        }

        /// <summary>StartWindow's GetBaseDataAsync: the venue and its pay channels, then the catalogue.</summary>
        protected static void StartData()
        {
            var race = KnightRequest.GetData<CallDataResult<RaceInfoResult>>("GetRaceInfo");
            RaceInfoManage.InsertOrUpdate(race.data.id, race.data.name, race.data.mobile, race.data.otherPayTypes);
            RaceInfoManage.UpdateWorkStartTime();
            var config = ConfigManage.GetConfig();
            var projects = KnightRequest.GetData<ProjectDatasResult>("DownloadProjectDatas2", config != null ? new Dictionary<string, string> { { "version", config.projectVersion.ToString() } } : null);
            if (projects.datas.Length > 0)
            {
                RaceInfoManage.UpdateProject(projects.datas);
                ConfigManage.SetProjectVersion(projects.version);
            }
        }

        protected static Admin Login(string username = "cashier", string password = "123456")
        {
            StartData();
            return Admin.LoginAsync(username, password).Result;
        }

        /// <summary>Waits for work the code leaves running in the background.</summary>
        protected static void Until(Func<bool> done, int seconds = 5)
        {
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                if (watch.Elapsed.TotalSeconds > seconds) throw new TimeoutException();
                Thread.Sleep(50);
            }
        }
    }
}
