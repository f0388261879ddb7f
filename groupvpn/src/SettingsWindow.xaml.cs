/*
 * Fills the protocol list from UserDataHolder.VPNSTRATEGIES and selects the saved strategy by its
 * key; OK copies both the key and the display name of the chosen pair back.
 */
using System.Collections.Generic;
using System.Windows;

namespace groupvpn
{
    /// <summary>
    /// The protocol and auto-connect settings. OK stores them in UserDataHolder; Cancel leaves
    /// them as they were.
    /// </summary>
    public partial class SettingsWindow : Window
    {
        public SettingsWindow()
        {
            InitializeComponent();
            StrategyBox.ItemsSource = UserDataHolder.VPNSTRATEGIES;
            StrategyBox.SelectedValue = UserDataHolder.Data.VPNSTRATEGY;
            AutoStartCheck.IsChecked = (UserDataHolder.Data.AUTOSTART == 1);
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            var strategy = (KeyValuePair<int, string>)StrategyBox.SelectedItem;
            UserDataHolder.Data.VPNSTRATEGY = strategy.Key;
            UserDataHolder.Data.VPNSTRATEGYNAME = strategy.Value;
            // IsChecked is a nullable bool, so only true gives 1; both false and null give 0.
            UserDataHolder.Data.AUTOSTART = (AutoStartCheck.IsChecked == true) ? 1 : 0;
            // Setting DialogResult closes a window opened with ShowDialog, which then returns
            // true.
            DialogResult = true;
        }
    }
}
