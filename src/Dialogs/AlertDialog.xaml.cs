/*
 * Builds the message box that Fun.Alert returns from the title, message, caption and optional icon
 * it is given. The buttons end ShowDialog with true or false.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace ObsaTra.Dialogs
{
    /// <summary>
    /// Interaction logic for AlertDialog.xaml, made by Fun.Alert
    /// </summary>
    public partial class AlertDialog : Window
    {
        public AlertDialog(string title, string message, string button, string icon)
        {
            this.InitializeComponent();
            this.MouseLeftButtonDown += new MouseButtonEventHandler(Alert_MouseLeftButtonDown);
            Title = title;
            lblTitle.Text = title;
            lblMessage.Text = message;
            OkBtn.Content = button;
            // The test is case-sensitive and only an exact "OK" caption hides Cancel. Any other
            // caption, such as "Yes", leaves a two-button choice.
            if (button.Equals("OK")) { CancelBtn.Visibility = Visibility.Collapsed; }
            if (!string.IsNullOrEmpty(icon))
            {
                // The icon argument is a file name looked up in the application's packed
                // Assets/default folder.
                imgIcon.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/default/" + icon));
                imgIcon.Visibility = Visibility.Visible;
            }
        }

        private void Alert_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog and makes ShowDialog return this value, which
            // works only for a window opened with ShowDialog.
            DialogResult = true;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
