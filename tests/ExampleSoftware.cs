using System;
using System.IO;
using System.Runtime.ExceptionServices;
using Brirera.Desktop.Builder;
using Brirera.Desktop.Utilities;
using DevExpress.ExpressApp.Win;
using Mono.Data.Sqlite;
using QuabeRa.Core.Brirera.Configuration;
using QuabeRa.Core.Interfaces;
using QuabeRa.Utils;

namespace Brirera.Tests
{
    /// <summary>
    /// The shipped example software, started once for the whole run the way Program starts it.
    /// </summary>
    public static class ExampleSoftware
    {
        private static ApplicationUtility application;

        public static string Script => Path.Combine(System.Windows.Forms.Application.StartupPath, "..", "..", "..", "example", "software.sql");

        public static ApplicationUtility Start()
        {
            if (application == null)
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "brirera-tests-" + Guid.NewGuid().ToString("N")));
                MakeDataFile(Path.Combine(DesktopConfiguration.UpdateDataDirectory, "ZenbeVo.brirera"));
                DesktopRepositoryBuilder.MapClasses();
                TypeRepository.Register<IApplication>(typeof(ApplicationUtility));
                TypeRepository.Register<IApplicationObjectSpace>(typeof(ApplicationUtility));
                application = (ApplicationUtility)TypeRepository.GetItem<IApplication>();
                application.InitializeStartup();
            }
            return application;
        }

        /// <summary>
        /// Starts the program's window (StartApplication) and runs the body on its message loop once the main
        /// window is up; the main window is then closed, which ends StartApplication.
        /// </summary>
        public static void InMainWindow(Action<WinApplication> body)
        {
            ApplicationUtility started = Start();
            Exception error = new InvalidOperationException("The main window did not show.");
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += delegate
            {
                if (started.Application?.MainWindow != null)
                {
                    timer.Dispose();
                    try
                    {
                        error = null;
                        body(started.Application);
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    started.Application.Exit();
                }
            };
            timer.Start();
            started.StartApplication();
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        /// <summary>
        /// Writes the example software into a new data file, then runs the extra SQL given.
        /// </summary>
        public static void MakeDataFile(string path, string extraSql = null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var connection = new SqliteConnection("Data Source=" + path))
            {
                connection.Open();
                foreach (string sql in new[] { File.ReadAllText(Script), extraSql })
                {
                    if (sql != null)
                    {
                        using (var command = new SqliteCommand(sql, connection))
                        {
                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the SQL on a data file (a path as the program writes it) with the values as its parameters @p0, @p1,
        /// ... and gives the first value it selects.
        /// </summary>
        public static object Sql(string path, string sql, params object[] values)
        {
            using (var connection = new SqliteConnection("Data Source=" + path.Replace('\\', '/')))
            using (var command = new SqliteCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }
                connection.Open();
                return command.ExecuteScalar();
            }
        }
    }
}
