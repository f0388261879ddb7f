/*
 * A WPF button that uses its own default style and switches its Background and Foreground between
 * stored brushes as the pointer enters, leaves, presses and releases, and as IsEnabled changes.
 * OnApplyTemplate sets the starting colours and attaches the handlers, so no recolouring happens
 * before a template is applied. The public brush properties replace the stored brushes. Only
 * OVerrideBackground repaints at once; the others show at the next matching event.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace NiXControls
{
    public class NiButton : Button
    {
        static NiButton()
        {
            // Makes the theme look for a style keyed to NiButton rather than falling back to the
            // Button style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(NiButton), new FrameworkPropertyMetadata(typeof(NiButton)));
        }

        /// <summary>
        /// Both gradient stops use the same colour from top (0,0) to bottom (0,1), so the brush
        /// paints as one solid colour.
        /// </summary>
        private Brush _DefaultBackgroundBrush = new LinearGradientBrush(Color.FromArgb(255, 235, 163, 2), Color.FromArgb(255, 235, 163, 2), new System.Windows.Point(0, 0), new System.Windows.Point(0, 1));
        private Brush _DefaultForegroundBrush = new SolidColorBrush(Colors.White);
        private Brush _MouseEnterBackgroundBrush = new LinearGradientBrush(Color.FromArgb(255, 105, 73, 0), Color.FromArgb(255, 105, 73, 0), new System.Windows.Point(0, 0), new System.Windows.Point(0, 1));
        private Brush _MouseDownBackgroundBrush = new LinearGradientBrush(Color.FromArgb(255, 62, 43, 0), Color.FromArgb(255, 62, 43, 0), new System.Windows.Point(0, 0), new System.Windows.Point(0, 1));
        /// <summary>
        /// Starts with the same colour as the default background, so a disabled button differs by
        /// default only in its gray foreground.
        /// </summary>
        private Brush _DisabledBackgroundBrush = new LinearGradientBrush(Color.FromArgb(255, 235, 163, 2), Color.FromArgb(255, 235, 163, 2), new System.Windows.Point(0, 0), new System.Windows.Point(0, 1));
        private Brush _DisabledForegroundBrush = new SolidColorBrush(Colors.Gray);

        
        private TextBlock _TextBlock;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The as cast gives null instead of throwing when the template has no PART_TextBlock
            // or that part is not a TextBlock.
            _TextBlock = this.GetTemplateChild("PART_TextBlock") as TextBlock;
            // Picks the colours from the current IsEnabled value, because IsEnabledChanged only
            // covers changes made after this point.
            if (this.IsEnabled)
            {
                this.Background = _DefaultBackgroundBrush;
                this.Foreground = _DefaultForegroundBrush; 
            }
            else
            {
                this.Background = _DisabledBackgroundBrush;
                this.Foreground = _DisabledForegroundBrush;
            }

            this.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            this.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;

            this.MouseEnter += new System.Windows.Input.MouseEventHandler(NiButton_MouseEnter);
            this.MouseLeave += new System.Windows.Input.MouseEventHandler(NiButton_MouseLeave);

            // Preview (tunnelling) events are used because Button marks the ordinary left-button
            // down and up events handled, so normal handlers for them would not run.
            this.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(NiButton_PreviewMouseDown);
            // On release the pointer is still over the button, so the hover brush comes back
            // rather than the default one.
            this.PreviewMouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(NiButton_PreviewMouseLeftButtonUp);

            this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(NiButton_IsEnabledChanged);
        }

        /// <summary>
        /// Repeats the enabled/disabled choice from OnApplyTemplate, so the two branches must be
        /// kept in step.
        /// </summary>
        private void NiButton_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsEnabled)
            {
                this.Background = _DefaultBackgroundBrush;
                this.Foreground = _DefaultForegroundBrush;
            }
            else
            {
                this.Background = _DisabledBackgroundBrush;
                this.Foreground = _DisabledForegroundBrush;
            }
        }

        private void NiButton_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.Background = _MouseEnterBackgroundBrush;
        }

        private void NiButton_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.Background = _MouseDownBackgroundBrush;
        }

        private void NiButton_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Background = _DefaultBackgroundBrush;
        }

        private void NiButton_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Background = _MouseEnterBackgroundBrush;
        }

        public Brush OVerrideBackground
        {
            get
            {
                return _DefaultBackgroundBrush;
            }
            set
            {
                _DefaultBackgroundBrush = value;
                // Repaints at once, even while the button is hovered or disabled, until the next
                // event sets another brush.
                this.Background = _DefaultBackgroundBrush;
            }
        }

        public Brush MouseOverColor
        {
            get
            {
                return _MouseEnterBackgroundBrush;
            }
            set
            {
                // Stores the brush without repainting, so it shows from the next MouseEnter or
                // left-button release.
                _MouseEnterBackgroundBrush = value;
            }
        }
        public Brush DisabledForeground
        {
            get
            {
                return _DisabledForegroundBrush;
            }
            set
            {
                _DisabledForegroundBrush = value;
            }
        }
        public Brush DisabledBackground
        {
            get
            {
                return _DisabledBackgroundBrush;
            }
            set
            {
                _DisabledBackgroundBrush = value;
            }
        }
        public Brush MouseDownColor
        {
            get
            {
                return _MouseDownBackgroundBrush;
            }
            set
            {
                _MouseDownBackgroundBrush = value;
            }
        }
    }
}
