using System;
using System.Windows.Forms;

namespace groupvpn
{
    /// <summary>
    /// The app's icon in the notification area: the normal icon, or the connected one.
    /// </summary>
    public class TaskTrayIcon : IDisposable
    {
        public enum TaskAppIcon
        {
            DEFAULT = 0,
            CONNECTED = 1,
        }

        private readonly NotifyIcon _notifyIcon = new NotifyIcon
        {
            Icon = Properties.Resources.icon_normal,
            Text = Properties.Resources.MSG_TITLE,
            Visible = true,
        };

        public void changeicon(TaskAppIcon icon)
        {
            _notifyIcon.Icon = (icon == TaskAppIcon.CONNECTED) ? Properties.Resources.icon_green : Properties.Resources.icon_normal;
        }

        public void Dispose()
        {
            _notifyIcon.Dispose();
        }
    }
}
