/*
 * Shows the app's name and version and the saved edition and licence status, all filled in when
 * the window loads. A left press anywhere drags the window, and the exit button closes it.
 */
using System.Windows;
using System.Windows.Input;
using ObsaTra.Properties;

namespace ObsaTra.Dialogs
{
    /// <summary>
    /// Interaction logic for AboutDialog.xaml
    /// </summary>
    public partial class AboutDialog : Window
    {
        public AboutDialog()
        {
            this.InitializeComponent();
            this.MouseLeftButtonDown += new MouseButtonEventHandler(About_MouseLeftButtonDown);
        }

        private void About_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void ExitBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            lblAppName.Text = AppsVariables.App_Name;
            lblVersion.Text = "Version : " + AppsVariables.App_Revision;
            // These two values come from the saved settings, so they show the defaults "Trial" and
            // "App is not registered." until other values are saved.
            lblEdition.Text = "Edition : " + Settings.Default.AppVariant;
            lblLicenseStatus.Text = "License Status : " + Settings.Default.LicenseStatus;
        }
    }
}
