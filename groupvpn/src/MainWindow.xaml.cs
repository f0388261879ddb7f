/*
 * Runs the login window. It loads the saved host, user and encoded password from
 * UserDataHolder.Data and shows gray placeholder text in any empty box. On login it posts the
 * user's id and password to Constants.AuthHostURL. The reply arrives on a worker thread, so every
 * UI change after it goes through the Dispatcher; a body of exactly {"code":0} marks the user
 * logged in, opens the connection window and hides this one. Three flag and text pairs record
 * which boxes show placeholders. Header mouse handlers drag the window, and closing asks for
 * confirmation unless App.ExitThrough is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Net;
using System.Net.Http;
using FormsPictureBox = System.Windows.Forms.PictureBox;
using SBCommon;
using NiXControls;

namespace groupvpn
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Drag state for moving the window by its header: _InMove is set on mouse down, and
        /// _preX/_preY hold the grab point relative to the window, with both at 0 meaning it has
        /// not been captured yet.
        /// </summary>
        double _preX = 0;
        double _preY = 0;
        bool _InMove = false;

        /// <summary>
        /// Hover color for the settings button. MouseLeave restores _defaultBrush, which has the
        /// same color as the header background in XAML.
        /// </summary>
        private Brush _hoverBrush = new SolidColorBrush(Color.FromArgb(255, 16, 71, 133));


        /// <summary>
        /// Each flag is true while its box shows placeholder text instead of user input, and login
        /// tests these flags rather than the text; the string fields hold the placeholders set in
        /// Window_Loaded.
        /// </summary>
        private bool isPlaceHolder;
        private string _placeHolderText;

        private bool isPlaceHolderHost;
        private string _placeHolderTextHost;

        private bool isPlaceHolderPasswd;
        private string _placeHolderTextPasswd;

        /// <summary>
        /// Empties the user and password boxes; the placeholder flags are left as they are.
        /// </summary>
        public void DoLogOut()
        {
            this.RADUSERBOX.Text = "";
            this.RADPASSBOX.Password = "";
        }

        private Brush _defaultBrush
            = new SolidColorBrush(Color.FromArgb(255, 19, 86, 163));

        public MainWindow()
        {
            this.InitializeComponent();
            // Puts the tray icon in its DEFAULT state once the XAML tree is built.
            App.NotifyIcon.changeicon(TaskTrayIcon.TaskAppIcon.DEFAULT);

        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Shrinks the window by 30 and collapses grid row 2 to zero height, hiding that row's
            // content.
            this.Height -= 30;
            this.MainGrid.RowDefinitions[2].Height = new GridLength(0);
            this.HOSTNAMEBOX.Text = UserDataHolder.Data.HOSTNAME;
            this.RADUSERBOX.Text = UserDataHolder.Data.RADUSER;
            // Login stores the password through Util.pwdenc, so it is decoded here before display.
            this.RADPASSBOX.Password = Util.pwddec(UserDataHolder.Data.RADPASS);
            this.SaveCheck.IsChecked = (UserDataHolder.Data.SAVEINFO == 1);
            // Placeholders are applied after the saved values are loaded, so each one appears only
            // when its saved value is empty.
            this._placeHolderTextHost = "　ホスト名";
            this.setPlaceholderHost(HOSTNAMEBOX);
            this._placeHolderText = "　ユーザー名";
            this.setPlaceholder(RADUSERBOX);
            this._placeHolderTextPasswd = "　パスワード";
            this.setPlaceholderPasswd(RADPASSBOX);

            // Removes any RAS entry named groupvpn through Rasapi32Utils each time the window
            // loads.
            Rasapi32Utils.RasDeleteEntry(null, "groupvpn");
        }

        private void Window_Initialized(object sender, EventArgs e)
        {

        }

        private void WindowsFormHost_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {

                // The host's child is cast to a Windows Forms PictureBox to show the loading
                // bitmap; any other child type throws, and the exception is only logged.
                FormsPictureBox pb = (FormsPictureBox)((System.Windows.Forms.Integration.WindowsFormsHost)sender).Child;
                pb.Image = Properties.Resources.loading;
                pb.BackColor = System.Drawing.Color.Transparent;
            }
            catch (Exception ex)
            {
                SBCommon.SystemLog.WriteLine(ex);
            }
        }
        /// <summary>
        /// Returns true in every case, so only the placeholder checks can stop a login.
        /// </summary>
        private bool Validate()
        {
            return true;
        }
        private void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //ホスト名が入力されていない場合
                if (isPlaceHolderHost)
                {
                    MessageBox.Show("ホスト名を入力してください。", "グループ専用VPN", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
                // Checked by flag, not by text: a box showing its placeholder counts as empty,
                // while typed text that matches a placeholder still passes.
                if (isPlaceHolder || isPlaceHolderPasswd)
                {
                    MessageBox.Show("ユーザー名またはパスワードを入力してください。", "グループ専用VPN", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
                if (!Validate())
                {
                    return;
                }

                // These controls stay disabled until the finally block of the post continuation
                // re-enables them, so the button cannot start a second login meanwhile.
                this.loginbutton.IsEnabled = false;
                this.RADUSERBOX.IsEnabled = false;
                this.RADPASSBOX.IsEnabled = false;

                // Written before the server answers, so these values are kept whatever the
                // outcome.
                UserDataHolder.Data.HOSTNAME = HOSTNAMEBOX.Text;
                UserDataHolder.Data.RADUSER = RADUSERBOX.Text;
                UserDataHolder.Data.RADPASS = Util.pwdenc(RADPASSBOX.Password);

                // The user's credentials travel as multipart form fields named id and password.
                var form = new MultipartFormDataContent
                {
                    { new StringContent(RADUSERBOX.Text), "id" },
                    { new StringContent(RADPASSBOX.Password), "password" }
                };

                // Digest credentials registered for the auth URL let HttpClientHandler answer the
                // server's Digest challenge; they are separate from the user's form fields.
                var cache = new CredentialCache();
                cache.Add(
                    new Uri(Constants.AuthHostURL),
                    "Digest",
                    new NetworkCredential("<API_USER>", "<API_PASSWORD>")
                );

                var client = new System.Net.Http.HttpClient(new HttpClientHandler { Credentials = cache });
                // PostAsync is not awaited: the continuation runs later on a thread-pool thread,
                // and this method moves on to the save step at once.
                client.PostAsync(new Uri(Constants.AuthHostURL), form).ContinueWith(postTask =>
                {
                    try
                    {
                        // A non-success status throws here, as does a failed request. The catch
                        // logs it and tells the user, and the controls are still re-enabled.
                        postTask.Result.EnsureSuccessStatusCode();

                        // Blocking on Result happens inside the continuation, off the UI thread,
                        // so the window stays responsive while the body is read.
                        string result = postTask.Result.Content.ReadAsStringAsync().Result;
                        SBCommon.SystemLog.WriteLine(result);

                        // The body is matched as an exact string, so {"code":0} with extra
                        // whitespace or fields falls to default; codes 1, 2 and anything else all
                        // show LOGIN_AUTH_FAILED.
                        switch (result)
                        {
                            case "{\"code\":0}":
                                // UI work is passed to the window's Dispatcher because this code
                                // runs on a worker thread; LOGIN is set to 1 before the connection
                                // window opens.
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    UserDataHolder.Data.LOGIN = 1;
                                    App.ShowConnectionWindow();
                                    this.Hide();
                                }));
                                break;
                            case "{\"code\":1}":
                            case "{\"code\":2}":
                            default:
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    MessageBox.Show(this, Properties.Resources.LOGIN_AUTH_FAILED, Properties.Resources.MSG_TITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                }));
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        SBCommon.SystemLog.WriteLine(ex);
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            MessageBox.Show(this, "認証サーバーと通信できませんでした。", Properties.Resources.MSG_TITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }));
                    }
                    finally
                    {
                        // Disposing here ties the client's lifetime to this one request; the
                        // controls are re-enabled on the Dispatcher after success, rejection and
                        // error alike.
                        client.Dispose();
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.loginbutton.IsEnabled = true;
                            this.RADUSERBOX.IsEnabled = true;
                            this.RADPASSBOX.IsEnabled = true;
                        }));
                    }
                });
                // Runs right after the post is sent, before any answer. With saving on, the stored
                // user and encoded password are written again, blank where a box shows its
                // placeholder.
                if (this.SaveCheck.IsChecked.Value)
                {
                    if (isPlaceHolder)
                    {
                        UserDataHolder.Data.RADUSER = "";
                    }
                    else
                    {
                        UserDataHolder.Data.RADUSER = RADUSERBOX.Text;
                    }
                    if (isPlaceHolderPasswd)
                    {
                        UserDataHolder.Data.RADPASS = "";
                    }
                    else
                    {
                        UserDataHolder.Data.RADPASS = Util.pwdenc(RADPASSBOX.Password);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions raised on the UI thread are only logged; exceptions in the
                // continuation are handled inside it.
                SBCommon.SystemLog.WriteLine(ex);
            }
        }

        private void closelbl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // App.ExitThrough skips the prompt; otherwise a 200 ms pause comes before a Yes/No
            // question, and No cancels the close. If the close goes ahead, the connection window,
            // if one exists, is closed too.
            if (!App.ExitThrough)
            {
                System.Threading.Thread.Sleep(200);
                if (MessageBox.Show("グループ専用VPNを終了しますか？", "グループ専用VPN", MessageBoxButton.YesNo) == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }
            App.ConnectionWindow()?.Close();
        }

        private void MenuItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void MenuItem_Click_Settings(object sender, RoutedEventArgs e) //設定
        {
            // Settings and version windows open modally with this window as owner and block it
            // until they close.
            var sw = new SettingsWindow();
            sw.Owner = this;
            sw.ShowDialog();
        }

        private void HeaderPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Mouse down only arms dragging and clears the grab point; the first MouseMove records
            // it.
            this._preX = 0;
            this._preY = 0;
            this._InMove = true;
        }
        private void HeaderPanel_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!this._InMove)
            {
                return;
            }
            // If the left button is found released during a move, the drag ends and the grab point
            // is reset.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Released)
            {
                this._InMove = false;
                this._preX = 0;
                this._preY = 0;
                return;
            }

            // Zero coordinates mean no grab point yet, so the current pointer position becomes the
            // anchor.
            if (this._preX == 0 && this._preY == 0)
            {
                this._preX = e.GetPosition(this).X;
                this._preY = e.GetPosition(this).Y;
            }

            // Window位置
            double fx = this.Left + (e.GetPosition(this).X - this._preX);
            double fy = this.Top + (e.GetPosition(this).Y - this._preY);

            // Example: grabbed at (50, 10), the pointer moves to (60, 15) relative to the window,
            // so Left grows by 10 and Top by 5; the window then lies under the pointer again with
            // the grab point back at (50, 10).
            this.Left = fx;
            this.Top = fy;
        }

        private void minimizelbl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void SettingsPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any mouse button pressed on the settings panel opens its context menu.
            this.SettingsPanel.ContextMenu.IsOpen = true;
        }

        private void minimizelbl_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void minimizelbl_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void closelbl_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void closelbl_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void SettingsPanel_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.SettingsPanel.Background = this._hoverBrush;
        }

        private void SettingsPanel_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.SettingsPanel.Background = this._defaultBrush;
        }

        private void hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Process.Start hands the link to the shell's default handler; setting Handled keeps
            // WPF from also navigating.
            System.Diagnostics.Process.Start(e.Uri.AbsoluteUri);
            e.Handled = true;
        }

        private void ShowPasswd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The placeholder must stay readable, so the show-password state is applied only
                // to real input; removePlaceHolderPasswd applies it when focus arrives. Any
                // exception is swallowed.
                if (!isPlaceHolderPasswd)
                {
                    this.RADPASSBOX.Unmasked = this.ShowPasswd.IsChecked.Value;
                }
            }
            catch
            {
            }
        }

        private void MenuItem_Click_Close(object sender, RoutedEventArgs e)//終了
        {
            this.Close();
        }

        private void RADUSERBOX_GotFocus(object sender, RoutedEventArgs e)
        {
            this.removePlaceHolder(sender as TextBox);
        }
        private void RADUSERBOX_LostFocus(object sender, RoutedEventArgs e)
        {
            this.setPlaceholder(sender as TextBox);
        }
        /// <summary>
        /// Shows the gray placeholder only when the box is empty and sets isPlaceHolder;
        /// removePlaceHolder clears the text only while that flag is set, so real input is never
        /// erased on focus.
        /// </summary>
        void setPlaceholder(TextBox sender)
        {
             //何も入力されていなかった時pのbackground設定
            if (String.IsNullOrEmpty(sender.Text))
            {
                sender.Text = _placeHolderText;
                sender.Foreground = Brushes.Gray;
                this.isPlaceHolder = true;
            }
        }

        void removePlaceHolder(TextBox sender)
        {
            if (isPlaceHolder)
            {
                sender.Text = "";
                sender.Foreground = Brushes.Black;
                this.isPlaceHolder = false;
            }
        }
        private void HOSTNAMEBOX_GotFocus(object sender, RoutedEventArgs e)
        {
            this.removePlaceHolderHost(sender as TextBox);
        }
        private void HOSTNAMEBOX_LostFocus(object sender, RoutedEventArgs e)
        {
            this.setPlaceholderHost(sender as TextBox);
        }
        /// <summary>
        /// Follows the same pattern as setPlaceholder, using the host flag and host placeholder
        /// text.
        /// </summary>
        void setPlaceholderHost(TextBox sender)
        {
            //何も入力されていなかった時pのbackground設定
            if (String.IsNullOrEmpty(sender.Text))
            {
                sender.Text = _placeHolderTextHost;
                sender.Foreground = Brushes.Gray;
                this.isPlaceHolderHost = true;
                
            }
        }

        void removePlaceHolderHost(TextBox sender)
        {
            if (isPlaceHolderHost)
            {
                sender.Text = "";
                sender.Foreground = Brushes.Black;
                this.isPlaceHolderHost = false;
            }
        }
        private void RADPASSBOX_GotFocus(object sender, RoutedEventArgs e)
        {
            this.removePlaceHolderPasswd(sender as CustomTextBox);
        }
        private void RADPASSBOX_LostFocus(object sender, RoutedEventArgs e)
        {
            this.setPlaceholderPasswd(sender as CustomTextBox);
        }
        /// <summary>
        /// The password placeholder is unmasked so it reads as text rather than dots, and
        /// isPlaceHolderPasswd marks it as empty for login and saving.
        /// </summary>
        void setPlaceholderPasswd(CustomTextBox sender)
        {
            //何も入力されていなかった時pのbackground設定
            if (String.IsNullOrEmpty(sender.Password))
            {
                this.RADPASSBOX.Password = "";
                sender.Unmasked = true;
                sender.Password = _placeHolderTextPasswd;
                sender.Foreground = Brushes.Gray;
                this.isPlaceHolderPasswd = true;
            }
        }

        /// <summary>
        /// Restores masking from the ShowPasswd check before clearing, so typed input follows the
        /// user's choice.
        /// </summary>
        void removePlaceHolderPasswd(CustomTextBox sender)
        {
            if (isPlaceHolderPasswd)
            {
                sender.Unmasked = this.ShowPasswd.IsChecked.Value;
                sender.Password = "";
                sender.Foreground = Brushes.Black;
                this.isPlaceHolderPasswd = false;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // Unless saving is on, the stored user and password are blanked on close, undoing
                // what login wrote; then the connection window is closed. Errors are only logged.
                if (UserDataHolder.Data.SAVEINFO != 1)
                {
                    UserDataHolder.Data.RADUSER = "";
                    UserDataHolder.Data.RADPASS = "";
                }
                App.CloseConnectionWindow();
            }
            catch (Exception ex)
            {
                SBCommon.SystemLog.WriteLine(ex);
            }
        }
        private void MenuItem_Click_Version(object sender, RoutedEventArgs e)
        {
            //アプリケーションについて
            VersionWindow vw = new VersionWindow();
            vw.Owner = this;
            vw.ShowDialog();
        }

        private void Hyperlink_RequestNavigate_Update(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Opens UpdateUri.downloadurl through the shell only after the user answers Yes;
                // No does nothing.
                if (MessageBox.Show("グループ専用VPN接続アプリのアップデートがあります。\r\nダウンロードURLを表示しますか？", "グループ専用VPN", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    System.Diagnostics.Process.Start(UpdateUri.downloadurl);
                }
            }
            catch (Exception ex)
            {
                SBCommon.SystemLog.WriteLine(ex);
            }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void SaveCheck_Click(object sender, RoutedEventArgs e)
        {
            // SAVEINFO becomes 1 when checked and 0 otherwise; Window_Loaded and Window_Closed
            // both compare it with 1.
            if (this.SaveCheck.IsChecked.Value)
            {
                UserDataHolder.Data.SAVEINFO = 1;
            }
            else
            {
                UserDataHolder.Data.SAVEINFO = 0;
            }
        }
    }
}
