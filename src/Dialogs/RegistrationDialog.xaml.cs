/*
 * Runs a draggable license activation window. On load it fills the form from saved application
 * settings, and it disables the key box and sign-up button once the app is registered. On sign-up
 * it posts the entered details to a license server. If the first reply's title contains "Error",
 * it retries the same request against a fallback server. A successful reply's license info is
 * written back to settings, which the next load reads. Other handlers close the window, toggle the
 * key box for trial mode, open an order link and ask for a support contact.
 */
using Code7248.word_reader;
using LINQtoCSV;
using Microsoft.WindowsAPICodePack.Dialogs;
using ObsaTra.Dialogs;
using ObsaTra.Models;
using ObsaTra.Properties;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;
using ComboBox = System.Windows.Controls.ComboBox;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;
using TextBox = System.Windows.Controls.TextBox;

namespace ObsaTra.Dialogs
{
    /// <summary>
    /// Interaction logic for RegistrationDialog
    /// </summary>
    public partial class RegistrationDialog
    {
        /// <summary>
        /// Progress window shown while the activation request runs; it is kept as a field so the
        /// dispatcher callback can close it.
        /// </summary>
        ProgressDialog proDialog;
        private MainWindow mainWindow;

        /// <summary>
        /// Keeps the main window reference; both constructors hook dragging so the window can be
        /// moved by pressing anywhere on it.
        /// </summary>
        public RegistrationDialog(MainWindow main)
        {
            mainWindow = main;
            this.InitializeComponent();
            
            MouseLeftButtonDown += Register_MouseLeftButtonDown;
        }

        public RegistrationDialog()
        {
            this.InitializeComponent();
            MouseLeftButtonDown += Register_MouseLeftButtonDown;
        }

        private void Register_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void ExitBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var MachId = Settings.Default.MachineId;
            // Falls back to an ID generated from the app code when no machine ID is saved; this
            // method does not write it back to settings.
            if (string.IsNullOrEmpty(MachId)) { MachId = HardwareInfo.GenerateUID(AppsVariables.App_Code); }

            lblLicenseStatus.Text = Settings.Default.LicenseStatus;

            // A registered install shows its saved details with the key box and sign-up button
            // disabled, and the header names the saved edition.
            if (Settings.Default.Registered)
            {
                txtEmail.Text = Settings.Default.UserEmail;
                txtMachine.Text = MachId;
                txtFullName.Text = Settings.Default.UserName;
                txtKey.Text = Settings.Default.KeyId;

                txtKey.IsEnabled = false;
                SignupBtn.IsEnabled = false;
                lblLicenseKey.Content = "Lincese Key";
                txtKey.Text = Settings.Default.KeyId;
                grpRegister.Header = "Edition : " + Settings.Default.AppVariant;
            }
            else
            {
                grpRegister.Header = "Edition : Trial";

                // UserRegistered equal to 1 marks user details saved earlier, so they are
                // prefilled even though no license is active.
                if (Settings.Default.UserRegistered.Equals(1)) {
                    txtEmail.Text = Settings.Default.UserEmail;
                    txtMachine.Text = MachId;
                    txtFullName.Text = Settings.Default.UserName;
                    txtMachine.Text = Settings.Default.MachineId;
                }

                FocusManager.SetFocusedElement(this, txtKey);
                txtEmail.SelectionStart = txtKey.Text.Length;
            }
        }

        private async void SignupBtn_Click(object sender, RoutedEventArgs e)
        {
            lblErrorKey.Visibility = Visibility.Hidden;

            // Spaces are stripped before the emptiness check, so a key made only of spaces is
            // rejected without contacting a server.
            if (txtKey.Text.Replace(" ", "").Length == 0)
            {
                this.lblErrorKey.Text = "Please enter registration key.";
                this.lblErrorKey.Visibility = Visibility.Visible;
                return;
            }

            // Disabling the group blocks a second submission while the request is in flight; the
            // dispatcher callback below enables it again.
            this.grpRegister.IsEnabled = false;

            proDialog = new ProgressDialog
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current.MainWindow,
                Title = "Registering App..."
            };
            proDialog.Show();

            // KeyId is passed through Fun.CleanString, while SaveLicense later stores the raw text
            // of the key box.
            Json CustReg = new Json()
            {
                Name = txtFullName.Text,
                AppName = AppsVariables.App_Name,
                AppCode = AppsVariables.App_Code,
                AppId = AppsVariables.App_Id,
                KeyId = Fun.CleanString(txtKey.Text),
                MachineId = txtMachine.Text,
                Email = txtEmail.Text
            };

            //Registration Request
            Response<object> resp = await LicenseClient.PostRequest(CustReg, AppsVariables.ApiBase + "activate", Settings.Default.ApiServer);

            // The fallback is tried only when the primary reply's title contains "Error", and its
            // reply replaces the first whatever its outcome.
            if (resp.title.Contains("Error"))
            {
                //trying to connect with Fallback Server
                resp = await LicenseClient.PostRequest(CustReg, AppsVariables.ApiBase + "activate", Settings.Default.ApiFallServer);
            }

            // Runs the UI work on the dispatcher: it closes the progress window and shows the
            // server's title and message. It saves and closes the dialog only when the title
            // contains "SUCCESS".
            await this.Dispatcher.BeginInvoke((Action)(() =>
            {
                proDialog.Close();
                Fun.Alert(resp.title, resp.msg, "OK").ShowDialog();
                if (resp.title.Contains("SUCCESS"))
                {
                    SaveLicense(resp.LicenseInfo);
                    this.Close();
                }
                this.grpRegister.IsEnabled = true;
            }));

        }

        /// <summary>
        /// Key, edition and registered flags are stored only when the server reports the license as
        /// registered. License status is saved on every call, so the status shown at the next load
        /// always reflects the reply.
        /// </summary>
        private void SaveLicense(LicenseInfo info)
        {
            if (info.Registered)
            {
                Settings.Default.KeyId = txtKey.Text;
                Settings.Default.Registered = info.Registered;
                Settings.Default.AppRegistered = 1;
                Settings.Default.AppVariant = info.AppVariant;
            }

            Settings.Default.LicenseStatus = info.LicenseStatus;
            Settings.Default.Save();
        }
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // An empty saved order URL is reset to the setting's declared default before the shell
            // opens it.
            if (string.IsNullOrEmpty(Settings.Default.OrderUrl))
            {
                Settings.Default.OrderUrl = Settings.Default.Properties["OrderUrl"].DefaultValue.ToString();
            }
            Process.Start(Settings.Default.OrderUrl);
        }

        /// <summary>
        /// Trial mode hides the key box, and the unchecked handler shows it again.
        /// </summary>
        private void Trial_Checked(object sender, RoutedEventArgs e)
        {
            txtKey.Visibility = Visibility.Hidden;
        }

        private void Trial_Unchecked(object sender, RoutedEventArgs e)
        {
            txtKey.Visibility = Visibility.Visible;
        }

        private void btnContactSupport_Click(object sender, RoutedEventArgs e)
        {
            // Hands off to the main window's static contact helper with "Enquiry" as the subject.
            MainWindow.AppContact("Enquiry");
        }
    }
}
