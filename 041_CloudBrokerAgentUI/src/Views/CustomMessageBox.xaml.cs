/*
 * Shows a WPF dialog in place of the standard message box, with a title, a message, a chosen
 * button set, an optional system icon, an optional auto-close timeout and an optional
 * always-on-top flag. Every shorter Show overload fills in defaults and forwards to the
 * seven-parameter Show, which builds the window, picks an owner, shows the matching buttons and
 * icon, and arms a timer. The button handlers and the timer tick share the Result property, and
 * the timer writes it only while it is still None, so a clicked answer is never overwritten. Owned
 * boxes and ownerless questions block in ShowDialog and return the answer, while ownerless OK
 * boxes are shown modelessly and return at once.
 */
using System;
using System.Drawing; // Required for SystemIcons
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace CloudBrokerAgentUI.Views
{
    public partial class CustomMessageBox : Window
    {
        /// <summary>
        /// Stays None until a button handler or the timeout sets it; the timer reads None as "not
        /// answered yet".
        /// </summary>
        public MessageBoxResult Result { get; private set; }

        /// <summary>
        /// Private, so instances come only from Show; InitializeComponent creates the named
        /// elements that Show's object initializer then writes into.
        /// </summary>
        private CustomMessageBox()
        {
            InitializeComponent();
            Result = MessageBoxResult.None;
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.OK;
            // Result carries the answer on every display path. DialogResult is set only when
            // owned, because WPF accepts it only on a window shown with ShowDialog, and the owned
            // path always uses ShowDialog. Close covers the ownerless cases where DialogResult is
            // left unset.
            if (Owner != null)
                DialogResult = true;
            Close();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.Cancel;
            // Cancel and No map to DialogResult false, matching the timer's rule that only OK and
            // Yes count as true.
            if (Owner != null)
                DialogResult = false;
            Close();
        }

        private void BtnYes_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.Yes;
            if (Owner != null)
                DialogResult = true;
            Close();
        }

        private void BtnNo_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.No;
            if (Owner != null)
                DialogResult = false;
            Close();
        }

        /// <summary>
        /// Gets the default result for a MessageBoxButton when the timeout expires (e.g. OK for
        /// OK, Cancel for OKCancel, No for YesNo, Cancel for YesNoCancel). Used so that dialogs with Cancel report
        /// Cancel when they close due to timeout rather than falling back to OK.
        /// </summary>
        internal static MessageBoxResult GetDefaultResultForCloseOnTimeout(MessageBoxButton buttons)
        {
            // Any other button value yields None, so after a timeout Result stays None and an
            // owned box gets DialogResult false.
            switch (buttons)
            {
                case MessageBoxButton.OK:
                    return MessageBoxResult.OK;
                case MessageBoxButton.OKCancel:
                    return MessageBoxResult.Cancel;
                case MessageBoxButton.YesNo:
                    return MessageBoxResult.No;
                case MessageBoxButton.YesNoCancel:
                    return MessageBoxResult.Cancel;
                default:
                    return MessageBoxResult.None;
            }
        }

        // Simple static Show method with just a message
        public static MessageBoxResult Show(string message)
        {
            // Each shorter overload supplies defaults (title "Message", the OK button, no icon,
            // timeout 0, not topmost) and ends in the seven-parameter Show.
            return Show(null, message, "Message", MessageBoxButton.OK, MessageBoxIcon.None);
        }

        public static MessageBoxResult Show(string message, string title)
        {
            return Show(null, message, title, MessageBoxButton.OK, MessageBoxIcon.None);
        }

        public static MessageBoxResult Show(Window owner, string message)
        {
            return Show(owner, message, "Message", MessageBoxButton.OK, MessageBoxIcon.None);
        }

        public static MessageBoxResult Show(Window owner, string message, string title)
        {
            return Show(owner, message, title, MessageBoxButton.OK, MessageBoxIcon.None);
        }

        public static MessageBoxResult Show(string message, string title, MessageBoxButton buttons)
        {
            return Show(null, message, title, buttons, MessageBoxIcon.None);
        }

        public static MessageBoxResult Show(string message, MessageBoxIcon icon)
        {
            return Show(null, message, "Message", MessageBoxButton.OK, icon);
        }
        public static MessageBoxResult Show(string message, string title, MessageBoxIcon icon)
        {
            return Show(null, message, title, MessageBoxButton.OK, icon);
        }

        public static MessageBoxResult Show(string message, string title, MessageBoxButton buttons, MessageBoxIcon icon)
        {
            return Show(null, message, title, buttons, icon);
        }
        public static MessageBoxResult Show(Window owner, string message, string title, MessageBoxButton buttons, MessageBoxIcon icon)
        {
            // A timeout of 0 creates no timer, so the box waits for a click.
            return Show(owner, message, title, buttons, icon, 0, false);
        }

        public static MessageBoxResult Show(string message, string title, MessageBoxButton buttons, MessageBoxIcon icon, int timeoutMs)
        {
            return Show(null, message, title, buttons, icon, timeoutMs, false);
        }

        public static MessageBoxResult Show(Window owner, string message, string title, MessageBoxButton buttons, MessageBoxIcon icon, int timeoutMs)
        {
            return Show(owner, message, title, buttons, icon, timeoutMs, false);
        }

        public static MessageBoxResult Show(string message, string title, MessageBoxButton buttons, MessageBoxIcon icon, int timeoutMs, bool topmost)
        {
            return Show(null, message, title, buttons, icon, timeoutMs, topmost);
        }
        public static MessageBoxResult Show(string message, string title, MessageBoxButton buttons, bool topmost)
        {
            return Show(null, message, title, buttons, MessageBoxIcon.None, 0, topmost);
        }
        public static MessageBoxResult Show(string message, string title, bool topmost)
        {
            return Show(null, message, title, MessageBoxButton.OK, MessageBoxIcon.None, 0, topmost);
        }
        public static MessageBoxResult Show(string message, bool topmost)
        {
            return Show(null, message, "Message", MessageBoxButton.OK, MessageBoxIcon.None, 0, topmost);
        }
        public static MessageBoxResult Show(Window owner, string message, string title, MessageBoxButton buttons, MessageBoxIcon icon, bool topmost)
        {
            return Show(owner, message, title, buttons, icon, 0, topmost);
        }
        public static MessageBoxResult Show(Window owner, string message, string title, bool topmost)
        {
            return Show(owner, message, title, MessageBoxButton.OK, MessageBoxIcon.None, 0, topmost);
        }

        public static MessageBoxResult Show(Window owner, string message, bool topmost)
        {
            return Show(owner, message, "Message", MessageBoxButton.OK, MessageBoxIcon.None, 0, topmost);
        }
        public static MessageBoxResult Show(string message, string title, MessageBoxIcon icon, bool topmost)
        {
            return Show(null, message, title, MessageBoxButton.OK, icon, 0, topmost);
        }
        public static MessageBoxResult Show(string message, string title, MessageBoxButton buttons, MessageBoxIcon icon, bool topmost)
        {
            return Show(null, message, title, buttons, icon, 0, topmost);
        }
        public static MessageBoxResult Show(string message, MessageBoxIcon icon, bool topmost)
        {
            return Show(null, message, "Message", MessageBoxButton.OK, icon, 0, topmost);
        }

        // Core Show method: supports owner, associated icon,timeout and topmost.
        // close on timeout automatically (when no button was clicked)
        
        public static MessageBoxResult Show(
            Window owner,
            string message,
            string title,
            MessageBoxButton buttons,
            MessageBoxIcon icon,
            int timeoutMs,
            bool topmost
        )
        {
            // The nested initializers set Text on the txtTitle and txtMessage elements that
            // InitializeComponent already created in the constructor, rather than replacing those
            // elements.
            var msgBox = new CustomMessageBox
            {
                txtTitle = { Text = title },
                txtMessage = { Text = message }
            };
            msgBox.Topmost = topmost;

            // An explicit owner wins; otherwise the application's main window is used only if it
            // is visible. Example: Show(null, ...) while the main window is on screen gives an
            // owned box, centered on that window and shown modally.
            Window resolvedOwner = owner
                ?? (System.Windows.Application.Current?.MainWindow is Window w && w.IsVisible ? w : null);
            if (resolvedOwner != null)
            {
                msgBox.Owner = resolvedOwner;
                msgBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                msgBox.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                // Without an owner the box does not take focus or add a taskbar entry; only a
                // question is shown modally.
                msgBox.ShowActivated = false;
                msgBox.ShowInTaskbar = false;
            }
            // All four buttons are collapsed first so that only the chosen set shows; any unlisted
            // button value falls back to OK alone.
            msgBox.btnOk.Visibility = Visibility.Collapsed;
            msgBox.btnCancel.Visibility = Visibility.Collapsed;
            msgBox.btnYes.Visibility = Visibility.Collapsed;
            msgBox.btnNo.Visibility = Visibility.Collapsed;
            switch (buttons)
            {
                case MessageBoxButton.OK:
                    msgBox.btnOk.Visibility = Visibility.Visible;
                    break;
                case MessageBoxButton.OKCancel:
                    msgBox.btnOk.Visibility = Visibility.Visible;
                    msgBox.btnCancel.Visibility = Visibility.Visible;
                    break;
                case MessageBoxButton.YesNo:
                    msgBox.btnYes.Visibility = Visibility.Visible;
                    msgBox.btnNo.Visibility = Visibility.Visible;
                    break;
                case MessageBoxButton.YesNoCancel:
                    msgBox.btnYes.Visibility = Visibility.Visible;
                    msgBox.btnNo.Visibility = Visibility.Visible;
                    msgBox.btnCancel.Visibility = Visibility.Visible;
                    break;
                default:
                    msgBox.btnOk.Visibility = Visibility.Visible;
                    break;
            }

            if (icon == MessageBoxIcon.None)
            {
                msgBox.imgIcon.Source = null;
                msgBox.imgIcon.Visibility = Visibility.Collapsed;
            }
            else
            {
                msgBox.imgIcon.Visibility = Visibility.Visible;
                // Unlisted icon values fall back to the Information icon.
                IntPtr hIcon = icon switch
                {
                    MessageBoxIcon.Information => SystemIcons.Information.Handle,
                    MessageBoxIcon.Warning => SystemIcons.Warning.Handle,
                    MessageBoxIcon.Error => SystemIcons.Error.Handle,
                    MessageBoxIcon.Question => SystemIcons.Question.Handle,
                    _ => SystemIcons.Information.Handle
                };
                // Converts the GDI icon handle into a WPF BitmapSource; Int32Rect.Empty takes the
                // whole icon at its own size. Freezing makes the bitmap read-only, so WPF can
                // share it without tracking changes.
                var source = Imaging.CreateBitmapSourceFromHIcon(
                    hIcon,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
                source.Freeze();
                msgBox.imgIcon.Source = source;
            }

            // When the timeout expires before the user answers, the default result for the button set is used
            DispatcherTimer timer = null;
            if (timeoutMs > 0)
            {
                // Bound to the box's dispatcher, so Tick runs on the UI thread that owns the
                // window.
                timer = new DispatcherTimer(DispatcherPriority.Normal, msgBox.Dispatcher)
                {
                    Interval = TimeSpan.FromMilliseconds(timeoutMs)
                };
                timer.Tick += (_, _) =>
                {
                    // Stopped on the first tick, so the timeout closes the box at most once.
                    timer.Stop();
                    // If user hasn't selected, set "default" result based on button set:
                    if (msgBox.Result == MessageBoxResult.None)
                    {
                        // Example: YesNoCancel with timeoutMs 5000 and no click gives Result
                        // Cancel after five seconds, and an owned box gets DialogResult false; OK
                        // or Yes would give true.
                        msgBox.Result = GetDefaultResultForCloseOnTimeout(buttons);
                        if (msgBox.Owner != null)
                            msgBox.DialogResult = msgBox.Result == MessageBoxResult.OK || msgBox.Result == MessageBoxResult.Yes;
                    }
                    msgBox.Close();
                };
            }

            if (msgBox.Owner != null)
            {
                // The timer starts before ShowDialog because ShowDialog does not return until the
                // window closes; its ticks are handled by the nested message loop.
                timer?.Start();
                msgBox.ShowDialog();
                return msgBox.Result;
            }
            else if (buttons != MessageBoxButton.OK)
            {
                // A question without an owner still blocks, so the caller receives the answer or
                // the timeout default.
                timer?.Start();
                msgBox.ShowDialog();
                return msgBox.Result;
            }
            else
            {
                // Show returns at once and no button can have been clicked yet, so the value
                // returned below is the None set in the constructor.
                msgBox.Show();
                timer?.Start();
                // Return right away; caller can examine msgBox.Result later if needed.
                return msgBox.Result;
            }
        }

        /// <summary>
        /// None hides the image; each other value picks a system icon in the core Show.
        /// </summary>
        public enum MessageBoxIcon
        {
            None,
            Information,
            Warning,
            Error,
            Question
        }
    }
}
