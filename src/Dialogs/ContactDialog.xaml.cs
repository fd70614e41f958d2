/*
 * Sends a message to the licence server's contact route. The selected tab decides the type and
 * which box supplies the text, the email is checked, and issue reports carry the run's error log.
 * The request goes to the main server, and to the fallback if the answer's title contains "Error".
 * Success closes the dialog, and anything else re-enables the form.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ObsaTra.Models;
using ObsaTra.Properties;

namespace ObsaTra.Dialogs
{
    /// <summary>
    /// Interaction logic for ContactDialog.xaml
    /// </summary>
    public partial class ContactDialog : Window
    {
        public ContactDialog()
        {
            this.InitializeComponent();
            this.MouseLeftButtonDown += new MouseButtonEventHandler(Contact_MouseLeftButtonDown);
        }

        private void Contact_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void ExitBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // MainWindow.AppContact collapses two of the tabs before showing the dialog.
            tabContact.SelectedItem = tabContact.Items.Cast<TabItem>().First(X => X.Visibility == Visibility.Visible);
            // This only prefills the login email. An edited address is sent but not saved.
            txtEmail.Text = Settings.Default.UserEmail;
        }

        private async void SendBtn_Click(object sender, RoutedEventArgs e)
        {
            lblError.Visibility = Visibility.Hidden;

            // Enquiry is the default, so any tab other than the issue and feature tabs sends the
            // enquiry box.
            string type = "Enquiry";
            string message = txtEnquiry.Text;
            if (tabContact.SelectedItem == tabIssue)
            {
                type = "Issue";
                message = txtIssue.Text;
            }
            else if (tabContact.SelectedItem == tabFeature)
            {
                type = "Feature";
                message = txtFeature.Text;
            }

            if (string.IsNullOrWhiteSpace(message))
            {
                lblError.Text = "Please enter your message.";
                lblError.Visibility = Visibility.Visible;
                return;
            }

            if (!Fun.IsValidEmail(txtEmail.Text))
            {
                lblError.Text = "Please enter valid email.";
                lblError.Visibility = Visibility.Visible;

                FocusManager.SetFocusedElement(this, txtEmail);
                // Puts the caret after the typed text so the user can correct it where they
                // stopped.
                txtEmail.SelectionStart = txtEmail.Text.Length;
                return;
            }

            if (type.Equals("Issue"))
            {
                // Each logged error adds one "function : brief" line below the user's text, so
                // three logs add three lines. The details are left out.
                foreach (ErrorLog log in MainWindow.err_logs)
                {
                    message += Environment.NewLine + log.Err_Func + " : " + log.Err_Brief;
                }
            }

            string machineid = Settings.Default.MachineId;
            // Without a saved id, one is computed from this machine's facts and the app code. It
            // is not stored, so it is recomputed on each send.
            if (string.IsNullOrEmpty(machineid))
            { machineid = HardwareInfo.GenerateUID(AppsVariables.App_Code); }

            Json contact = new Json
            {
                Name = Settings.Default.UserName,
                Email = txtEmail.Text,
                AppName = AppsVariables.App_Name,
                AppCode = AppsVariables.App_Code,
                AppId = AppsVariables.App_Id,
                AppRelease = AppsVariables.App_Revision,
                MachineId = machineid,
                Type = type,
                Message = message
            };

            // The form stays disabled while the request is pending so the message cannot be sent
            // twice.
            grpContact.IsEnabled = false;
            Response<object> resp = await LicenseClient.PostRequest(contact, AppsVariables.ApiBase + "contact", Settings.Default.ApiServer);
            // PostRequest always returns a title, with "Error" in it when the server can't be
            // reached or its answer can't be read. A "FAILED" answer from the main server gets no
            // retry.
            if (resp.title.Contains("Error"))
            {
                resp = await LicenseClient.PostRequest(contact, AppsVariables.ApiBase + "contact", Settings.Default.ApiFallServer);
            }
            // The alert blocks until it is dismissed, so the dialog closes or re-enables only
            // after the result has been read.
            Fun.Alert(resp.title, resp.msg, "OK").ShowDialog();
            if (resp.title.Contains("SUCCESS"))
            {
                Close();
                return;
            }
            grpContact.IsEnabled = true;
        }
    }
}
