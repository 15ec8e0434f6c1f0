/*
 * Handles application startup, exit and crashes. Startup hooks the AppDomain crash handler and
 * shows a MainWindow. Crashes on the UI dispatcher and in the AppDomain both go to SendMail and
 * then shut the app down. SendMail writes the exception to CrashLog.txt in the current directory,
 * reads it back and sends it as URL-encoded fields of a GET request to a page under the window's
 * web directory. Exit appends a closing line to log.txt.
 */
using System;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Threading;
using TelneNix.Properties;
using System.Web;

namespace TelneNix
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// Set by the first dispatcher exception, so later dispatcher exceptions raised while
        /// shutting down send no further reports.
        /// </summary>
        public bool DidExecptionHandle = false;

        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Exception env = e.Exception;

            if (!DidExecptionHandle)
            {
                DidExecptionHandle = true;
                SendMail(env);
                Current.Shutdown();
            }
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            try
            {
                // Log the closed app.
                string path = Directory.GetCurrentDirectory() + "\\log.txt";

                // AppendText creates log.txt if it is missing, so the first exit also gets logged.
                using (StreamWriter sw = File.AppendText(path))
                {
                    sw.WriteLine(DateTime.Now + " C4RAD App Closed.");
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            // MainWindow builds its controls in code, so it is started here rather than from a
            // XAML file.
            new MainWindow().Show();
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object, so this is null when the thrown object is not an
            // Exception.
            Exception env = e.ExceptionObject as Exception;

            SendMail(env);
            // This handler can run on a worker thread, so Shutdown is marshalled onto the UI
            // dispatcher.
            Current.Dispatcher.Invoke(() => Current.Shutdown());
        }

        private static void SendMail(Exception ex)
        {
            try
            {
                var dest = Directory.GetCurrentDirectory() + "\\CrashLog.txt";

                if (!File.Exists(dest))
                    File.Create(dest).Close();

                if (File.Exists(dest))
                {
                    // Passing false overwrites the file, so it holds only the latest crash: the
                    // message line, then the full ToString with the stack trace.
                    var sourceFile = new StreamWriter(dest, false);
                    sourceFile.WriteLine(ex.Message);
                    sourceFile.WriteLine(ex);
                    sourceFile.Close();
                }

                var user = Environment.UserName;
                var version = HttpUtility.UrlEncode(TelneNix.MainWindow.versionPath);
                var build = HttpUtility.UrlEncode(TelneNix.MainWindow.buildNumber);
                var msg = HttpUtility.UrlEncode(ex.Message);
                var timestamp = HttpUtility.UrlEncode(DateTime.Today.ToString());
                var fileType = HttpUtility.UrlEncode("crash");
                string data;

                if (File.Exists(dest))
                    data = File.ReadAllText(dest);
                else
                    data = "could not find path";

                // Single and double quotes are removed from the log text before it is URL-encoded
                // into the query.
                data = data.Replace("'", "").Replace("\"", "");
                var fileSize = data.Length;

                // A new MainWindow is built here, on the UI thread, only to read its product label,
                // web directory, manufacturer flag and language for the report.
                var mainwin = Current.Dispatcher.Invoke(() => new MainWindow());

                string appName;
                if (mainwin.isDordevia)
                    appName = "Dordevia";
                else
                    appName = "Brandex";
                
                // Every value is URL-encoded except the web directory and AppLanguage, which are
                // inserted as they are.
                var baseString = mainwin.globalWebPagedir + "/sendswiftemail.php" +
                        "?client=pc" +
                        "&product=" + HttpUtility.UrlEncode(mainwin.getProductLabel()) +
                        "&timestamp=" + timestamp +
                        "&application=" + HttpUtility.UrlEncode(appName + " C4RADUpdaterPC (User: " +
                                user + ")") +
                        "&buildNumber=" + build +
                        "&emailType=" + fileType +
                        "&attachmentdatacrash=" + HttpUtility.UrlEncode(data) +
                        "&language=" + mainwin.AppLanguage;

                // OpenRead issues the GET request, and the response is closed unread. Any failure
                // here or above is caught below and only written to the console, so reporting
                // never throws out of a crash handler.
                using (var client = new WebClient())
                    client.OpenRead(baseString).Close();
            }
            catch (Exception ex2)
            {
                Console.WriteLine(ex2);
            }
        }

        /// <summary>
        /// Returns true if the page opens without throwing, and false on any exception, such as
        /// DNS, HTTP or timeout errors.
        /// </summary>
        public static bool CheckForInternetConnection(string webPage)
        {
            try
            {
                using (var client = new WebClient())
                    using (client.OpenRead(webPage))
                        return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
