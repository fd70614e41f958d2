/*
 * Shows the installed version and the server's update note, or a latest-version line when there is
 * no note. A left press drags the window, and the exit button closes it.
 */
using System.Windows;
using System.Windows.Input;

namespace ObsaTra.Dialogs
{
    /// <summary>
    /// Interaction logic for UpdateDialog.xaml
    /// </summary>
    public partial class UpdateDialog : Window
    {
        public UpdateDialog()
        {
            this.InitializeComponent();
            this.MouseLeftButtonDown += new MouseButtonEventHandler(Update_MouseLeftButtonDown);
        }

        private void Update_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void ExitBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            lblVersion.Text = "Installed Version : " + AppsVariables.App_Revision;
            // The licence check fills Update_Message from the server's answer.
            if (string.IsNullOrEmpty(AppsVariables.Update_Message))
            {
                lblUpdateMessage.Text = "You are using the latest version.";
            }
            else
            {
                lblUpdateMessage.Text = AppsVariables.Update_Message;
            }
        }
    }
}
