using System.Windows;

namespace groupvpn
{
    /// <summary>
    /// The start: loads the saved settings, puts the tray icon up and shows the sign-in window.
    /// The settings are saved again and the tray icon removed on exit.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Created before MainWindow, whose constructor sets its icon.
        /// </summary>
        public static TaskTrayIcon NotifyIcon;

        /// <summary>
        /// When true, closing MainWindow skips the exit confirmation.
        /// </summary>
        public static bool ExitThrough = false;

        private static ConnectionWindow _connectionWindow = null;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            UserDataHolder.Load();
            NotifyIcon = new TaskTrayIcon();
            new MainWindow().Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            UserDataHolder.Save();
            NotifyIcon.Dispose();
            base.OnExit(e);
        }

        /// <summary>
        /// Creates the connection window once and shows it.
        /// </summary>
        public static void ShowConnectionWindow()
        {
            if (_connectionWindow == null)
            {
                _connectionWindow = new ConnectionWindow();
            }
            _connectionWindow.Show();
        }

        /// <summary>
        /// The open connection window, or null.
        /// </summary>
        public static ConnectionWindow ConnectionWindow()
        {
            return _connectionWindow;
        }

        /// <summary>
        /// Called when MainWindow has closed, after its Closing handler closed the connection
        /// window: forgets that window and ends the app.
        /// </summary>
        public static void CloseConnectionWindow()
        {
            _connectionWindow = null;
            Current.Shutdown();
        }
    }
}
