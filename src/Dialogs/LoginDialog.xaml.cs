/*
 * Takes the login email and password, stores them in the settings and runs the main window's
 * licence check, closing when the answer's title contains "SUCCESS". A remembered user is logged
 * in as soon as the window loads. Sign-up opens from here, and if it succeeds, its saved values
 * fill the boxes.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ObsaTra.Models;
using ObsaTra.Properties;

namespace ObsaTra.Dialogs
{
    /// <summary>
    /// Interaction logic for LoginDialog.xaml
    /// </summary>
    public partial class LoginDialog : Window
    {
        /// <summary>
        /// Runs the licence check through AppAllowed and holds its answer in licenseInfo, which
        /// Login reads right after the await.
        /// </summary>
        private readonly MainWindow mainWindow;

        public LoginDialog(MainWindow main)
        {
            mainWindow = main;
            this.InitializeComponent();
            this.MouseLeftButtonDown += new MouseButtonEventHandler(Login_MouseLeftButtonDown);
        }

        private void Login_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void ExitBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// A remembered user is logged in at once.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            FocusManager.SetFocusedElement(this, txtEmail);
            // Login sets Remember after a success, so this replays the last credentials that
            // worked.
            if (Settings.Default.Remember)
            {
                FillFromSettings();
                await Login();
            }
        }

        private void FillFromSettings()
        {
            txtEmail.Text = Settings.Default.UserEmail;
            txtPasscode.Password = Settings.Default.Password;
        }

        private async void LoginBtn_Click(object sender, RoutedEventArgs e)
        {
            await Login();
        }

        /// <summary>
        /// AppAllowed loads the settings, sends them to the licence check and loads the engine
        /// list. The check's answer is then in mainWindow.licenseInfo.
        /// </summary>
        private async Task Login()
        {
            lblError.Visibility = Visibility.Hidden;
            if (!Fun.IsValidEmail(txtEmail.Text))
            {
                lblError.Text = "Please enter valid email.";
                lblError.Visibility = Visibility.Visible;
                return;
            }
            // Only an empty box is refused, and the password is neither trimmed nor checked
            // further.
            if (txtPasscode.Password.Length == 0)
            {
                lblError.Text = "Please enter password.";
                lblError.Visibility = Visibility.Visible;
                return;
            }
            // The email is set before AppAllowed, which loads the settings, so the check uses the
            // address just typed.
            Settings.Default.UserEmail = txtEmail.Text;
            // The settings keep the password encrypted, as sign-up sends and saves it. A remembered
            // one is already encrypted in the box.
            if (txtPasscode.Password != Settings.Default.Password)
            {
                Settings.Default.Password = Fun.Encrypt(txtPasscode.Password, true);
            }
            grpLogin.IsEnabled = false;
            await mainWindow.AppAllowed();
            Response<object> resp = mainWindow.licenseInfo;
            if (resp.title.Contains("SUCCESS"))
            {
                // LoginState and Remember are saved together, so the next start fills the boxes
                // and logs in without input.
                Settings.Default.LoginState = 1;
                Settings.Default.Remember = true;
                Settings.Default.Save();
                Close();
                return;
            }
            // A failure sets LoginState to 0 without saving, shows the server's msg and re-enables
            // the form for another try.
            Settings.Default.LoginState = 0;
            lblError.Text = resp.msg;
            lblError.Visibility = Visibility.Visible;
            grpLogin.IsEnabled = true;
        }

        private void SignupBtn_Click(object sender, RoutedEventArgs e)
        {
            SignupDialog signupDialog = new SignupDialog(mainWindow)
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = this
            };
            // Only a sign-up that returns true refills the boxes from what it left in the
            // settings. Logging in still takes a press of Login.
            if (signupDialog.ShowDialog() == true)
            {
                FillFromSettings();
            }
        }
    }
}
