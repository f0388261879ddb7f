using System.Reflection;
using System.Windows;

namespace groupvpn
{
    /// <summary>
    /// The product name and the app's version.
    /// </summary>
    public partial class VersionWindow : Window
    {
        public VersionWindow()
        {
            InitializeComponent();
            VersionText.Text = "バージョン " + Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
        }
    }
}
