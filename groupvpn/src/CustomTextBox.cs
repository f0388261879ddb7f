using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace groupvpn
{
    /// <summary>
    /// A password box that shows its Password either masked or as plain text (Unmasked). The value
    /// is kept when switching. Focus events of the inner boxes reach the owner of this control only
    /// when the focus enters or leaves it, not when it moves from one inner box to the other.
    /// </summary>
    public class CustomTextBox : UserControl
    {
        private readonly PasswordBox _passwordBox = new PasswordBox { VerticalContentAlignment = VerticalAlignment.Center };
        private readonly TextBox _textBox = new TextBox { VerticalContentAlignment = VerticalAlignment.Center, Visibility = Visibility.Collapsed };

        public CustomTextBox()
        {
            var grid = new Grid();
            foreach (Control box in new Control[] { _passwordBox, _textBox })
            {
                box.SetBinding(ForegroundProperty, new Binding("Foreground") { Source = this });
                box.LostFocus += (sender, e) => e.Handled = IsKeyboardFocusWithin;
                grid.Children.Add(box);
            }
            Content = grid;
        }

        public string Password
        {
            get { return Unmasked ? _textBox.Text : _passwordBox.Password; }
            set
            {
                _textBox.Text = value;
                _passwordBox.Password = value;
            }
        }

        public bool Unmasked
        {
            get { return _textBox.Visibility == Visibility.Visible; }
            set
            {
                if (value == Unmasked)
                {
                    return;
                }
                string password = Password;
                bool focused = IsKeyboardFocusWithin;
                _textBox.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                _passwordBox.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                Password = password;
                if (focused)
                {
                    (value ? (Control)_textBox : _passwordBox).Focus();
                }
            }
        }
    }
}
