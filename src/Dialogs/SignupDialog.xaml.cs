/*
 * Runs a WPF sign-up window that checks the user's name and email, asks a licence server to send a
 * one-time code, and then creates the account. Every server call goes to the primary server first
 * and is repeated once on the fallback server if the reply title contains "Error". Replies are
 * handled in Dispatcher callbacks, which close the shared progress window and show the alert. A
 * successful signup writes the login details to user settings. A trial closes the dialog at that
 * point. A registered signup also posts to the activation endpoint and stores the licence it gets
 * back. Signup only proceeds once GrpUserDetail is enabled, and requesting a code is one way to
 * enable it.
 */
using System;
using System.Linq;
using System.Net.Mail;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Threading.Tasks;
using ObsaTra.Models;
using ObsaTra.Properties;

namespace ObsaTra.Dialogs
{
    /// <summary>
    /// Interaction logic for SignupDialog.xaml
    /// </summary>
    public partial class SignupDialog : Window
    {
        /// <summary>
        /// Set only by the constructor that takes a window; the parameterless constructor leaves it
        /// null.
        /// </summary>
        private readonly MainWindow mainWindow;
        /// <summary>
        /// Progress window for the request in flight; a new one is created on each code or signup
        /// attempt and closed from the Dispatcher callbacks or ShowActivationResult.
        /// </summary>
        private ProgressDialog proDialog;

        /// <summary>
        /// Both constructors attach the same two handlers after InitializeComponent, so the
        /// controls exist when they are wired.
        /// </summary>
        public SignupDialog(MainWindow main)
        {
            mainWindow = main;
            this.InitializeComponent();
            this.MouseLeftButtonDown += new MouseButtonEventHandler(Signup_MouseLeftButtonDown);
            txtOtp.PreviewTextInput += onlyNumeric;
        }
        public SignupDialog()
        {
            this.InitializeComponent();
            this.MouseLeftButtonDown += new MouseButtonEventHandler(Signup_MouseLeftButtonDown);
            txtOtp.PreviewTextInput += onlyNumeric;
        }

        /// <summary>
        /// Runs on each chunk of typed text, not on the whole box; setting Handled to true drops
        /// the chunk, so typing "5" is kept and typing "a" is discarded.
        /// </summary>
        private void onlyNumeric(object sender, TextCompositionEventArgs e)
        {
            Regex r = new Regex("^([0-9]+(.[0-9]+)?)$");
            e.Handled = !r.IsMatch(e.Text);
        }

        /// <summary>
        /// A left-button press on the window starts DragMove, so the window can be moved by
        /// dragging it.
        /// </summary>
        private void Signup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void ExitBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Puts the caret at the end of any existing email text so typing appends to it.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            FocusManager.SetFocusedElement(this, txtEmail);
            txtEmail.SelectionStart = txtEmail.Text.Length;
        }
        /// <summary>
        /// Requires both '.' and '@' before the MailAddress parse, so "user@host" is rejected even
        /// though MailAddress would accept it; a parse failure, or null input making Contains
        /// throw, is caught and gives false.
        /// </summary>
        private bool IsValidEmail(string email)
        {
            try
            {
                if (!email.Contains(".") || !email.Contains("@"))
                { return false; }
                new MailAddress(email);
                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Uses the same name and email checks as signup, so a code is requested only for input
        /// that signup would also accept at those first steps.
        /// </summary>
        private async void BtnOtp_Click(object sender, RoutedEventArgs e)
        {

            lblErrorEmail.Visibility = Visibility.Hidden;
            lblErrorName.Visibility = Visibility.Hidden;
            if (txtFullName.Text.Length < 2)
            {
                lblErrorName.Text = "Please enter full name.";
                lblErrorName.Visibility = Visibility.Visible;

                FocusManager.SetFocusedElement(this, txtFullName);
                txtFullName.SelectionStart = txtFullName.Text.Length;
                return;
            }

            if (!IsValidEmail(txtEmail.Text))
            {
                lblErrorEmail.Text = "Please enter valid email.";
                lblErrorEmail.Visibility = Visibility.Visible;

                FocusManager.SetFocusedElement(this, txtEmail);
                txtEmail.SelectionStart = txtEmail.Text.Length;
                return;
            }
            // The register group stays disabled until the reply is handled, which blocks a second
            // request while the first is awaited.
            grpRegister.IsEnabled = false;
            proDialog = new ProgressDialog { WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = Application.Current.MainWindow, Title = "Sending Otp..." };
            proDialog.Show();
            Json SendOtp = new Json
            {
                AppName = AppsVariables.App_Name,
                Name = txtFullName.Text,
                Email = txtEmail.Text
            };
            // The title is matched as a substring; only a title containing "Error" triggers the
            // fallback call, and its reply replaces the first one.
            Response<object> resp = await LicenseClient.PostRequest(SendOtp, AppsVariables.ApiBase + "otp", Settings.Default.ApiServer);
            if (resp.title.Contains("Error"))
            {
                resp = await LicenseClient.PostRequest(SendOtp, AppsVariables.ApiBase + "otp", Settings.Default.ApiFallServer);
            }
            // Enables GrpUserDetail whatever the reply, so the next signup click passes that gate;
            // the alert is modal, so the register group is re-enabled only after it is dismissed.
            await this.Dispatcher.BeginInvoke(new Action(() =>
            {
                GrpUserDetail.IsEnabled = true;
                proDialog.Close();
                Fun.Alert(resp.title, resp.msg, "OK").ShowDialog();
                if (resp.title.Contains("SUCCESS"))
                { FocusManager.SetFocusedElement(this, txtFullName); }
                grpRegister.IsEnabled = true;
            }));
        }
        /// <summary>
        /// Checks run in a fixed order and each failure returns at once, so only the first problem
        /// is shown: name, email, code-step gate, password rules, confirmation, code, then
        /// activation key.
        /// </summary>
        private async void SignupBtn_Click(object sender, RoutedEventArgs e)
        {
            lblErrorOtp.Visibility = Visibility.Hidden;
            lblErrorName.Visibility = Visibility.Hidden;
            lblErrorKey.Visibility = Visibility.Hidden;
            lblErrorEmail.Visibility = Visibility.Hidden;
            lblErrorPass.Visibility = Visibility.Hidden;

            if (txtFullName.Text.Length < 2)
            {
                lblErrorName.Text = "Please enter full name.";
                lblErrorName.Visibility = Visibility.Visible;

                FocusManager.SetFocusedElement(this, txtFullName);
                txtFullName.SelectionStart = txtFullName.Text.Length;
                return;
            }



            if (!IsValidEmail(txtEmail.Text))
            {
                lblErrorEmail.Text = "Please enter valid email.";
                lblErrorEmail.Visibility = Visibility.Visible;

                FocusManager.SetFocusedElement(this, txtEmail);
                txtEmail.SelectionStart = txtEmail.Text.Length;
                return;
            }

            // On the first signup click before a code request this enables the group and returns
            // with a hint; the next click gets past this check.
            if (!GrpUserDetail.IsEnabled)
            {
                lblErrorEmail.Text = "Press 'Get OTP Code' or just enter if you already have it.";
                lblErrorEmail.Visibility = Visibility.Visible;

                GrpUserDetail.IsEnabled = true;
                return;
            }

            // Example: "Abcdef" passes length and uppercase but fails the special-character rule
            // below; "Abcde!" passes all three.
            if (txtPasscode.Password.Length < 6)
            {
                lblErrorPass.Text = "Password should be 6 or more chars.";
                lblErrorPass.Visibility = Visibility.Visible;
                return;
            }
            if (!txtPasscode.Password.Any(char.IsUpper))
            {
                lblErrorPass.Text = "Password should contain one uppercase char";
                lblErrorPass.Visibility = Visibility.Visible;
                return;
            }
            // A match means the password has only ASCII letters, digits and spaces; any other
            // character, including an accented letter, counts as special.
            Regex rgxSpecialChar = new Regex("^[a-zA-Z0-9 ]*$");
            if (rgxSpecialChar.IsMatch(txtPasscode.Password))
            {
                lblErrorPass.Text = "Password should contain one special char";
                lblErrorPass.Visibility = Visibility.Visible;
                return;
            }

            if (txtPasscode.Password != txtPasscodeConfirm.Password)
            {
                lblErrorPass.Text = "Password does not match. Please enter again.";
                lblErrorPass.Visibility = Visibility.Visible;
                return;
            }

            // The code needs at least six characters and must parse as an int; "0012345" gives
            // 12345, while a value beyond the int range fails TryParse.
            if (txtOtp.Text.Length < 6 || !int.TryParse(txtOtp.Text, out int otp))
            {
                lblErrorOtp.Text = "Please enter OTP Code correctly.";
                lblErrorOtp.Visibility = Visibility.Visible;

                FocusManager.SetFocusedElement(this, txtOtp);
                txtOtp.SelectionStart = txtOtp.Text.Length;
                return;
            }
            // Checking Registered requires a key that is not blank once spaces are removed;
            // otherwise the signup is treated as a trial.
            string type = "Registered";
            if (Registered.IsChecked == true)
            {
                if (txtKey.Text.Replace(" ", "").Length == 0)
                {
                    lblErrorKey.Text = "Please enter activation key.";
                    lblErrorKey.Visibility = Visibility.Visible;

                    FocusManager.SetFocusedElement(this, txtKey);
                    txtKey.SelectionStart = txtKey.Text.Length;
                    return;
                }
            }
            else
            {
                type = "Trial";
            }
            grpRegister.IsEnabled = false;
            proDialog = new ProgressDialog { WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = Application.Current.MainWindow, Title = "Creating account..." };
            proDialog.Show();
            string encpass = Fun.Encrypt(txtPasscode.Password, true);
            string keyid = txtKey.Text;
            // The stored machine id is reused; a new one is generated only when none is saved, and
            // SaveLoginInfo stores it.
            string machineid = Settings.Default.MachineId;
            if (string.IsNullOrEmpty(machineid))
            { machineid = HardwareInfo.GenerateUID(AppsVariables.App_Code); }

            Json CustReg = new Json
            {
                Otp = otp,
                Password = encpass,
                Name = txtFullName.Text,
                AppName = AppsVariables.App_Name,
                AppCode = AppsVariables.App_Code,
                AppId = AppsVariables.App_Id,
                KeyId = keyid,
                MachineId = machineid,
                Type = "Trial",
                Email = txtEmail.Text
            };
            // Reset before signup; ShowActivationResult sets it to 1 if activation fails.
            AppsVariables.ErrorState = 0;
            Response<object> regUser = await LicenseClient.PostRequest(CustReg, AppsVariables.ApiBase + "signup", Settings.Default.ApiServer);
            if (regUser.title.Contains("Error"))
            {
                regUser = await LicenseClient.PostRequest(CustReg, AppsVariables.ApiBase + "signup", Settings.Default.ApiFallServer);
            }
            // On failure this returns only from the callback; the method then reaches the
            // activation check, which fails because the title lacks "SUCCESS". For a registered
            // signup the progress window is left open for activation.
            await this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (regUser.title.Contains("SUCCESS"))
                {
                    proDialog.Title = "Accoount Created...";

                    SaveLoginInfo(machineid);
                }
                else
                {
                    Fun.Alert(regUser.title, regUser.msg, "OK").ShowDialog();
                    proDialog.Close();
                    grpRegister.IsEnabled = true;
                    return;
                }
                if (type.Equals("Trial"))
                {
                    Fun.Alert(regUser.title, regUser.msg, "OK").ShowDialog();
                    proDialog.Close();
                    DialogResult = true;
                    Close();
                }
                grpRegister.IsEnabled = true;
            }));

            // The same payload built for signup is posted to the activation endpoint, with the
            // same fallback rule.
            if (regUser.title.Contains("SUCCESS") && type.Equals("Registered"))
            {
                grpRegister.IsEnabled = false;
                proDialog.Title = "Registering App...";
                Response<object> appReg = await LicenseClient.PostRequest(CustReg, AppsVariables.ApiBase + "activate", Settings.Default.ApiServer);
                if (appReg.title.Contains("Error"))
                {
                    appReg = await LicenseClient.PostRequest(CustReg, AppsVariables.ApiBase + "activate", Settings.Default.ApiFallServer);
                }
                await ShowActivationResult(appReg);
            }
        }

        /// <summary>
        /// Closes the progress window and the dialog with DialogResult true whether or not
        /// activation succeeded; failure is recorded only through ErrorState and LicenseStatus.
        /// DialogResult can be set only on a window opened with ShowDialog.
        /// </summary>
        private async Task ShowActivationResult(Response<object> appReg)
        {
            await this.Dispatcher.BeginInvoke(new Action(() =>
            {
                Fun.Alert(appReg.title, appReg.msg, "OK").ShowDialog();
                if (appReg.title.Contains("SUCCESS"))
                {
                    SaveLicense(appReg.LicenseInfo);
                }
                else
                {
                    AppsVariables.ErrorState = 1;
                    Settings.Default.LicenseStatus = "App is not registered.";
                }
                proDialog.Close();
                DialogResult = true;
                Close();
            }));
        }

        /// <summary>
        /// Encrypts the password again from the box instead of reusing the earlier value; Save
        /// writes all these values to the user settings.
        /// </summary>
        private void SaveLoginInfo(string macid)
        {
            Settings.Default.UserEmail = txtEmail.Text;
            Settings.Default.UserName = txtFullName.Text;
            Settings.Default.Password = Fun.Encrypt(txtPasscode.Password, true);
            Settings.Default.Remember = true;
            Settings.Default.UserRegistered = 1;
            Settings.Default.LoginState = 1;
            Settings.Default.MachineId = macid;
            Settings.Default.Save();
        }
        /// <summary>
        /// The licence status is always stored; the key, registered flag and app variant are stored
        /// only when the server reports the app as registered.
        /// </summary>
        private void SaveLicense(LicenseInfo info)
        {
            Settings.Default.LicenseStatus = info.LicenseStatus;

            if (info.Registered)
            {
                Settings.Default.KeyId = txtKey.Text;
                Settings.Default.Registered = info.Registered;
                Settings.Default.AppRegistered = 1;
                Settings.Default.AppVariant = info.AppVariant;
            }

            Settings.Default.Save();
        }

        /// <summary>
        /// An empty OrderUrl is refilled from the setting's declared default before opening; no
        /// Save follows, so the refilled value lasts only for this session.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {

            if (string.IsNullOrEmpty(Settings.Default.OrderUrl))
            {
                Settings.Default.OrderUrl = Settings.Default.Properties["OrderUrl"].DefaultValue.ToString();
            }
            Process.Start(Settings.Default.OrderUrl);
        }

        /// <summary>
        /// Attached to the trial option's check events; neither handler does anything.
        /// </summary>
        private void Trial_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void Trial_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Same pattern as the order link: restore the default if empty, then open the address.
        /// </summary>
        private void LnkPrivacy_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(Settings.Default.PrivacyUrl))
            {
                Settings.Default.PrivacyUrl = Settings.Default.Properties["PrivacyUrl"].DefaultValue.ToString();
            }
            Process.Start(Settings.Default.PrivacyUrl);
        }

        /// <summary>
        /// Same pattern for the FAQ address.
        /// </summary>
        private void LnkFaq_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(Settings.Default.FaqUrl))
            {
                Settings.Default.FaqUrl = Settings.Default.Properties["FaqUrl"].DefaultValue.ToString();
            }
            Process.Start(Settings.Default.FaqUrl);
        }
    }
}
