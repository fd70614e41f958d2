/*
 * Collects email addresses, phone numbers or custom regex matches from web pages and shows them in
 * a WPF window. A run starts either from a URL list (typed or read from a file) or from keywords
 * that are turned into search-engine result URLs taken from a JSON engine list. Pages are fetched
 * with HttpClient, their links are gathered and followed level by level up to the scan depth, and
 * the chosen pattern runs over each page. Matches go into static lists bound to ListViews, with
 * counters, a duplicate toggle and filter dialogs, and can be saved as CSV, text or XLSX once the
 * license check reports the app as registered. StartProgress and EndProgress bracket every job and
 * share flags such as IsProcessing, stopProcess and TaskCancellingOrPausing with the pause and
 * stop handlers.
 */
using ArrayToExcel;
using LINQtoCSV;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using ObsaTra.Dialogs;
using ObsaTra.Models;
using ObsaTra.Properties;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace ObsaTra
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Per-user folder under the roaming application-data path. AppAllowed creates it when it
        /// is missing, LoadSettings builds the default auto-save CSV path inside it, and
        /// double-clicking the save path box opens it.
        /// </summary>
        private string AutoSaveDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Dorvivan\\" + AppsVariables.App_Name;
        /// <summary>
        /// Starting folder for the folder picker in btnInitialDir_Click; the file-open dialog
        /// starts from TxtInitialDir instead.
        /// </summary>
        public string InitialDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        /// <summary>
        /// Measures run time for the status bar. StartProgress restarts it, pause and EndProgress
        /// stop it, and resume starts it again without resetting.
        /// </summary>
        private readonly Stopwatch Stop_Watch = new Stopwatch();
        private const string RegExPatternUrl = @"(https?://|www\.)([\w-]+\.)+[\w-]+([\w\-\.\/\?\%\&\=\+\;\#\,\!\?]*)";
        /// <summary>
        /// Upper-case classes match lower-case text only because every regex here is built with
        /// IgnoreCase. The top-level domain is 2 to 6 letters.
        /// </summary>
        private const string RegExPatternEmail = @"[A-Z0-9._%+-]+@[A-Z0-9.-]+\.[A-Z]{2,6}";
        /// <summary>
        /// Structure: an optional leading 0 or 1, a three-digit group starting 2-9 with or without
        /// parentheses, then groups of 3 and 4 digits, each optionally preceded by a dash, space or
        /// dot. For example, (212) 555-0100 and 1.212.555.0100 both match.
        /// </summary>
        private const string RegExPatternPhone = @"[01]?[- .]?(\([2-9]\d{2}\)|[2-9]\d{2})[- .]?\d{3}[- .]?\d{4}";
        /// <summary>
        /// The list bound to the result ListView. Several places replace it with a new list (dedup,
        /// the unique and all toggles), and each replacement is followed by resetting ItemsSource
        /// and the collection view.
        /// </summary>
        internal static List<EmailDetail> EmailList = new List<EmailDetail>();
        /// <summary>
        /// Default collection views over the bound lists. A plain List raises no change
        /// notifications, so each view is refreshed after its list changes.
        /// </summary>
        private System.ComponentModel.ICollectionView UrlView;
        private System.ComponentModel.ICollectionView EmailView;
        private System.ComponentModel.ICollectionView LocationView;
        /// <summary>
        /// Mirrors the Auto Start checkbox; the file-load path reads the checkbox itself when
        /// deciding whether to start a run.
        /// </summary>
        private bool auto_start = false;
        /// <summary>
        /// When true, the full list with duplicates stays visible and the unique count comes from a
        /// grouped copy. When false, the list is collapsed to the first occurrence of each EmailId
        /// as results arrive and again at the end.
        /// </summary>
        private bool list_dupes = true;
        /// <summary>
        /// Set by Stop. The file reader, the fetch loops and the filter loop poll it and break out
        /// early. StartProgress and InitiateStart clear it.
        /// </summary>
        private bool stopProcess = false;
        public String CurrentFilePath = "";
        /// <summary>
        /// Scratch lists for ReadFileContentForUrls: UrlsFetched holds raw lines or document
        /// matches, and UrlsHolder holds regex matches before restricted-term filtering.
        /// </summary>
        private static List<String> UrlsFetched = new List<String>();
        static readonly List<String> UrlsHolder = new List<string>();
        /// <summary>
        /// Set whenever results are regrouped. EmailAllList points at the list that still includes
        /// duplicates, and EmailUniqueList at a grouped copy used for the unique count and the Show
        /// Unique view.
        /// </summary>
        private static List<EmailDetail> EmailAllList { get; set; }
        private static List<EmailDetail> EmailUniqueList { get; set; }
        /// <summary>
        /// Entries for the file-type combo. Their order matches the filter pairs of the open
        /// dialog, so the selected index plus one becomes the dialog's FilterIndex.
        /// </summary>
        internal static List<FileFilterList> FileExtensions = new List<FileFilterList>();
        /// <summary>
        /// Read by OpenEmailFilterDialog after a filter dialog closes: Checked flags on domain and
        /// user entries select rows, and EmailNumberFilter is copied in as-is. StartProgress clears
        /// all three.
        /// </summary>
        internal static List<EmailDomainStats> EmailDomainFilter = new List<EmailDomainStats>();
        internal static List<EmailUserStats> EmailUserFilter = new List<EmailUserStats>();
        internal static List<EmailDetail> EmailNumberFilter = new List<EmailDetail>();
        /// <summary>
        /// Running serial number for result rows. Each converted item takes the current value and
        /// then increments it, so after n items it equals n+1, which is why the counters subtract
        /// one.
        /// </summary>
        int ctrSno = 1;
        /// <summary>
        /// Crawl level of the pass in progress, written on each finished URL row. All concurrent
        /// fetches share it, so it reflects the current pass, not a value per task.
        /// </summary>
        int level = 1;
        /// <summary>
        /// Seconds used both as the HttpClient timeout and as the regex match timeout.
        /// </summary>
        double TimeOutSpan = 15;
        /// <summary>
        /// regex is the URL matcher for file reading. RegExEmail holds whichever item pattern
        /// InitiateStart picked, and RegExUrl and RegExUrlWeb are the link finders for keyword and
        /// website mode.
        /// </summary>
        private Regex regex;
        Regex RegExEmail;
        Regex RegExUrl;
        Regex RegExUrlWeb;
        /// <summary>
        /// Every URL queued or discovered in the current run. ExtractUrls skips links already
        /// present and locks it because several fetches run at once.
        /// </summary>
        List<string> ExtractedUrls = new List<string>();
        /// <summary>
        /// URLs finished for the current keyword. Its count is compared against max_urls to stop
        /// keyword crawls, and KeywordsExtractor clears it for each keyword.
        /// </summary>
        List<string> ExtractedUrlsKeyword = new List<string>();
        List<MainContentList> ExtractedEmails = new List<MainContentList>();
        /// <summary>
        /// FinishedUrlList is what the URL ListView shows during a run. EndProgress copies it into
        /// UrlList, which RestoreFileList uses to undo a clear.
        /// </summary>
        static List<UrlDetail> UrlList = new List<UrlDetail>();
        static List<UrlDetail> FinishedUrlList = new List<UrlDetail>();
        /// <summary>
        /// Captures an href value in quotes or unquoted as group 1, which GetUrls takes.
        /// </summary>
        private static string hrefPattern = "<a href\\s*=\\s*(?:[\"'](?<1>[^\"']*)[\"']|(?<1>[^>\\s]+))";
        /// <summary>
        /// When set, WebsiteExtractor stops after the start pages and does not fetch their links.
        /// </summary>
        private bool ScanOnlyUrls = false;
        /// <summary>
        /// Crawl depth from the settings spinner. After the start pages at level 0, both extractors
        /// run further passes up to level ScanDepth.
        /// </summary>
        double ScanDepth = 3;
        /// <summary>
        /// When set, ExtractUrls drops links whose host differs from the page they were found on.
        /// </summary>
        private bool ScanDomainUrls = true;
        /// <summary>
        /// Created fresh for each run. Pause, resume and cancel go through it, and fetch tasks
        /// check its token between pages.
        /// </summary>
        private PauseOrCancelTokenSource cts;
        /// <summary>
        /// Email, Phone or Data as chosen by InitiateStart. It decides how matches are converted
        /// into rows and which captions ChangeCaptions shows.
        /// </summary>
        internal static string CurrentExtractCommand = "Email";
        /// <summary>
        /// Icon path stored on each result row; InitiateStart switches it to the phone icon for
        /// phone runs.
        /// </summary>
        private string _imgSource = "/Assets/default/mail.png";
        /// <summary>
        /// GenerateInitialUrls appends the id of each checked engine here.
        /// </summary>
        List<string> SeList = new List<string>();
        /// <summary>
        /// lstSeView and lstLocationView back the engine checklist and the location combo built by
        /// LoadSE; se is the deserialized engine definition that GenerateInitialUrls reads.
        /// </summary>
        List<SeViewList> lstSeView { set; get; }
        List<LocationViewList> lstLocationView { set; get; }
        Root se { set; get; }

        /// <summary>
        /// True for keyword runs. It picks the link regex in GetUrls, adds host-fragment filtering
        /// in ExtractUrls, and enables the max_urls limit.
        /// </summary>
        bool ExtractKeyword = true;
        /// <summary>
        /// Count shown in the progress dialog text.
        /// </summary>
        int uniqueEmails = 0;
        /// <summary>
        /// Size of ExtractedUrls after the latest addition, shown as the denominator of scanned
        /// URLs.
        /// </summary>
        int urlsQ = 0;
        /// <summary>
        /// Instance copy of the command, also set by the option handlers; ExtractAndListEmails
        /// checks it to decide on the @ precheck and restricted-term filtering.
        /// </summary>
        string ExtractCommand = "Email";
        internal static string AutoSaveDirTxt = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Dorvivan\\" + AppsVariables.App_Name;
        /// <summary>
        /// True from StartProgress until the run ends or Stop is pressed. Command handlers return
        /// early while it is set, so shortcuts cannot start a second job.
        /// </summary>
        internal static bool IsProcessing = false;
        /// <summary>
        /// One-second DispatcherTimer that updates elapsed time and memory use; StartProgress
        /// creates a new one for each run.
        /// </summary>
        DispatcherTimer timer;
        /// <summary>
        /// Set on pause or stop. It makes UpdateListNext drop results and ExtractAndListEmails stop
        /// matching, and makes UpdateProgress show the full progress dialog.
        /// </summary>
        bool TaskCancellingOrPausing = false;
        /// <summary>
        /// Cap on finished URLs per keyword in keyword mode, read from the Max Urls slider at
        /// start.
        /// </summary>
        int max_urls = 2000;
        internal static string CurrentFile = "";
        /// <summary>
        /// Chooses between a one-column save (Data) and a three-column save (Data, SourceUrl,
        /// Origin).
        /// </summary>
        bool SaveAllColumns = false;
        /// <summary>
        /// Double-click counter for the status-bar reset in Status_MouseDoubleClick.
        /// </summary>
        int resetApp = 0;
        /// <summary>
        /// Result pages per engine and keyword. GenerateInitialUrls always queues pages 1 to 5 and
        /// adds pages 6 to 10 only when this value reaches each of them.
        /// </summary>
        int ScanPage = 5;
        /// <summary>
        /// When true, UpdateProgress shows the progress dialog instead of the inline status bar.
        /// Saves and a double-click on the status progress bar set it, and each run start clears
        /// it.
        /// </summary>
        internal static bool OpenProDialog = false;
        /// <summary>
        /// Snapshot of the final results taken in EndProgress. Filters rebuild from it, and undo
        /// and clear-filter restore it.
        /// </summary>
        List<EmailDetail> EmailHolder = new List<EmailDetail>();
        /// <summary>
        /// Reused across updates. ShowProgressBar replaces it with a new instance when it is not
        /// visible, and HideProgressBar closes it.
        /// </summary>
        ProgressDialog proDialog = new ProgressDialog();
        /// <summary>
        /// Shared error log. Several writers stop adding once it holds more than 100 entries.
        /// </summary>
        internal static List<ErrorLog> err_logs = new List<ErrorLog>();
        /// <summary>
        /// Last verify response and its LicenseInfo, assigned on the UI thread in AppVerification.
        /// </summary>
        public Response<object> licenseInfo { get; set; }
        public LicenseInfo li { get; set; }
        /// <summary>
        /// Set by the filter dialogs. OpenEmailFilterDialog reads FilterApplied and wraps
        /// FilterCount back to 0 when it reaches 2.
        /// </summary>
        internal static bool FilterApplied = false;
        internal static int FilterCount = 0;
        /// <summary>
        /// Fills the file-type combo. FileExtensions is static, so each construction of MainWindow
        /// appends four more entries to the same list.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            foreach (string name in new[] { "All Supported Files", "Word Files (97-2003)", "Word Files (2007 or later)", "Rich Text File" })
            {
                FileExtensions.Add(new FileFilterList() { Name = name });
            }
            cmbFileFilter.ItemsSource = FileExtensions;
            cmbFileFilter.DisplayMemberPath = "Name";
        }

        /// <summary>
        /// Opens the non-modal login dialog and blocks paste into the Max Urls slider. The rest of
        /// startup (settings, license and engine list) lives in the public AppAllowed.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            AppLogin();
            // Paste into the Max Urls slider is marked handled by IgnorePaste, so it does nothing.
            txtMaxUrl.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, IgnorePaste));
        }

        private void IgnorePaste(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }
        /// <summary>
        /// Downloads the engine definition JSON and builds the engine checklist and the location
        /// list. It is async void, so AppAllowed returns before these lists exist, and
        /// GenerateInitialUrls returns nothing while se is still null.
        /// </summary>
        private async void LoadSE(string url)
        {
            string json = "";
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    // Sets TLS 1.2 on the process-wide ServicePointManager, which affects every
                    // later HTTP request in the app.
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                    client.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (compatible; PriraRia/1.0; FenroVia/1.0)");
                    client.Timeout = TimeSpan.FromSeconds(TimeOutSpan);
                    using (HttpResponseMessage response = await client.GetAsync(url))
                    using (HttpContent content = response.Content)
                    {
                        json = await content.ReadAsStringAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog el = new ErrorLog() { Err_Brief = ex.Message, Err_Detail = ex.ToString(), Err_Func = "On LoadSE at " + DateTime.Now };
                err_logs.Add(el);
            }


            // A network failure or an empty body falls back to the JSON bundled in the resources,
            // so the lists still fill offline.
            if (string.IsNullOrEmpty(json)) { json = Properties.Resources.se; }

            // Expects SearchEngines.SE (engine entries with an id and page templates p1 to p10)
            // and SearchEngines.SL (location code and name pairs).
            se = JsonConvert.DeserializeObject<Root>(json);

            List<SeViewList> SeViewList = new List<SeViewList>();

            foreach (SE item in se.SearchEngines.SE)
            {
                // Every engine starts checked.
                SeViewList.Add(new SeViewList() { Name = item.id, IsChecked = true });
            }
            lstSeView = SeViewList;
            lstSeList.ItemsSource = lstSeView;

            List<LocationViewList> LocationViewList = new List<LocationViewList>();
            // A fixed first entry with code www stands for the current location and is the only
            // entry checked at first.
            LocationViewList.Add(new LocationViewList() { Code = "www", Name = "Current Location", IsChecked = true });
            foreach (SL item in se.SearchEngines.SL)
            {
                LocationViewList.Add(new LocationViewList() { Code = item.Code, Name = item.Name, IsChecked = false });
            }
            lstLocationView = LocationViewList;

            cmbLocations.ItemsSource = lstLocationView;
        }

        /// <summary>
        /// Declining the prompt cancels the close. Accepting shuts down the whole application,
        /// which also closes any open dialogs.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (Fun.Alert("Exiting ...", "Do you want to exit app?", "YES").ShowDialog() == false)
            {
                e.Cancel = true;
                return;
            }
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Posts the login details to the verify endpoint on the main server and retries once on
        /// the fallback server when the response title contains Error. The result is applied on the
        /// UI thread: license state goes into saved settings, and the alert menu shows truncated
        /// update and custom messages.
        /// </summary>
        private async Task AppVerification()
        {
            licenseInfo = null;
            string mId = Settings.Default.MachineId;
            // A stored machine id wins. Otherwise one is generated from hardware information for
            // this call; it is not saved here.
            if (string.IsNullOrEmpty(mId)) { mId = HardwareInfo.GenerateUID(AppsVariables.App_Code); }
            Json CustLogin = new Json { Password = Settings.Default.Password, AppId = AppsVariables.App_Id, AppCode = AppsVariables.App_Code, AppName = AppsVariables.App_Name, MachineId = mId, AppRelease = AppsVariables.App_Revision, Email = Settings.Default.UserEmail };
            var resp = await LicenseClient.PostRequest(CustLogin, AppsVariables.ApiBase + "verify", Settings.Default.ApiServer);
            if (resp.title.Contains("Error"))
            {
                resp = await LicenseClient.PostRequest(CustLogin, AppsVariables.ApiBase + "verify", Settings.Default.ApiFallServer);
            }
            await this.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                licenseInfo = resp;
                li = resp.LicenseInfo;
                if (li != null)
                {
                    Settings.Default.LicenseStatus = li.LicenseStatus;
                    Settings.Default.Registered = li.Registered;
                    // AppRegistered is reset to 0 first and set to 1 only for a registered
                    // license, so an unregistered response clears an earlier flag.
                    Settings.Default.AppRegistered = 0;
                    if (li.Registered)
                    {
                        Settings.Default.AppVariant = li.AppVariant;
                        Settings.Default.AppRegistered = 1;
                        Settings.Default.KeyId = li.KeyId;
                    }
                    Settings.Default.Save();
                    AppsVariables.Update_Message = li.UpdateMsg;
                    AppsVariables.Custom_Message = li.CustomMsg;
                    // All alert items start hidden, and each non-empty message reopens the panel
                    // and its own button.
                    mnuAlertPanel.Visibility = Visibility.Collapsed;
                    this.btnCustomAlert.Visibility = Visibility.Collapsed;
                    this.btnUpdateAlert.Visibility = Visibility.Collapsed;

                    if (!String.IsNullOrEmpty(AppsVariables.Update_Message))
                    {
                        mnuAlertPanel.Visibility = Visibility.Visible;
                        // The header shows the first 20 characters plus an ellipsis. Math.Min
                        // keeps Substring in range: a 12-character message shows all 12 characters
                        // followed by "...".
                        btnUpdateAlert.Header = AppsVariables.Update_Message.Substring(0, Math.Min(20, AppsVariables.Update_Message.Length)) + "...";
                        this.btnUpdateAlert.Visibility = Visibility.Visible;
                    }

                    if (!String.IsNullOrEmpty(AppsVariables.Custom_Message))
                    {
                        mnuAlertPanel.Visibility = Visibility.Visible;
                        btnCustomAlert.Header = AppsVariables.Custom_Message.Substring(0, Math.Min(20, AppsVariables.Custom_Message.Length)) + "...";
                        this.btnCustomAlert.Visibility = Visibility.Visible;
                    }
                }
            }));
        }

        /// <summary>
        /// Gate for saving. Without a login it opens the login dialog, which is non-modal, so this
        /// call does not wait for it. An unregistered user is prompted and sent to signup when no
        /// user account exists, or to registration otherwise. It returns the Registered setting as
        /// it stands afterwards, so a non-modal registration opened here still yields false this
        /// time.
        /// </summary>
        private bool AuthenticateApp()
        {
            if (Settings.Default.LoginState.Equals(0))
            {
                AppLogin();
            }
            try
            {
                if (!Settings.Default.Registered && Settings.Default.UserRegistered == 0)
                {
                    Fun.Alert("Register App ...", "To unlock save option register app.", "OK").ShowDialog();
                    AppSignup();
                }
                else if (!Settings.Default.Registered)
                {
                    Fun.Alert("Register App ...", "To unlock save option register app.", "OK").ShowDialog();
                    AppRegister();
                }
            }
            catch (Exception ex)
            {
                ErrorLog el = new ErrorLog() { Err_Brief = ex.Message, Err_Detail = ex.ToString(), Err_Func = "On AApp at " + DateTime.Now };
                err_logs.Add(el);
            }
            return Settings.Default.Registered;
        }

        private void AppLogin()
        {
            LoginDialog loginDialog = new LoginDialog(this)
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current.MainWindow
            };
            loginDialog.Show();
        }
        /// <summary>
        /// Runs after login. It loads settings, disables the register controls while the license is
        /// verified, then shows the result and makes sure the auto-save folder exists. LoadSE
        /// starts last and is not awaited.
        /// </summary>
        public async Task AppAllowed()
        {
            LoadSettings(false);
            btnRegister.IsEnabled = false;
            mnuActivate.IsEnabled = false;
            btnRegister.Header = "Getting License Info...";
            mnuUserPanel.Label = Settings.Default.UserName;
            await AppVerification();
            await this.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                if (Settings.Default.Registered)
                {
                    btnRegister.Header = "License Info";
                    btnManage.Visibility = Visibility.Visible;
                }
                else
                {
                    btnRegister.Header = "Register App";
                    btnManage.Visibility = Visibility.Collapsed;
                }
                btnRegister.IsEnabled = true;
                mnuActivate.IsEnabled = true;
                if (!System.IO.Directory.Exists(AutoSaveDir)) { System.IO.Directory.CreateDirectory(AutoSaveDir); }
            }));
            LoadSE(Settings.Default.SeUrl);
        }
        /// <summary>
        /// Modal signup. On success it updates the user label and, when the app is not registered
        /// and ErrorState is 1, goes on to registration.
        /// </summary>
        private void AppSignup()
        {
            SignupDialog signupDialog = new SignupDialog(this)
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current.MainWindow
            };
            var result = signupDialog.ShowDialog();
            if (result.HasValue && result.Value)
            {
                mnuUserPanel.Label = Settings.Default.UserName;
                if (Settings.Default.AppRegistered == 0 && AppsVariables.ErrorState == 1)
                {
                    AppRegister();
                }
            }
        }

        /// <summary>
        /// Non-modal, so callers continue before registration completes.
        /// </summary>
        private void AppRegister()
        {
            RegistrationDialog registerDialog = new RegistrationDialog(this)
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current.MainWindow
            };
            registerDialog.Show();
        }

        private void btnRegister_Click(object sender, RoutedEventArgs e)
        {
            AppRegister();
        }

        private void btnManage_Click(object sender, RoutedEventArgs e)
        {
            // Process.Start with a URL hands it to the shell, which opens the default browser.
            Process.Start(AppsVariables.UserDashboardUrl);
        }

        private void mnuActivate_Click(object sender, RoutedEventArgs e)
        {
            AppRegister();
        }

        private void AppAbout()
        {
            AboutDialog aboutDialog = new AboutDialog()
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current.MainWindow
            };
            aboutDialog.Show();
        }

        /// <summary>
        /// Shows only one tab of the contact dialog: Issue, Feature, or Enquiry for any other
        /// value.
        /// </summary>
        internal static void AppContact(string feed)
        {
            ContactDialog contactDialog = new ContactDialog()
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current.MainWindow
            };
            if (feed.Equals("Issue"))
            {
                contactDialog.tabEnquiry.Visibility = Visibility.Collapsed;
                contactDialog.tabFeature.Visibility = Visibility.Collapsed;
            }
            else if (feed.Equals("Feature"))
            {
                contactDialog.tabEnquiry.Visibility = Visibility.Collapsed;
                contactDialog.tabIssue.Visibility = Visibility.Collapsed;
            }
            else
            {
                contactDialog.tabIssue.Visibility = Visibility.Collapsed;
                contactDialog.tabFeature.Visibility = Visibility.Collapsed;
            }
            contactDialog.Show();
        }

        private void AppUpdate()
        {
            UpdateDialog updateDialog = new UpdateDialog()
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current.MainWindow
            };
            updateDialog.Show();
        }

        /// <summary>
        /// Keyboard command handlers mirror the ribbon buttons by raising their Click events, and
        /// do nothing while a run is in progress.
        /// </summary>
        private void AddFiles_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsProcessing) { return; }
            btnLoadUrls.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        private void SaveCsv_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsProcessing) { return; }
            if (EmailList.Count == 0)
            {
                Fun.Alert("Saving Result ...", "There is no data in ITEM LIST to save.", "OK").ShowDialog();
                return;
            }
            // Saving is refused unless registration is confirmed.
            if (!AuthenticateApp()) { return; }
            SaveCsvNow();
        }

        private void ExitApp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsProcessing) { return; }
            if (Fun.Alert("Exiting ...", "Do you want to exit app?", "YES").ShowDialog().Value)
            {
                Application.Current.Shutdown();
            }
        }

        private void RunApp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsProcessing) { return; }
            btnStart.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        private void Help_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!IsProcessing)
            {
                // An empty stored URL falls back to the settings default before it is opened.
                if (string.IsNullOrEmpty(Settings.Default.SupportUrl)) { Settings.Default.SupportUrl = Settings.Default.Properties["SupportUrl"].DefaultValue.ToString(); }
                Process.Start(Settings.Default.SupportUrl);
            }
        }

        private void Settings_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsProcessing) { return; }
            // Switches between the first two ribbon tabs.
            if (RibbonWinWFEE.SelectedIndex == 0)
            {
                RibbonWinWFEE.SelectedIndex = 1;
            }
            else
            {
                RibbonWinWFEE.SelectedIndex = 0;
            }
        }

        private void Filters_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsProcessing) { return; }
            OpenEmailFilterDialog(OptEmail.IsChecked.Value);
        }

        private void Undo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsProcessing) { return; }
            RestoreFileList();
        }

        /// <summary>
        /// Writes status text into the progress dialog and decides where progress appears. While
        /// pausing or stopping, or when OpenProDialog is set, the dialog is shown and the inline
        /// bar hidden; otherwise the reverse. OpenProgButton swaps the dialog's progress bar for
        /// its button, which the save paths use after success.
        /// </summary>
        private void UpdateProgress(string fileName, string title, bool OpenProgButton = false)
        {
            proDialog.Title = title;
            proDialog.lblProStatus.Text = fileName;
            proDialog.pbStatus.Visibility = Visibility.Visible;
            if (TaskCancellingOrPausing || OpenProDialog)
            {
                proDialog.Visibility = Visibility.Visible;
                pbCalculationProgress.Visibility = Visibility.Collapsed;
            }
            else
            {
                proDialog.Visibility = Visibility.Hidden;
                pbCalculationProgress.Visibility = Visibility.Visible;
            }
            if (OpenProgButton)
            {
                proDialog.btnProg.Visibility = Visibility.Visible;
                proDialog.pbStatus.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Picks one file, extracts URLs from it off the UI thread and puts them in the URL box,
        /// then starts the run when Auto Start is ticked. It does nothing in keyword mode.
        /// </summary>
        private void BtnAddFilesUrls_Click(object sender, RoutedEventArgs e)
        {
            if (OptKeywords.IsChecked.Value) { return; }
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Multiselect = false,
                DefaultExt = ".docx",
                InitialDirectory = TxtInitialDir.Text,
                FilterIndex = cmbFileFilter.SelectedIndex + 1,
                Filter = "All Supported Files |*.doc;*.docx;*.rtf;*.xml;*.txt;*.ini;*.log;*.csv;*.sql;*.html;*.html|Word Files (97-2003)[*.doc]|*.doc|Word Files (2007 or later)[*.docx]|*.docx|Rich Text File (*.rtf)|*.rtf"
            };
            var result = openFileDialog.ShowDialog();
            // A cancelled dialog returns false and ends here.
            if (result.HasValue && !result.Value)
            {
                return;
            }
            auto_start = ChkAutoStart.IsChecked.Value;
            string fileUrl = openFileDialog.FileName;
            // The restricted lists must exist before reading, because ReadFileContentForUrls
            // filters with them.
            if (!string.IsNullOrEmpty(fileUrl)) { GenerateRestrictedUrls(); }
            string urlrawlist = "";
            // StartProgress empties every result list, so loading a file also discards earlier
            // results.
            StartProgress();
            // StartNew with an async lambda returns a Task wrapping the inner task, and nothing
            // awaits it. UI updates are sent back through Dispatcher.Invoke.
            Task.Factory.StartNew(async () =>
            {
                urlrawlist = await ReadFileContentForUrls(fileUrl);
                Action progress = () =>
                {
                    lstRawUrls.Text = urlrawlist;
                    EndProgress();
                    if (ChkAutoStart.IsChecked.Value)
                    {
                        btnStart.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    }
                };
                this.Dispatcher.Invoke(progress);
            });
        }

        /// <summary>
        /// Returns normalized URLs from the file, one per line. Word files go through a text
        /// extractor and the URL regex; other files are read line by line, joined with spaces and
        /// matched. Matches are filtered by restricted terms and passed through FixUrls. The work
        /// is synchronous and the result is wrapped in a completed Task. Any exception is
        /// swallowed, and whatever text was gathered so far is returned, which can be raw document
        /// text or an empty string.
        /// </summary>
        private Task<string> ReadFileContentForUrls(string filePath)
        {
            string fileContent = "";
            regex = new Regex(RegExPatternUrl, RegexOptions.IgnoreCase);
            UrlsFetched.Clear();
            UrlsHolder.Clear();
            try
            {
                if (filePath.EndsWith(".doc", StringComparison.OrdinalIgnoreCase) || filePath.EndsWith(".docx", StringComparison.OrdinalIgnoreCase) || filePath.EndsWith(".docm", StringComparison.OrdinalIgnoreCase))
                {
                    Code7248.word_reader.TextExtractor txtExtractor = new Code7248.word_reader.TextExtractor(filePath);
                    fileContent = txtExtractor.ExtractText();
                    UrlsFetched = regex.Matches(fileContent).Cast<Match>().Select(m => m.Value).ToList();
                    UrlsHolder.AddRange(UrlsFetched);
                }
                else
                {
                    foreach (String line in System.IO.File.ReadLines(filePath))
                    {
                        if (stopProcess) { break; }
                        UrlsFetched.Add(line);
                    }
                    fileContent = String.Join(" ", UrlsFetched);
                    var UrlMatches = regex.Matches(fileContent).Cast<Match>().Select(m => m.Value);
                    UrlsHolder.AddRange(UrlMatches);
                }
                // lstRestricted1 entries are matched with EndsWith here, and lstRestricted2
                // entries anywhere in the text. For example, a match ending in .pdf, or one
                // containing cdn., is removed.
                List<string> UrlsFinal = UrlsHolder.Where(t => !AppsVariables.lstRestricted1.Any(d => t.EndsWith(d))).ToList();
                UrlsFinal = UrlsFinal.Where(t => !AppsVariables.lstRestricted2.Any(d => t.Contains(d))).ToList();
                fileContent = string.Join(Environment.NewLine, UrlsFinal);
                // Joining and splitting again on newlines drops empty entries.
                var lines = fileContent.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                List<string> urlFixed = FixUrls(lines);
                fileContent = string.Join(Environment.NewLine, urlFixed);
                return Task.FromResult(fileContent);
            }
            catch
            {
            }
            return Task.FromResult(fileContent);
        }

        private List<string> FixUrls(string[] lines)
        {
            List<string> lstUrl = new List<string>();
            foreach (var line in lines)
            {
                string curLine = line.ToLower().Trim();
                if (!curLine.StartsWith("https://") && !curLine.StartsWith("http://") && !curLine.StartsWith("www."))
                {
                    curLine = "http://www." + curLine;
                }
                else
                {
                    if (curLine.StartsWith("https://") && !curLine.StartsWith("https://www."))
                    {
                        curLine = curLine.Replace("https://", "https://www.");
                    }
                    if (curLine.StartsWith("http://") && !curLine.StartsWith("http://www."))
                    {
                        curLine = curLine.Replace("http://", "http://www.");
                    }
                    if (curLine.StartsWith("www."))
                    {
                        curLine = curLine.Replace("www.", "http://www.");
                    }
                    if (curLine.Contains("&amp;"))
                    {
                        curLine = curLine.Replace("&amp;", "&");
                    }
                    if (curLine.Contains("#"))
                    {
                        curLine = curLine.Remove(curLine.IndexOf("#"));
                    }
                }
                // A line is dropped when it, or its http-to-https variant, is already listed. An
                // https form listed first therefore removes a later http form, but an http form
                // listed first keeps both.
                string notSSL = curLine.Replace("http://www.", "https://www.");
                if (!(lstUrl.Contains(curLine) || lstUrl.Contains(notSSL)))
                {
                    lstUrl.Add(curLine);
                }
            }
            return lstUrl;
        }

        private string FixSingleUrl(string url, int depth)
        {
            url = url.ToLower();
            if (url.StartsWith("https://") && !url.StartsWith("https://www.")) { url = url.Replace("https://", "https://www."); }
            if (url.StartsWith("http://") && !url.StartsWith("http://www.")) { url = url.Replace("http://", "http://www."); }
            if (url.StartsWith("www.")) { url = url.Replace("www.", "https://www."); }
            if (url.EndsWith(".")) { url = url.Remove(url.LastIndexOf(".")); }
            if (url.EndsWith("/")) { url = url.Remove(url.LastIndexOf("/")); }
            if (url.EndsWith(";")) { url = url.Remove(url.LastIndexOf(";")); }
            if (url.Contains("#")) { url = url.Remove(url.IndexOf("#")); }
            if (depth == 0)
            {
                if (url.Contains("&")) { url = url.Remove(url.IndexOf("&")); }
            }
            return url;
        }

        private string GetBaseDomain(string url)
        {
            url = FixSingleUrl(url, 0);
            Uri targetUri;
            var domain = "";
            if (Uri.TryCreate(url, UriKind.Absolute, out targetUri))
            {
                domain = targetUri.Authority;
            }
            return domain;
        }

        private static string GetAbsoluteUrlString(string baseUrl, string url)
        {
            if (url.StartsWith("http://") || url.StartsWith("https://") || url.StartsWith("www."))
            {
                return url;
            }
            else
            {
                try
                {
                    Uri uri = new Uri(url, UriKind.RelativeOrAbsolute);
                    if (!uri.IsAbsoluteUri)
                        uri = new Uri(new Uri(baseUrl), uri);
                    return uri.ToString();
                }
                catch
                {
                }
            }
            return "";
        }

        /// <summary>
        /// Keyword mode takes every URL-shaped text in the page. Website mode takes the href values
        /// of anchor tags and drops fragment-only, mailto:, tel: and javascript: links. Both then
        /// remove anything containing a term from any of the three restricted lists and drop exact
        /// duplicates, keeping the first occurrence.
        /// </summary>
        private List<string> GetUrls(string content)
        {
            List<string> UrlCapture = new List<string>();
            if (ExtractKeyword)
            {
                UrlCapture = RegExUrl.Matches(content).Cast<Match>().Select(m => m.Value).ToList();
            }
            else
            {
                UrlCapture = RegExUrlWeb.Matches(content).Cast<Match>().Select(m => m.Groups[1].Value).ToList();
                UrlCapture = UrlCapture.Where(href => !href.StartsWith("#")).ToList();
                UrlCapture = UrlCapture.Where(href => !href.StartsWith("mailto:")).ToList();
                UrlCapture = UrlCapture.Where(href => !href.StartsWith("tel:")).ToList();
                UrlCapture = UrlCapture.Where(href => !href.StartsWith("javascript:")).ToList();
            }
            // Case-insensitive substring tests; here file-type endings match anywhere in a link,
            // not only at its end.
            UrlCapture = UrlCapture.Where(t => !AppsVariables.lstRestricted1.Any(d => t.ToLower().Contains(d.ToLower()))).ToList();
            UrlCapture = UrlCapture.Where(t => !AppsVariables.lstRestricted2.Any(d => t.ToLower().Contains(d.ToLower()))).ToList();
            UrlCapture = UrlCapture.Where(t => !AppsVariables.lstRestricted3.Any(d => t.ToLower().Contains(d.ToLower()))).ToList();
            UrlCapture = UrlCapture.GroupBy(x => x).Select(x => x.First()).ToList();
            return UrlCapture;
        }

        /// <summary>
        /// Runs the active item regex over a page and returns one entry per match, tagged with the
        /// source URL and the query. In Email mode, pages without @ are skipped and matches
        /// containing a restricted term are left out; other modes keep every match. The loop runs
        /// on a pool thread and stops early on pause or stop. A regex timeout ends the loop and
        /// keeps what was collected so far.
        /// </summary>
        private async Task<List<MainContentList>> ExtractAndListEmails(string content, PauseOrCancelToken ct, string url, string query)
        {
            List<MainContentList> response = new List<MainContentList>();
            if (!content.Contains("@") && ExtractCommand.Equals("Email")) { return response; }

            MatchCollection oEmails = RegExEmail.Matches(content);

            await Task.Run(() =>
            {
                try
                {
                    foreach (Match match in oEmails)
                    {
                        if (match.Success)
                        {
                            if (TaskCancellingOrPausing || stopProcess) { break; }
                            // Lowercased, so matches that differ only in case group together
                            // later.
                            string target = match.Value.ToLower();
                            if (ExtractCommand.Equals("Email"))
                            {
                                if (IsEmailValid(target, AppsVariables.lstRestricted1))
                                {
                                    response.Add(new MainContentList() { Email = target, Query = query, Url = url });
                                }
                            }
                            else
                            {
                                response.Add(new MainContentList() { Email = target, Query = query, Url = url });
                            }
                        }
                    }
                }
                catch (RegexMatchTimeoutException ex)
                {
                    ErrorLog el1 = new ErrorLog() { Err_Brief = ex.Message, Err_Detail = ex.ToString(), Err_Func = "On ExtractAndListEmails at " + DateTime.Now };
                    err_logs.Add(el1);
                }
            });
            return response;
        }

        private bool IsEmailValid(string email, List<string> restrictedList)
        {
            foreach (var restricted in restrictedList)
            {
                if (email.IndexOf(restricted) >= 0) { return false; }
            }
            return true;
        }

        /// <summary>
        /// GETs a page as text with a fresh HttpClient and the shared timeout. Any failure returns
        /// an empty string, which ExtractUrls treats as no page, and logs the URL unless the log
        /// already holds more than 100 entries. The token is not checked here; cancellation is
        /// checked between pages.
        /// </summary>
        private async Task<string> ExtractContent(string url, PauseOrCancelToken ct)
        {
            string result = "";
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                    client.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (compatible; PriraRia/1.0; FenroVia/1.0)");
                    client.Timeout = TimeSpan.FromSeconds(TimeOutSpan);
                    using (HttpResponseMessage response = await client.GetAsync(url))
                    using (HttpContent content = response.Content)
                    {
                        result = await content.ReadAsStringAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                if (err_logs.Count > 100) { return result; }
                ErrorLog el = new ErrorLog() { Err_Brief = ex.Message, Err_Detail = url, Err_Func = "On ExtractContent at " + DateTime.Now };
                // Locked because many fetches fail or finish at once on pool threads.
                lock (err_logs) { err_logs.Add(el); }
            }
            return result;
        }

        /// <summary>
        /// Fetches a page and returns its text plus its new links. Each link is made absolute,
        /// normalized with FixSingleUrl at the given depth, skipped if ExtractedUrls already holds
        /// it, and, in domain mode, skipped if its host differs from the page's. The new links are
        /// added to ExtractedUrls, so no later page queues them again. An empty page returns null;
        /// an exception after that returns what was built, possibly without links.
        /// </summary>
        private async Task<SearchList> ExtractUrls(string url, PauseOrCancelToken ct, int depth)
        {
            string content = await ExtractContent(url, ct);
            if (string.IsNullOrEmpty(content)) { return null; }

            List<string> list = GetUrls(content);

            if (list == null) { return null; }
            SearchList TempList = new SearchList()
            {
                CurrentContent = content,
            };
            // A HashSet, so a link repeated on the same page is kept once.
            HashSet<string> list2 = new HashSet<string>();
            try
            {
                foreach (string refer in list)
                {
                    if (stopProcess) { break; }
                    string browseRefer = GetAbsoluteUrlString(url, refer);
                    if (!string.IsNullOrEmpty(browseRefer))
                    {
                        var finalUrl = FixSingleUrl(browseRefer, depth);
                        lock (ExtractedUrls) { if (ExtractedUrls.Contains(finalUrl)) { continue; } }
                        if (ScanDomainUrls && GetBaseDomain(url) != GetBaseDomain(finalUrl)) { continue; }
                        list2.Add(finalUrl);
                    }
                }
                if (ExtractKeyword)
                {
                    var tmplst = list2.Where(t => !AppsVariables.lstRestricted2.Any(d => t.Contains(d)));
                    tmplst = tmplst.GroupBy(x => x).Select(x => x.First()).ToList();
                    TempList.CurrentLinks = tmplst.ToList();
                }
                else
                {
                    TempList.CurrentLinks = list2.ToList();
                }

                if (TempList.CurrentLinks.Count > 0)
                {
                    lock (ExtractedUrls)
                    {
                        // Links are marked as seen here, before they are fetched, so later pages
                        // do not queue them again; urlsQ follows the running total.
                        ExtractedUrls.AddRange(TempList.CurrentLinks);
                        urlsQ = ExtractedUrls.Count;
                    }
                }
                return TempList;
            }
            catch (Exception ex1)
            {
                if (err_logs.Count > 100) { return TempList; }
                ErrorLog el1 = new ErrorLog() { Err_Brief = ex1.Message, Err_Detail = ex1.StackTrace, Err_Func = "On ExtractUrls at" + DateTime.Now };
                err_logs.Add(el1);
            }
            return TempList;
        }


        /// <summary>
        /// Splits a match at @ into user and domain. The email pattern's character classes exclude
        /// @, so an email match holds exactly one @ and the split yields two parts.
        /// </summary>
        private EmailDetail ToEmailDetail(MainContentList item)
        {
            string[] email = item.Email.Split(new char[] { '@' });
            return new EmailDetail()
            {
                SrNo = ctrSno++,
                EmailId = item.Email,
                SourceFile = GetBaseDomain(item.Url),
                SourcePath = item.Url,
                Domain = email[1].ToLower(),
                User = email[0].ToLower(),
                Keyword = item.Query,
                ImgSource = _imgSource
            };
        }

        /// <summary>
        /// Used for phone and custom data: no user or domain is set here, so the domain and user
        /// filters have nothing to match on these rows.
        /// </summary>
        private EmailDetail ToDataDetail(MainContentList item)
        {
            return new EmailDetail()
            {
                SrNo = ctrSno++,
                EmailId = item.Email,
                SourceFile = GetBaseDomain(item.Url),
                SourcePath = item.Url,
                Keyword = item.Query,
                ImgSource = _imgSource
            };
        }

        /// <summary>
        /// The Phone and Custom Data options change the pattern and the command. Otherwise the email
        /// pattern and the "Email" command are used.
        /// </summary>
        private void InitiateStart()
        {
            string RegexPattern = RegExPatternEmail;
            CurrentExtractCommand = "Email";
            _imgSource = "/Assets/default/mail.png";
            if (OptPhone.IsChecked.Value)
            {
                CurrentExtractCommand = "Phone";
                RegexPattern = RegExPatternPhone;
                _imgSource = "/Assets/default/phone.png";
            }
            if (OptItem.IsChecked.Value)
            {
                CurrentExtractCommand = "Data";
                // The custom pattern is used as typed; btnStartUrls_Click validates it before
                // calling this method.
                RegexPattern = TxtRegExPatternCustom.Text;
            }

            ExtractCommand = CurrentExtractCommand;
            ChangeCaptions(CurrentExtractCommand);

            // New Regex objects are built for every run with the shared timeout, so a runaway
            // pattern throws RegexMatchTimeoutException instead of hanging.
            RegExEmail = new Regex(RegexPattern, RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase, TimeSpan.FromSeconds(TimeOutSpan));
            RegExUrl = new Regex(RegExPatternUrl, RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase, TimeSpan.FromSeconds(TimeOutSpan));
            // The pattern needs the literal text <a href, so anchors with another attribute before
            // href are not captured.
            RegExUrlWeb = new Regex(hrefPattern, RegexOptions.IgnoreCase, TimeSpan.FromSeconds(TimeOutSpan));
            UrlList.Clear();
            level = 0;
            stopProcess = false;
            // Scan settings are read once at start; the settings controls are disabled during the
            // run.
            ScanPage = Convert.ToInt32(txtScanPage.Value);
            ScanDepth = txtScanDepth.Value;
            ScanOnlyUrls = ChkScanOnlyUrls.IsChecked.Value;
            ScanDomainUrls = ChkScanDomain.IsChecked.Value;
            // The checked state of ChkSaveOnlyItems turns on the three-column save.
            SaveAllColumns = ChkSaveOnlyItems.IsChecked.Value;
        }

        /// <summary>
        /// Relabels menus, counters, the first grid column and the status icons for the chosen
        /// command. For Phone and Data the second grid column is collapsed to width 0; for Email it
        /// is set to 350.
        /// </summary>
        private void ChangeCaptions(string command)
        {
            if (command == "Email")
            {
                mnuSaveMenu.Header = "Save Email Addresses";
                mnuFilterEmailContent.Header = "Filter Data List";
                btnFilterEmailContent.Header = "Filter Data List";
                btnUniqueItems.Header = "Show Unique Emails";
                btnDupesItems.Header = "Show All Emails";
                lblTotalEmailsCap.Content = "Total Emails : ";
                lblUniqueEmailsCap.Content = "Unique Emails : ";
                lblDuplicateEmailsCap.Content = "Duplicate Emails : ";
                lblEmailListCountCap.Text = "EMAIL LIST : ";
                ((GridView)lstEmailList.View).Columns[0].Header = "Email Ids";
                ((GridView)lstEmailList.View).Columns[1].Width = 350;
                iconUniqueMail.Source = new BitmapImage(new Uri("Assets\\status_icons\\unique_mail.png", UriKind.Relative));
                iconDuplicateMail.Source = new BitmapImage(new Uri("Assets\\status_icons\\duplicate_mail.png", UriKind.Relative));
            }
            else if (command == "Phone")
            {
                mnuSaveMenu.Header = "Save Phone Numbers";
                mnuFilterEmailContent.Header = "Filter Data List";
                btnFilterEmailContent.Header = "Filter Data List";
                btnUniqueItems.Header = "Show Unique Phone Nos.";
                btnDupesItems.Header = "Show All Phone";
                lblTotalEmailsCap.Content = "Total Phone Numbers";
                lblTotalEmailsCap.Content = "Total Phone Nos. : ";
                lblUniqueEmailsCap.Content = "Unique Phone Nos. : ";
                lblDuplicateEmailsCap.Content = "Duplicate Phone Nos. : ";
                lblEmailListCountCap.Text = "PHONE LIST : ";
                ((GridView)lstEmailList.View).Columns[0].Header = "Phone Nos";
                ((GridView)lstEmailList.View).Columns[1].Width = 0;
                iconUniqueMail.Source = new BitmapImage(new Uri("Assets\\status_icons\\unique_phone.png", UriKind.Relative));
                iconDuplicateMail.Source = new BitmapImage(new Uri("Assets\\status_icons\\duplicate_phone.png", UriKind.Relative));
            }
            else
            {
                mnuSaveMenu.Header = "Save Custom Data";
                mnuFilterEmailContent.Header = "Filter Data List";
                btnFilterEmailContent.Header = "Filter Data List";
                btnUniqueItems.Header = "Show Unique Data";
                btnDupesItems.Header = "Show All Data";
                lblTotalEmailsCap.Content = "Total Data";
                lblEmailListCountCap.Text = "DATA LIST : ";
                lblTotalEmailsCap.Content = "Total Data : ";
                lblUniqueEmailsCap.Content = "Unique Data : ";
                lblDuplicateEmailsCap.Content = "Duplicate Data : ";
                ((GridView)lstEmailList.View).Columns[0].Header = "Data";
                ((GridView)lstEmailList.View).Columns[1].Width = 0;
                iconUniqueMail.Source = new BitmapImage(new Uri("Assets\\status_icons\\unique_data.png", UriKind.Relative));
                iconDuplicateMail.Source = new BitmapImage(new Uri("Assets\\status_icons\\duplicate_data.png", UriKind.Relative));
            }
        }

        /// <summary>
        /// For every checked engine and keyword it queues pages 1 to ScanPage. For example, 2
        /// engines and 3 keywords give 30 entries at ScanPage 5, or 48 at ScanPage 8.
        /// </summary>
        private List<SearchList> GenerateInitialUrls(string[] keywords)
        {
            List<SearchList> SearchListCollection = new List<SearchList>();
            // Returns an empty list while LoadSE has not finished.
            if (se == null) { return SearchListCollection; }
            foreach (var item in se.SearchEngines.SE)
            {
                // lstSeView was built from the same engine list in LoadSE, so engines are matched
                // by id.
                if (!lstSeView.Any(v => v.Name.Equals(item.id) && v.IsChecked)) { continue; }
                SeList.Add(item.id);
                foreach (var k in keywords)
                {
                    // The keyword is lowercased, trimmed, and its spaces become + before it
                    // replaces the QUERY-STRING placeholder; "Dental Clinic " gives dental+clinic.
                    // The original text stays as QueryKeyword for grouping.
                    string tmp = k.ToLower().Trim().Replace(" ", "+");
                    SearchListCollection.Add(new SearchList() { QueryKeyword = k, QueryUrl = item.p1.Replace("QUERY-STRING", tmp), QueryUrlMask = item.id + " Result Page 1" });
                    SearchListCollection.Add(new SearchList() { QueryKeyword = k, QueryUrl = item.p2.Replace("QUERY-STRING", tmp), QueryUrlMask = item.id + " Result Page 2" });
                    SearchListCollection.Add(new SearchList() { QueryKeyword = k, QueryUrl = item.p3.Replace("QUERY-STRING", tmp), QueryUrlMask = item.id + " Result Page 3" });
                    SearchListCollection.Add(new SearchList() { QueryKeyword = k, QueryUrl = item.p4.Replace("QUERY-STRING", tmp), QueryUrlMask = item.id + " Result Page 4" });
                    SearchListCollection.Add(new SearchList() { QueryKeyword = k, QueryUrl = item.p5.Replace("QUERY-STRING", tmp), QueryUrlMask = item.id + " Result Page 5" });
                    // Pages 6 to 10 are added one by one as ScanPage reaches them; ScanPage 7 adds
                    // pages 6 and 7.
                    if (ScanPage >= 6)
                    {
                        SearchListCollection.Add(new SearchList() { QueryKeyword = k, QueryUrl = item.p6.Replace("QUERY-STRING", tmp), QueryUrlMask = item.id + " Result Page 6" });
                    }
                    if (ScanPage >= 7)
                    {
                        SearchListCollection.Add(new SearchList() { QueryKeyword = k, QueryUrl = item.p7.Replace("QUERY-STRING", tmp), QueryUrlMask = item.id + " Result Page 7" });
                    }
                    if (ScanPage >= 8)
                    {
                        SearchListCollection.Add(new SearchList() { QueryKeyword = k, QueryUrl = item.p8.Replace("QUERY-STRING", tmp), QueryUrlMask = item.id + " Result Page 8" });
                    }
                    if (ScanPage >= 9)
                    {
                        SearchListCollection.Add(new SearchList() { QueryKeyword = k, QueryUrl = item.p9.Replace("QUERY-STRING", tmp), QueryUrlMask = item.id + " Result Page 9" });
                    }
                    if (ScanPage >= 10)
                    {
                        SearchListCollection.Add(new SearchList() { QueryKeyword = k, QueryUrl = item.p10.Replace("QUERY-STRING", tmp), QueryUrlMask = item.id + " Result Page 10" });
                    }
                }
            }

            return SearchListCollection;
        }

        /// <summary>
        /// Starts a run. It checks connectivity and input, confirms clearing earlier results,
        /// prepares state, then runs either the keyword or the website extractor on a pool thread
        /// and awaits it. Cancellation that reaches this method as OperationCanceledException is
        /// swallowed, so the flags are reset and EndProgress finalizes results in every case.
        /// </summary>
        private async void btnStartUrls_Click(object sender, RoutedEventArgs e)
        {
            if (!Fun.CheckInternetAvailability())
            {
                Fun.Alert("Error", "Internet Connection is not available, Please check your network", "OK").ShowDialog();
                return;
            }
            ExtractKeyword = OptKeywords.IsChecked.Value;
            ExtractCommand = CurrentExtractCommand;
            string lines = lstRawUrls.Text.Trim();
            string cap = "URL";
            if (ExtractKeyword)
            {
                lines = lstKeywords.Text.Trim();
                cap = "Keywords";
            }
            if (string.IsNullOrEmpty(lines))
            {
                Fun.Alert(cap + " List Empty", "Please enter " + cap + " first.", "OK").ShowDialog();
                return;
            }
            if (EmailList.Count > 0)
            {
                if (Fun.Alert("Confirm Clear...", "There are some data in " + ExtractCommand.ToUpper() + " LIST ?" + Environment.NewLine + "Do you want to clear the list before new search ?", "YES", "exit.png").ShowDialog() == false)
                {
                    return;
                }
            }
            // Input is split on newlines and commas, so "a.com, b.com" gives two entries; FixUrls
            // trims the leading space of the second in URL mode.
            string[] urls = lines.Split(new string[] { Environment.NewLine, "\n", "," }, StringSplitOptions.RemoveEmptyEntries);

            if (urls.Length == 0)
            {
                Fun.Alert(cap + " List Empty", "Please enter " + cap + " first.", "OK").ShowDialog();
                return;
            }

            // An invalid custom pattern is rejected here, before any state is reset.
            if (OptItem.IsChecked.Value && !IsValidRegexPattern(TxtRegExPatternCustom.Text))
            {
                Fun.Alert("Custom Data ...", "Please enter a valid regular expression in Settings -> Patterns.", "OK").ShowDialog();
                return;
            }

            try
            {
                // A failed conversion keeps the previous max_urls.
                max_urls = Convert.ToInt32(txtMaxUrl.Value);
            }
            catch { }
            // Order matters. InitiateStart builds the regexes and reads the scan settings,
            // GenerateRestrictedUrls rebuilds the filters from the settings boxes, and
            // StartProgress clears the results and locks the UI before any fetch begins.
            InitiateStart();
            GenerateRestrictedUrls();
            StartProgress();
            // Cleared so that links from an earlier run do not count as already seen.
            ExtractedUrls.Clear();
            OpenProDialog = false;
            // A new source each run, so a cancel from an earlier run does not carry over.
            cts = new PauseOrCancelTokenSource();
            if (ExtractKeyword)
            {
                List<SearchList> SearchListCollection = GenerateInitialUrls(urls);
                foreach (var lt in SearchListCollection)
                {
                    lt.SearchLevel = 0;
                    lt.CurrentContent = "";
                    lt.CurrentLinks = new List<string>();
                    lt.CurrentEmails = new List<string>();
                    lt.CurrentUrl = lt.QueryUrl;
                    // Result-page URLs are marked as seen up front, so links back to them are not
                    // followed.
                    ExtractedUrls.Add(lt.QueryUrl);
                    ExtractedUrlsKeyword.Add(lt.QueryUrl);
                }
                await Task.Run(async () =>
                {
                    try
                    {
                        await KeywordsExtractor(urls, SearchListCollection, cts.Token);
                    }
                    catch (OperationCanceledException)
                    {
                    }
                });
            }
            else
            {
                // Each normalized URL becomes its own start entry and is its own keyword, so
                // results show the start site as their origin.
                List<string> uniqueurls = FixUrls(urls).GroupBy(x => x).Select(x => x.First()).ToList();
                List<SearchList> SearchListCollection = new List<SearchList>();
                foreach (var k in uniqueurls)
                {
                    SearchList lt = new SearchList()
                    {
                        SearchLevel = 0,
                        CurrentContent = "",
                        CurrentLinks = new List<string>(),
                        CurrentEmails = new List<string>(),
                        CurrentUrl = k,
                        QueryUrl = k,
                        QueryUrlMask = k,
                        QueryKeyword = k,
                    };
                    SearchListCollection.Add(lt);
                }
                await Task.Run(async () =>
                {
                    try
                    {
                        await WebsiteExtractor(SearchListCollection, cts.Token);
                    }
                    catch (OperationCanceledException)
                    {
                    }
                });
            }
            // Runs on the UI thread, because the handler resumes on the dispatcher context after
            // the await.
            IsProcessing = false;
            btnFilterMenu.IsEnabled = true;
            btnClearFiles.IsEnabled = true;
            EndProgress();
        }

        /// <summary>
        /// Processes keywords one at a time. All result pages for a keyword are fetched together at
        /// level 0, then their links at level 1, then the links found at each level for levels 2 to
        /// ScanDepth. Each pass replaces an entry's CurrentLinks with the links it found, which
        /// moves the crawl forward one level. With ScanDepth 3, levels 0, 1, 2 and 3 are fetched.
        /// </summary>
        private async Task KeywordsExtractor(string[] lines, List<SearchList> SearchListCollection, PauseOrCancelToken ct)
        {
            try
            {
                foreach (var k in lines)
                {
                    // Cleared for each keyword, so max_urls caps every keyword separately.
                    ExtractedUrlsKeyword.Clear();
                    if (stopProcess) { break; }
                    level = 0;
                    await SendAndUpdateAllQueryUrls(ct, SearchListCollection.Where(S => S.QueryKeyword.Equals(k)).ToList());
                    level = 1;
                    await SendAndUpdateAllNextUrls(ct, SearchListCollection.Where(S => S.QueryKeyword.Equals(k)).ToList(), 1);
                    await Task.Run(async () =>
                    {
                        // i from 1 to ScanDepth-1 gives levels 2 to ScanDepth.
                        for (int i = 1; i < ScanDepth; i++)
                        {
                            if (stopProcess) { break; }
                            level = i + 1;
                            await SendAndUpdateAllNextUrls(ct, SearchListCollection.Where(S => S.QueryKeyword.Equals(k)).ToList(), level);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                if (err_logs.Count < 101)
                {
                    ErrorLog el1 = new ErrorLog() { Err_Brief = ex.Message, Err_Detail = ex.ToString(), Err_Func = "On StartBtn - Keyword at" + DateTime.Now };
                    err_logs.Add(el1);
                }
            }
        }

        /// <summary>
        /// Fetches all start pages together at level 0 and turns their links into new entries.
        /// These are processed ten at a time: the chunk is fetched at level 1, then discovered
        /// links are followed pass by pass for levels 2 to ScanDepth. ScanDepth 1, or
        /// scan-only-URLs, stops after level 0.
        /// </summary>
        private async Task WebsiteExtractor(List<SearchList> SearchListCollection, PauseOrCancelToken ct)
        {
            level = 0;
            await SendAndUpdateAllQueryUrls(cts.Token, SearchListCollection);
            List<SearchList> SearchListCollectionNext = new List<SearchList>();
            foreach (var url in SearchListCollection)
            {
                foreach (var k in url.CurrentLinks)
                {
                    SearchList lt = new SearchList()
                    {
                        SearchLevel = level,
                        CurrentContent = "",
                        CurrentLinks = new List<string>(),
                        CurrentEmails = new List<string>(),
                        CurrentUrl = k,
                        QueryUrl = k,
                        QueryUrlMask = k,
                        QueryKeyword = url.QueryKeyword,
                    };
                    SearchListCollectionNext.Add(lt);
                }
            }
            try
            {
                int i = 0;
                while (i < SearchListCollectionNext.Count)
                {
                    if (stopProcess || ScanDepth.Equals(1) || ScanOnlyUrls) { break; }
                    level = 1;
                    // The last chunk takes what is left: 25 links give chunks of 10, 10 and 5.
                    List<SearchList> SearchListCollectionChunk = SearchListCollectionNext.GetRange(i, Math.Min(10, SearchListCollectionNext.Count - i));
                    await SendAndUpdateAllQueryUrls(cts.Token, SearchListCollectionChunk);
                    for (int s = 1; s < ScanDepth; s++)
                    {
                        if (stopProcess || ScanDepth.Equals(1) || ScanOnlyUrls) { break; }
                        level = (s + 1);
                        await SendAndUpdateAllNextUrls(cts.Token, SearchListCollectionChunk, level);
                    }
                    i += 10;
                }
            }
            catch (Exception ex)
            {
                if (err_logs.Count < 101)
                {
                    ErrorLog el1 = new ErrorLog() { Err_Brief = ex.Message, Err_Detail = ex.ToString(), Err_Func = "On StartBtn - Url at" + DateTime.Now };
                    err_logs.Add(el1);
                }
            }
        }

        /// <summary>
        /// Starts one fetch for each entry and waits for all of them. Entries run concurrently,
        /// which is why shared lists are locked or updated on the dispatcher.
        /// </summary>
        private async Task SendAndUpdateAllQueryUrls(PauseOrCancelToken ct, List<SearchList> Extractors)
        {
            await Task.WhenAll(Extractors.Select(ks => SendAndUpdateAsyncQueryUrls(ks, ct)).ToList());
        }

        private async Task SendAndUpdateAllNextUrls(PauseOrCancelToken ct, List<SearchList> Extractors, int depth)
        {
            await Task.WhenAll(Extractors.Select(ks => SendAndUpdateAsyncNextUrls(ks, ct, depth)).ToList());
        }

        /// <summary>
        /// After an entry's fetch it waits while paused, then throws OperationCanceledException if
        /// cancelled. The exception ends the WhenAll and the extractor step above it.
        /// </summary>
        private async Task SendAndUpdateAsyncQueryUrls(SearchList ks, PauseOrCancelToken ct)
        {
            await FetchThroughKeywordsQueryUrls(ks, ct);
            await ct.PauseIfRequested();
            ct.CancelIfRequested();
        }

        private async Task SendAndUpdateAsyncNextUrls(SearchList ks, PauseOrCancelToken ct, int depth)
        {
            await FetchThroughKeywordsAllUrlsLevel(ks, ct, depth);
            await ct.PauseIfRequested();
            ct.CancelIfRequested();
        }

        /// <summary>
        /// Runs on the UI thread through Dispatcher.Invoke. It records the page as finished,
        /// appends its matches to EmailList, recomputes the counters and refreshes both views.
        /// </summary>
        private async Task UpdateListNext(List<MainContentList> items, List<string> links, string url, PauseOrCancelToken ct)
        {
            // While pausing or stopping, nothing is recorded, so pages still in flight are
            // dropped.
            if (TaskCancellingOrPausing) { return; }
            // In keyword mode, pages finished after the cap are neither listed nor mined for
            // matches.
            if (ExtractedUrlsKeyword.Count >= max_urls && ExtractKeyword) { return; }
            try
            {
                UrlDetail ur = new UrlDetail() { UrlFull = url, Status = "Finished: OK", Level = level };
                ExtractedUrlsKeyword.Add(url);
                FinishedUrlList.Add(ur);
                lstUrlList.ItemsSource = FinishedUrlList;
                UrlView = CollectionViewSource.GetDefaultView(FinishedUrlList);
                UrlView.Refresh();
                lstUrlList.SelectedItem = ur;
                ScrollToEnd(lstUrlList);
                lblFileListCount.Text = " URL LIST : " + FinishedUrlList.Count;
                lblTotalFiles.Content = FinishedUrlList.Count.ToString();
            }
            catch (Exception ex)
            {
                if (err_logs.Count < 101)
                {
                    ErrorLog el = new ErrorLog() { Err_Brief = ex.Message, Err_Detail = ex.ToString(), Err_Func = "On UpdateListNext - URLS at " + DateTime.Now };
                    err_logs.Add(el);
                }
            }


            if (items.Count > 0)
            {
                try
                {
                    if (CurrentExtractCommand.Equals("Email"))
                        EmailList.AddRange(items.ConvertAll(new Converter<MainContentList, EmailDetail>(ToEmailDetail)));
                    else
                        EmailList.AddRange(items.ConvertAll(new Converter<MainContentList, EmailDetail>(ToDataDetail)));

                    // Duplicates are collapsed by EmailId, keeping the first occurrence. ctrSno-1
                    // counts every match converted so far, so 12 matches of 9 distinct values show
                    // Total 12, Unique 9 and Duplicate 3.
                    if (!list_dupes)
                    {
                        EmailAllList = EmailList;
                        EmailList = EmailList
                                   .GroupBy(x => x.EmailId)
                                   .Select(x => x.First())
                                   .ToList();
                        uniqueEmails = EmailList.Count;
                        lblTotalEmails.Content = (ctrSno - 1).ToString();
                        lblEmailListCount.Text = EmailList.Count().ToString();
                        lblUniqueEmail.Content = EmailList.Count().ToString();
                        lblDuplicateEmails.Content = (ctrSno - 1 - EmailList.Count()).ToString();
                    }
                    else
                    {
                        EmailAllList = EmailList;
                        EmailUniqueList = EmailList
                                   .GroupBy(x => x.EmailId)
                                   .Select(x => x.First())
                                   .ToList();
                        uniqueEmails = ctrSno - 1;
                        lblTotalEmails.Content = (ctrSno - 1).ToString();
                        lblEmailListCount.Text = (ctrSno - 1).ToString();
                        lblUniqueEmail.Content = EmailUniqueList.Count().ToString();
                        lblDuplicateEmails.Content = (ctrSno - 1 - EmailUniqueList.Count()).ToString();
                    }
                    lstEmailList.ItemsSource = EmailList;
                    EmailView = CollectionViewSource.GetDefaultView(EmailList);
                    EmailView.Refresh();
                    ScrollToEnd(lstEmailList);
                }
                catch (Exception ex)
                {
                    if (err_logs.Count < 101)
                    {
                        ErrorLog el = new ErrorLog() { Err_Brief = ex.Message, Err_Detail = ex.ToString(), Err_Func = "On UpdateListNext - EMAILS at " + DateTime.Now };
                        err_logs.Add(el);
                    }
                }
            }
            UpdateProgress("Creating Unique " + ExtractCommand + " List..." + uniqueEmails + Environment.NewLine + Environment.NewLine + "Tip: " + Environment.NewLine + "Close this progress bar to minimize." + Environment.NewLine + "Double click to reopen it from status bar.",
                    "Scaned Urls..." + FinishedUrlList.Count + " / " + urlsQ
                    );
            await Task.Delay(0);
        }

        /// <summary>
        /// Fetches an entry's pending links one after another on a pool thread, extracts matches on
        /// the UI thread, and gathers the newly found links, which become the next level's work. It
        /// stops early at the keyword cap or on stop. The shared level field, at least 1 here, goes
        /// to ExtractUrls, so query strings in links are kept.
        /// </summary>
        private async Task FetchThroughKeywordsAllUrlsLevel(SearchList ks, PauseOrCancelToken ct, int depth)
        {
            if (stopProcess) { return; }
            List<string> ks_links = new List<string>();
            await Task.Run(async () =>
            {
                try
                {
                    foreach (var k in ks.CurrentLinks)
                    {
                        // ExtractedUrlsKeyword grows in UpdateListNext, so this cap counts
                        // finished pages.
                        if (ExtractedUrlsKeyword.Count >= max_urls && ExtractKeyword) { break; }
                        // A pause waits here, so resume goes on with the remaining links.
                        await ct.PauseIfRequested();
                        if (stopProcess) { break; }
                        var TempList = await ExtractUrls(k, ct, level);
                        if (TempList == null) { continue; }
                        if (TempList.CurrentLinks == null) { continue; }
                        if (string.IsNullOrEmpty(TempList.CurrentContent))
                        {
                            if (TempList.CurrentLinks.Count == 0) { continue; }
                        }
                        // Invoke with an async lambda returns the lambda's Task, and awaiting it
                        // means the list update finishes before the next link is fetched.
                        await this.Dispatcher.Invoke(async () =>
                        {
                            List<MainContentList> list = await ExtractAndListEmails(TempList.CurrentContent, ct, k, ks.QueryKeyword);
                            ks_links.AddRange(TempList.CurrentLinks);
                            await UpdateListNext(list, TempList.CurrentLinks, k, ct);
                        });
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog el = new ErrorLog() { Err_Brief = ex.Message, Err_Detail = ex.ToString(), Err_Func = "On FetchThroughKeywordsAllUrlsLevel at " + DateTime.Now };
                    err_logs.Add(el);
                }
            });
            // Replaced even after an early stop, so a partial pass keeps only the links found so
            // far.
            ks.CurrentLinks = ks_links;
        }

        /// <summary>
        /// Level-0 fetch of an entry's QueryUrl. Matches are listed under QueryUrlMask, such as the
        /// engine id followed by "Result Page 2" in keyword mode, and CurrentLinks is set to the
        /// links found, which seeds the next level. The same entry is returned in every case.
        /// </summary>
        private async Task<SearchList> FetchThroughKeywordsQueryUrls(SearchList ks, PauseOrCancelToken ct)
        {
            if (stopProcess) { return ks; }
            try
            {
                SearchList TempList = await ExtractUrls(ks.QueryUrl, ct, level);
                if (TempList == null) { return ks; }
                if (TempList.CurrentLinks != null)
                {
                    await this.Dispatcher.Invoke(async () =>
                    {
                        List<MainContentList> list = await ExtractAndListEmails(TempList.CurrentContent, ct, ks.QueryUrl, ks.QueryKeyword);
                        ks.CurrentLinks = TempList.CurrentLinks;
                        await UpdateListNext(list, TempList.CurrentLinks, ks.QueryUrlMask, ct);
                    });
                }

            }
            catch (Exception ex)
            {
                ErrorLog el = new ErrorLog() { Err_Brief = ex.Message, Err_Detail = ex.ToString(), Err_Func = "On FetchThroughKeywordsQueryUrls at " + DateTime.Now };
                err_logs.Add(el);
            }
            return ks;
        }

        /// <summary>
        /// Clears the visible URL list after confirmation and enables undo; UrlList still holds the
        /// copy taken at the end of the run.
        /// </summary>
        private void BtnClearFilesUrls_Click(object sender, RoutedEventArgs e)
        {
            if (FinishedUrlList.Count == 0) { return; }
            if (Fun.Alert("Clear Urls ...", "Do you want to clear url list?", "YES").ShowDialog().Value)
            {
                FinishedUrlList.Clear();
                RefreshUrlView();
                lblTotalFiles.Content = FinishedUrlList.Count.ToString();
                lblFileListCount.Text = "URL LIST : " + FinishedUrlList.Count;
                btnClearFilesUndo.IsEnabled = true;
                mnuClearUndo.IsEnabled = true;
            }
            RefreshUrlView();
        }

        /// <summary>
        /// Clears the results after confirmation; EmailHolder keeps the copy that undo restores.
        /// </summary>
        private void btnClearFilesFinished_Click(object sender, RoutedEventArgs e)
        {
            if (EmailList.Count == 0) { return; }
            if (Fun.Alert("Clear Emails ...", "Do you want to clear extracted emails?", "YES").ShowDialog().Value)
            {
                EmailList.Clear();
                EmailView.Refresh();
                btnClearFilesUndo.IsEnabled = true;
                mnuClearUndo.IsEnabled = true;
                btnFilterMenu.IsEnabled = false;
                mnuFilterMenu.IsEnabled = false;
                BtnFilterTinyEmail.Visibility = Visibility.Hidden;
                btnClearMultiFilter.Visibility = Visibility.Hidden;
                lblEmailListCount.Text = EmailList.Count.ToString();
            }
        }

        private void btnClearFilesUndo_Click(object sender, RoutedEventArgs e)
        {
            RestoreFileList();
        }

        /// <summary>
        /// Undo for the clear buttons and for deleting every row. An empty results list is refilled
        /// from EmailHolder and an empty URL list from UrlList; lists that still hold items are
        /// left alone. The filter controls come back only when more than one result is restored.
        /// </summary>
        private void RestoreFileList()
        {
            if (EmailList.Count == 0)
            {
                EmailList.AddRange(EmailHolder);
                EmailView = CollectionViewSource.GetDefaultView(EmailList);
                EmailView.Refresh();
                lblEmailListCount.Text = EmailList.Count.ToString();
                btnFilterMenu.IsEnabled = false;
                mnuFilterMenu.IsEnabled = false;
                BtnFilterTinyEmail.Visibility = Visibility.Collapsed;
                if (EmailList.Count > 1)
                {
                    mnuFilterMenu.IsEnabled = true;
                    btnFilterMenu.IsEnabled = true;
                    BtnFilterTinyEmail.Visibility = Visibility.Visible;
                }
            }
            if (FinishedUrlList.Count == 0)
            {
                FinishedUrlList.Clear();
                FinishedUrlList.AddRange(UrlList);
                RefreshUrlView();
                lblFileListCount.Text = " URL LIST : " + FinishedUrlList.Count();
                lblTotalFiles.Content = FinishedUrlList.Count.ToString();
            }
            btnClearFilesUndo.IsEnabled = false;
            mnuClearUndo.IsEnabled = false;
        }

        /// <summary>
        /// Rebuilds the three shared filter lists from scratch. lstRestricted1 gets file-type
        /// endings plus the user's skip-email terms, lstRestricted2 a fixed set of host and path
        /// fragments, and lstRestricted3 the user's skip-URL terms. User terms are split on
        /// newlines and commas like the input boxes.
        /// </summary>
        private void GenerateRestrictedUrls()
        {
            AppsVariables.lstRestricted1.Clear();
            AppsVariables.lstRestricted2.Clear();
            AppsVariables.lstRestricted3.Clear();
            AppsVariables.lstRestricted1.Add(".woff");
            AppsVariables.lstRestricted1.Add(".ttf");
            AppsVariables.lstRestricted1.Add(".eot");
            AppsVariables.lstRestricted1.Add("@2x.webp");
            AppsVariables.lstRestricted1.Add(".webp");
            AppsVariables.lstRestricted1.Add(".zip");
            AppsVariables.lstRestricted1.Add(".7zip");
            AppsVariables.lstRestricted1.Add(".rar");
            AppsVariables.lstRestricted1.Add(".exe");
            AppsVariables.lstRestricted1.Add(".dll");
            AppsVariables.lstRestricted1.Add(".png");
            AppsVariables.lstRestricted1.Add(".bmp");
            AppsVariables.lstRestricted1.Add(".ico");
            AppsVariables.lstRestricted1.Add(".jpg");
            AppsVariables.lstRestricted1.Add(".gif");
            AppsVariables.lstRestricted1.Add(".jpeg");
            AppsVariables.lstRestricted1.Add(".svg");
            AppsVariables.lstRestricted1.Add(".tiff");
            AppsVariables.lstRestricted1.Add(".apng");
            AppsVariables.lstRestricted1.Add(".avi");
            AppsVariables.lstRestricted1.Add(".css");
            AppsVariables.lstRestricted1.Add(".mp3");
            AppsVariables.lstRestricted1.Add(".mp4");
            AppsVariables.lstRestricted1.Add(".js");
            AppsVariables.lstRestricted1.Add(".mpg");
            AppsVariables.lstRestricted1.Add(".mov");
            AppsVariables.lstRestricted1.Add(".pdf");
            AppsVariables.lstRestricted1.Add(".wav");
            AppsVariables.lstRestricted1.Add(".mpeg");
            AppsVariables.lstRestricted1.Add(".msi");
            AppsVariables.lstRestricted1.Add(".iso");

            // Entries are matched as substrings, so a short fragment such as .ru removes any URL
            // that contains it anywhere.
            AppsVariables.lstRestricted2.Add("visymo.");
            AppsVariables.lstRestricted2.Add("askmediagroup.");
            AppsVariables.lstRestricted2.Add("consumersearch.");
            AppsVariables.lstRestricted2.Add("questionsanswered.");
            AppsVariables.lstRestricted2.Add("askmoney.");
            AppsVariables.lstRestricted2.Add("youtube-nocookie");
            AppsVariables.lstRestricted2.Add("api.w.");
            AppsVariables.lstRestricted2.Add(".apple.");
            AppsVariables.lstRestricted2.Add("github.");
            AppsVariables.lstRestricted2.Add("pinterest.");
            AppsVariables.lstRestricted2.Add("justdial.");
            AppsVariables.lstRestricted2.Add("mozilla.");
            AppsVariables.lstRestricted2.Add("instagram.");
            AppsVariables.lstRestricted2.Add("amazon.");
            AppsVariables.lstRestricted2.Add("gstatic.");
            AppsVariables.lstRestricted2.Add("reactjs.");
            AppsVariables.lstRestricted2.Add("googletagservices.");
            AppsVariables.lstRestricted2.Add("fonts.");
            AppsVariables.lstRestricted2.Add("cdn.");
            AppsVariables.lstRestricted2.Add("justdial.");
            AppsVariables.lstRestricted2.Add("tripadvisor.");
            AppsVariables.lstRestricted2.Add("neurane.");
            AppsVariables.lstRestricted2.Add("streetmap.");
            AppsVariables.lstRestricted2.Add("googletagmanager.");
            AppsVariables.lstRestricted2.Add("googleapis.");
            AppsVariables.lstRestricted2.Add("googlead");
            AppsVariables.lstRestricted2.Add("google-analytics.");
            AppsVariables.lstRestricted2.Add("javascript:void");
            AppsVariables.lstRestricted2.Add("bing.");
            AppsVariables.lstRestricted2.Add("yahoo.");
            AppsVariables.lstRestricted2.Add("google.");
            AppsVariables.lstRestricted2.Add("maps.google.");
            AppsVariables.lstRestricted2.Add("seekweb.");
            AppsVariables.lstRestricted2.Add("avg.");
            AppsVariables.lstRestricted2.Add("sify.");
            AppsVariables.lstRestricted2.Add("search.");
            AppsVariables.lstRestricted2.Add("excite.");
            AppsVariables.lstRestricted2.Add("ask.");
            AppsVariables.lstRestricted2.Add("lycos.");
            AppsVariables.lstRestricted2.Add("hispavista.");
            AppsVariables.lstRestricted2.Add("aonde.");
            AppsVariables.lstRestricted2.Add("aliceadsl.");
            AppsVariables.lstRestricted2.Add("yandex.");
            AppsVariables.lstRestricted2.Add("uol.");
            AppsVariables.lstRestricted2.Add("inicia.");
            AppsVariables.lstRestricted2.Add("starmedia.");
            AppsVariables.lstRestricted2.Add("goo.gl");
            AppsVariables.lstRestricted2.Add("mail.ru");
            AppsVariables.lstRestricted2.Add("rambler.ru");
            AppsVariables.lstRestricted2.Add("nigma.ru");
            AppsVariables.lstRestricted2.Add(".ru");
            AppsVariables.lstRestricted2.Add("web.de");
            AppsVariables.lstRestricted2.Add("virgilio.it");
            AppsVariables.lstRestricted2.Add("libero.it");
            AppsVariables.lstRestricted2.Add("zoek.nl");
            AppsVariables.lstRestricted2.Add("microsoft.");
            AppsVariables.lstRestricted2.Add("live.");
            AppsVariables.lstRestricted2.Add("schema");
            AppsVariables.lstRestricted2.Add("wiki.");
            AppsVariables.lstRestricted2.Add("msn.");
            AppsVariables.lstRestricted2.Add("discoverbing.");
            AppsVariables.lstRestricted2.Add("gmail.");
            AppsVariables.lstRestricted2.Add("youtube.");
            AppsVariables.lstRestricted2.Add("wikipedia.");
            AppsVariables.lstRestricted2.Add("wikimap.");
            AppsVariables.lstRestricted2.Add("wikihow.");
            AppsVariables.lstRestricted2.Add("adiquity.");
            AppsVariables.lstRestricted2.Add("life123.");
            AppsVariables.lstRestricted2.Add("w3c.org");
            AppsVariables.lstRestricted2.Add("w3.org");
            AppsVariables.lstRestricted2.Add("indiainfoline.");

            if (!string.IsNullOrEmpty(lstSkipUrls.Text))
            {
                var skippedTerms = lstSkipUrls.Text.Split(new string[] { Environment.NewLine, "\n", "," }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var term in skippedTerms)
                {
                    AppsVariables.lstRestricted3.Add(term);
                }
            }
            // Skip-email terms join the file-type list, so they also remove URLs that end with
            // them in the file reader and URLs that contain them in GetUrls.
            if (!string.IsNullOrEmpty(lstSkipEmails.Text))
            {
                var skippedTerms = lstSkipEmails.Text.Split(new string[] { Environment.NewLine, "\n", "," }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var term in skippedTerms)
                {
                    AppsVariables.lstRestricted1.Add(term);
                }
            }
        }

        /// <summary>
        /// Scroll ListView to end
        /// </summary>
        public void ScrollToEnd(ListView _ListView)
        {
            (GetDescendantByType(_ListView, typeof(ScrollViewer)) as ScrollViewer).ScrollToEnd();
        }

        /// <summary>
        /// Gets the first descendant of a specified type within the visual tree.
        /// </summary>
        /// <param name="element">The element that is examined.</param>
        /// <param name="type">The type to be matched.</param>
        public Visual GetDescendantByType(Visual element, Type type)
        {
            if (element == null)
            {
                return null;
            }
            // Exact type match only; subclasses of the type are not returned.
            if (element.GetType() == type)
            {
                return element;
            }
            Visual foundElement = null;
            // ApplyTemplate builds a control's template children, so the ScrollViewer inside a
            // ListView can be found even before the first render.
            if (element is FrameworkElement)
            {
                (element as FrameworkElement).ApplyTemplate();
            }
            // Depth-first, first child first; returns null when nothing matches.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                Visual visual = VisualTreeHelper.GetChild(element, i) as Visual;
                foundElement = GetDescendantByType(visual, type);
                if (foundElement != null)
                {
                    break;
                }
            }
            return foundElement;
        }

        /// <summary>
        /// A closed Window cannot be shown again, which is why ShowProgressBar makes a new dialog
        /// whenever the current one is not visible.
        /// </summary>
        private void HideProgressBar()
        {
            this.Dispatcher.Invoke(() =>
            {
                proDialog.Close();
                pbCalculationProgress.Visibility = Visibility.Collapsed;
            });
        }
        /// <summary>
        /// Reuses a visible dialog and resets its title and button; otherwise it creates, centers
        /// and shows a new one owned by this window.
        /// </summary>
        private void ShowProgressBar()
        {
            this.Dispatcher.Invoke(() =>
            {
                if (proDialog != null && proDialog.Visibility.Equals(Visibility.Visible))
                {
                    proDialog.btnProg.Visibility = Visibility.Collapsed;
                    proDialog.Title = "Processing...";
                }
                else
                {
                    proDialog = new ProgressDialog();
                    proDialog.Owner = this;
                    proDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    proDialog.Title = "Processing...";
                    proDialog.Show();
                }
            });
        }

        /// <summary>
        /// Re-points the URL ListView at FinishedUrlList and refreshes its view on the UI thread.
        /// </summary>
        private void RefreshUrlView()
        {
            this.Dispatcher.Invoke(() =>
            {
                lstUrlList.ItemsSource = FinishedUrlList;
                UrlView = CollectionViewSource.GetDefaultView(FinishedUrlList);
                UrlView.Refresh();
            });
        }

        /// <summary>
        /// GC.GetTotalMemory(true) forces a full collection on every tick before measuring.
        /// 3,145,728 bytes shows as 3.00 MB, and the elapsed time is formatted as hh:mm:ss.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            string mem = $"{GC.GetTotalMemory(true) / (1024.0 * 1024.0):0.00} MB";
            this.Dispatcher.Invoke(() =>
            {
                TimeSpan ts = Stop_Watch.Elapsed;
                string elapsedTime = String.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
                lblProcessTime.Content = elapsedTime + ", Memory Usage : " + mem;
            });
        }

        /// <summary>
        /// Rejects blank text and the placeholder prompt, then tries the pattern on an empty
        /// string. Invalid syntax throws ArgumentException, so a pattern with an unbalanced (
        /// returns false.
        /// </summary>
        internal static bool IsValidRegexPattern(string pattern)
        {
            if (string.IsNullOrWhiteSpace(pattern)) { return false; }
            if (string.IsNullOrEmpty(pattern)) { return false; }
            if (pattern.Equals("Enter your regular expression here.")) { return false; }
            try
            {
                Regex.Match("", pattern);
            }
            catch (ArgumentException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Resets everything for a new job. It restarts the clock and a new one-second timer, shows
        /// the progress dialog, empties the result, URL and filter lists including the undo copy,
        /// sets the serial counter back to 1, and disables input. Both a run start and a file load
        /// call it.
        /// </summary>
        private void StartProgress()
        {
            Stop_Watch.Restart();
            IsProcessing = true;
            TaskCancellingOrPausing = false;
            // A new timer for each job; EndProgress stops the previous one.
            timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Stop();
            timer.Tick += Timer_Tick;
            timer.Start();
            ShowProgressBar();
            // The duplicate mode is fixed for the whole job from here.
            list_dupes = ChkListDuplicate.IsChecked.Value;
            lblProcessTime.Content = "";
            EmailList.Clear();
            UrlsHolder.Clear();
            UrlList.Clear();
            EmailDomainFilter.Clear();
            EmailUserFilter.Clear();
            EmailNumberFilter.Clear();
            EmailHolder.Clear();
            FinishedUrlList.Clear();
            EmailView = CollectionViewSource.GetDefaultView(EmailList);
            EmailView.Refresh();
            UrlView = CollectionViewSource.GetDefaultView(FinishedUrlList);
            UrlView.Refresh();
            grpFiles.IsEnabled = false;
            grpSave.IsEnabled = false;
            btnStop.IsEnabled = true;
            grpExtract.IsEnabled = false;
            btnUniqueItems.Visibility = Visibility.Collapsed;
            btnDupesItems.Visibility = Visibility.Collapsed;
            lblEmailListCount.Text = "0";
            ctrSno = 1;
            stopProcess = false;
            BtnStartOffStopOn();
            BtnFilterTinyEmail.Visibility = Visibility.Collapsed;
            btnClearMultiFilter.Visibility = Visibility.Collapsed;
        }


        /// <summary>
        /// Finishes a job on the UI thread. It restores the controls, finalizes counts in the
        /// current duplicate mode, rewrites results from one particular host, snapshots results
        /// into EmailHolder, enables filters when there are more than two results, auto-saves when
        /// ticked, and copies finished URLs into UrlList for undo.
        /// </summary>
        private void EndProgress()
        {
            IsProcessing = false;
            Stop_Watch.Stop();
            timer.Stop();
            BtnStartOnStopOff();
            HideProgressBar();
            grpFiles.IsEnabled = true;
            grpSave.IsEnabled = true;
            grpExtract.IsEnabled = true;
            btnStop.IsEnabled = false;
            UrlsHolder.Clear();
            lblProcessTime.Content = "";
            if (!list_dupes)
            {
                EmailAllList = EmailList;
                EmailList = EmailList
                           .GroupBy(x => x.EmailId)
                           .Select(x => x.First())
                           .ToList();
                // ctrSno is one past the last serial, so 40 converted items leave it at 41 and
                // Total shows 40. It becomes 0 when the list is empty.
                ctrSno = ctrSno - 1;
                if (EmailList.Count == 0) { ctrSno = 0; }
                lblTotalEmails.Content = ctrSno.ToString();
                lblEmailListCount.Text = EmailList.Count().ToString();
                lblUniqueEmail.Content = EmailList.Count().ToString();
                lblDuplicateEmails.Content = (ctrSno - EmailList.Count()).ToString();
                btnUniqueItems.Visibility = Visibility.Collapsed;
                btnDupesItems.Visibility = Visibility.Collapsed;
            }
            else
            {
                EmailAllList = EmailList;
                EmailUniqueList = EmailList
                           .GroupBy(x => x.EmailId)
                           .Select(x => x.First())
                           .ToList();
                ctrSno = ctrSno - 1;
                if (EmailList.Count == 0) { ctrSno = 0; }
                lblTotalEmails.Content = ctrSno.ToString();
                lblEmailListCount.Text = ctrSno.ToString();
                lblUniqueEmail.Content = EmailUniqueList.Count().ToString();
                lblDuplicateEmails.Content = (ctrSno - EmailUniqueList.Count()).ToString();
                btnUniqueItems.Visibility = Visibility.Visible;
                btnDupesItems.Visibility = Visibility.Visible;
            }

            try
                {
                    // For rows whose source path contains one fixed host, several fixed fragments
                    // in the address are replaced, everything before the point seven characters
                    // after the first digit is cut away (first digit at index 3 keeps text from
                    // index 10), and user and domain are recomputed. Any exception ends this step
                    // and keeps the rows changed so far.
                    var hostItems = EmailList.Where(E => E.SourcePath.Contains("emiratesdiary.com"));
                    if (hostItems.ToList().Count > 0)
                    {
                        Regex rgx = new Regex(@"\d+");
                        foreach (var d in hostItems)
                        {
                            var corrected = d.EmailId.Replace(".comw", ".com").Replace(".netw", ".net").Replace(".aewe", ".ae").Replace(".aeno", ".ae").Replace(".comn", ".com").Replace(".comb", ".com").Replace(".netb", ".net").Replace(".aebo", ".ae");
                            var firstDigit = rgx.Match(corrected);
                            if (firstDigit.Success)
                            {
                                int p = firstDigit.Index + 7;
                                string a = corrected.Substring(p);
                                d.EmailId = a;
                                var parts = a.Split(new char[] { '@' });
                                d.Domain = parts[1].ToLower();
                                d.User = parts[0].ToLower();
                            }
                        }
                    }
                }
                catch
                {

                }

            lstEmailList.ItemsSource = EmailList;
            EmailView = CollectionViewSource.GetDefaultView(EmailList);
            EmailView.Refresh();
            // EmailHolder was cleared in StartProgress, so it now holds exactly this run's final
            // list.
            EmailHolder.AddRange(EmailList);
            if (EmailList.Count > 2)
            {
                btnFilterMenu.IsEnabled = true;
                mnuFilterMenu.IsEnabled = true;
                btnFilterEmailContent.IsEnabled = true;
                mnuFilterEmailContent.IsEnabled = true;
                BtnFilterTinyEmail.Visibility = Visibility.Visible;
                btnDupesItems.IsEnabled = true;
                btnUniqueItems.IsEnabled = true;
            }
            // Auto-save writes CSV to the path in the settings box; SaveToCsv does nothing for
            // unregistered users.
            if (ChkAutoSave.IsChecked.Value)
            {
                SaveToCsv(EmailList, TxtSaveFile.Text);
            }
            btnClearFilesMenu.IsEnabled = true;
            if (UrlList.Count > 2) { btnClearFilesFinished.IsEnabled = true; }
            UrlList.Clear();
            // UrlList becomes the undo copy for clearing the URL list.
            UrlList.AddRange(FinishedUrlList);
            lblFileListCount.Text = "URL LIST : " + FinishedUrlList.Count;
            TaskCancellingOrPausing = false;
        }

        /// <summary>
        /// Locks the input controls for a running job and enables Stop and Pause; BtnStartOnStopOff
        /// reverses this. Both go through the dispatcher, so background code can call them.
        /// </summary>
        private void BtnStartOffStopOn()
        {
            this.Dispatcher.Invoke(() =>
            {
                btnStop.IsEnabled = true;
                btnPauseResume.IsEnabled = true;
                btnPauseResume.Label = "Pause";
                btnStart.IsEnabled = false;
                mnuStart.IsEnabled = false;
                mnuAddFiles.IsEnabled = false;
                grpExtract.IsEnabled = false;
                mnuFilterEmailContent.IsEnabled = false;
                mnuSettings.IsEnabled = false;
                grpExtractFrom.IsEnabled = false;
                mainTopMenu.IsEnabled = false;
                rbnSettings.IsEnabled = false;
                mnuUserPanel.IsEnabled = false;
                mnuAlertPanel.IsEnabled = false;
            });
        }

        private void BtnStartOnStopOff()
        {
            this.Dispatcher.Invoke(() =>
            {
                btnStop.IsEnabled = false;
                btnPauseResume.IsEnabled = false;
                btnPauseResume.IsChecked = false;
                mnuAddFiles.IsEnabled = true;
                btnStart.IsEnabled = true;
                mnuFilterEmailContent.IsEnabled = true;
                mnuStart.IsEnabled = true;
                grpExtract.IsEnabled = true;
                mnuSettings.IsEnabled = true;
                grpExtractFrom.IsEnabled = true;
                mainTopMenu.IsEnabled = true;
                rbnSettings.IsEnabled = true;
                mnuUserPanel.IsEnabled = true;
                mnuAlertPanel.IsEnabled = true;
            });
        }

        private void ChkAutoStart_Click(object sender, RoutedEventArgs e)
        {
            auto_start = ChkAutoStart.IsChecked.Value;
        }

        private void ChkListDuplicate_Click(object sender, RoutedEventArgs e)
        {
            list_dupes = ChkListDuplicate.IsChecked.Value;
        }

        /// <summary>
        /// Checked can fire while InitializeComponent is still running, before OptDefaultPattern is
        /// assigned; the null check returns in that case.
        /// </summary>
        public void OptEmail_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (OptDefaultPattern == null) { return; }
                ExtractCommand = "Email";
                OptDefaultPattern.Content = "Email";
                grpRegEx.Header = "Email Regular Expression";
                // The box only displays this text; InitiateStart uses RegExPatternEmail.
                TxtRegExPattern.Text = @"[A-Z0-9._%+-]+@[A-Z0-9.-]+\.[A-Z]{2,6}";
                OptDefaultPattern.IsChecked = true;
                TxtRegExPattern.IsEnabled = false;
            }
            catch
            {

            }
        }

        private void OptPhone_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (OptDefaultPattern == null) { return; }
                ExtractCommand = "Phone";
                OptDefaultPattern.Content = "Phone";
                grpRegEx.Header = "Phone Regular Expression";
                TxtRegExPattern.Text = RegExPatternPhone;
                OptDefaultPattern.IsChecked = true;
                TxtRegExPattern.IsEnabled = false;
            }
            catch
            {

            }
        }

        /// <summary>
        /// ExtractCommand is set before the null check. The custom box is prefilled with the URL
        /// pattern each time this option is chosen, replacing any typed text, and is selected for
        /// editing.
        /// </summary>
        private void OptItem_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                ExtractCommand = "Data";
                if (OptDefaultPattern == null) { return; }
                ((GridView)lstEmailList.View).Columns[0].Header = "Custom Data";
                OptCustomPattern.Content = "Custom";
                grpRegEx.Header = "Custom RegEx - Url";
                OptCustomPattern.IsChecked = true;
                OptDefaultPattern.IsChecked = false;
                TxtRegExPatternCustom.IsEnabled = true;
                TxtRegExPatternCustom.Text = RegExPatternUrl;
                TxtRegExPatternCustom.Focus();
                TxtRegExPatternCustom.SelectAll();
            }
            catch
            {

            }
        }

        private void btnSaveSetting_Click(object sender, RoutedEventArgs e)
        {
            SaveSettings();
        }

        /// <summary>
        /// Copies the UI state into user settings and saves them. Skip terms are stored
        /// comma-separated with newlines turned into commas; LoadSettings turns commas back into
        /// newlines.
        /// </summary>
        private void SaveSettings()
        {
            if (OptEmail.IsChecked.Value)
            {
                Settings.Default.ExtractCommand = "Email";
            }
            if (OptPhone.IsChecked.Value)
            {
                Settings.Default.ExtractCommand = "Phone";
            }
            if (OptItem.IsChecked.Value)
            {
                Settings.Default.ExtractCommand = "Data";
            }
            Settings.Default.ListDupes = ChkListDuplicate.IsChecked.Value;
            Settings.Default.AutoStart = ChkAutoStart.IsChecked.Value;
            Settings.Default.AutoSave = ChkAutoSave.IsChecked.Value;
            Settings.Default.SaveAllColumns = ChkSaveOnlyItems.IsChecked.Value;
            Settings.Default.AutoSaveFolder = TxtSaveFile.Text;
            Settings.Default.InitialFolder = TxtInitialDir.Text;
            Settings.Default.CustomRegEx = TxtRegExPatternCustom.Text;
            Settings.Default.InitialFileTypes = cmbFileFilter.SelectedIndex;
            Settings.Default.SkipEmailTerms = lstSkipEmails.Text.Replace(Environment.NewLine, ",").Replace("\n", ",");
            Settings.Default.SkipUrlTerms = lstSkipUrls.Text.Replace(Environment.NewLine, ",").Replace("\n", ",");
            Settings.Default.ScanLevel = Convert.ToInt32(txtScanDepth.Value);
            Settings.Default.ScanPage = Convert.ToInt32(txtScanPage.Value);
            Settings.Default.Save();
            Fun.Alert("Settings ...", "Your settings successfully stored.", "OK").ShowDialog();
        }

        /// <summary>
        /// Applies stored settings to the controls. With reset true, each stored value is first
        /// overwritten with its declared default, but nothing is saved until SaveSettings runs. An
        /// empty auto-save path gets a CSV file name inside AutoSaveDir, and registered users get
        /// auto-save ticked.
        /// </summary>
        private void LoadSettings(bool reset)
        {
            // Setting IsChecked raises the option's Checked handler, which updates ExtractCommand
            // and the pattern box.
            switch (Settings.Default.ExtractCommand)
            {
                case "Email":
                    OptEmail.IsChecked = true;
                    break;
                case "Phone":
                    OptPhone.IsChecked = true;
                    break;
                case "Data":
                    OptItem.IsChecked = true;
                    break;
            }
            if (reset)
            {
                Settings.Default.ListDupes = Convert.ToBoolean(Settings.Default.Properties["ListDupes"].DefaultValue);
                Settings.Default.AutoStart = Convert.ToBoolean(Settings.Default.Properties["AutoStart"].DefaultValue);
                Settings.Default.AutoSave = Convert.ToBoolean(Settings.Default.Properties["AutoSave"].DefaultValue);
                Settings.Default.AutoSaveFolder = Settings.Default.Properties["AutoSaveFolder"].DefaultValue.ToString();
                Settings.Default.InitialFolder = Settings.Default.Properties["InitialFolder"].DefaultValue.ToString();
                Settings.Default.CustomRegEx = Settings.Default.Properties["CustomRegEx"].DefaultValue.ToString();
                Settings.Default.InitialFileTypes = Convert.ToInt32(Settings.Default.Properties["InitialFileTypes"].DefaultValue);
                Settings.Default.SkipEmailTerms = Settings.Default.Properties["SkipEmailTerms"].DefaultValue.ToString();
                Settings.Default.SkipUrlTerms = Settings.Default.Properties["SkipUrlTerms"].DefaultValue.ToString();
                Settings.Default.ScanLevel = Convert.ToInt32(Settings.Default.Properties["ScanLevel"].DefaultValue);
                Settings.Default.ScanPage = Convert.ToInt32(Settings.Default.Properties["ScanPage"].DefaultValue);
            }
            AppsVariables.ApiMainServer = Settings.Default.ApiServer;
            AppsVariables.ApiFallbackServer = Settings.Default.ApiFallServer;
            lstSkipUrls.Text = Settings.Default.SkipUrlTerms.Replace(",", Environment.NewLine);
            lstSkipEmails.Text = Settings.Default.SkipEmailTerms.Replace(",", Environment.NewLine);
            txtScanDepth.Value = Convert.ToDouble(Settings.Default.ScanLevel);
            txtScanPage.Value = Convert.ToDouble(Settings.Default.ScanPage);
            ChkListDuplicate.IsChecked = Settings.Default.ListDupes;
            ChkAutoStart.IsChecked = Settings.Default.AutoStart;
            ChkSaveOnlyItems.IsChecked = Settings.Default.SaveAllColumns;
            if (string.IsNullOrEmpty(Settings.Default.AutoSaveFolder)) { Settings.Default.AutoSaveFolder = AutoSaveDir + "\\temp_ms_result_" + AppsVariables.App_Id + ".csv"; }
            TxtSaveFile.Text = Settings.Default.AutoSaveFolder;
            TxtInitialDir.Text = Settings.Default.InitialFolder;
            TxtRegExPatternCustom.Text = Settings.Default.CustomRegEx;
            cmbFileFilter.SelectedIndex = Settings.Default.InitialFileTypes;
            // Only ticks the box: the auto-save checkbox is never set from the stored AutoSave
            // value in this method.
            if (Settings.Default.Registered)
            {
                ChkAutoSave.IsChecked = true;
            }
            try
            {
                if (AppsVariables.OnUserPanel == 1) { btnManage.Visibility = Visibility.Visible; }
            }
            catch { }
        }

        private void LoadDefaultSettings()
        {
            LoadSettings(true);
        }

        private void btnResetSetting_Click(object sender, RoutedEventArgs e)
        {
            LoadDefaultSettings();
        }

        private void btnInitialDir_Click(object sender, RoutedEventArgs e)
        {
            CommonOpenFileDialog dlg = new CommonOpenFileDialog();
            dlg.InitialDirectory = InitialDir;
            dlg.IsFolderPicker = true;
            if (dlg.ShowDialog() != CommonFileDialogResult.Ok) { return; }
            TxtInitialDir.Text = dlg.FileName;
        }

        /// <summary>
        /// Choosing the custom pattern option selects Custom Data mode.
        /// </summary>
        private void OptCustomPattern_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (TxtRegExPatternCustom == null) { return; }
                OptItem.IsChecked = true;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Does nothing unless registered. It writes a single "Data" column, or Data, SourceUrl
        /// (base domain) and Origin (keyword) when Save All Columns is on. Any exception ends the
        /// save with a message, and false tells the caller that nothing was saved.
        /// </summary>
        private bool SaveToXLS(List<EmailDetail> lst, string filePath)
        {
            try
            {
                if (!Settings.Default.Registered) { return false; }
                if (!SaveAllColumns)
                {
                    var data = (from p in lst
                                let Data = p.EmailId
                                select new { Data }).ToExcel();
                    // File.WriteAllBytes replaces any existing file at the path.
                    File.WriteAllBytes(filePath, data);
                }
                else
                {
                    var data = (from p in lst
                                let Data = p.EmailId
                                let SourceUrl = p.SourceFile
                                let Origin = p.Keyword
                                select new { Data, SourceUrl, Origin }).ToExcel();
                    File.WriteAllBytes(filePath, data);
                }
            }
            catch (Exception ex)
            {
                Fun.Alert("Saving Result ...", ex.Message, "OK").ShowDialog();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the same columns as SaveToXLS through LINQtoCSV. Unregistered users get false
        /// without a message. Both the .csv and the .txt saves use it.
        /// </summary>
        private bool SaveToCsv(List<EmailDetail> lst, string filePath)
        {
            try
            {
                if (!Settings.Default.Registered) { return false; }
                CsvFileDescription outputFileDescription = new CsvFileDescription();
                CsvContext csvContext = new CsvContext();
                if (!SaveAllColumns)
                {
                    var rows = from p in lst
                                 let Data = p.EmailId
                                 select new { Data };
                    csvContext.Write(rows, filePath, outputFileDescription);
                }
                else
                {
                    var rows = from p in lst
                                 let Data = p.EmailId
                                 let SourceUrl = p.SourceFile
                                 let Origin = p.Keyword
                                 select new { Data, SourceUrl, Origin };
                    csvContext.Write(rows, filePath, outputFileDescription);
                }
            }
            catch (Exception ex)
            {
                Fun.Alert("Saving Result ...", ex.Message, "OK").ShowDialog();
                return false;
            }
            return true;
        }
        /// <summary>
        /// The text save writes the same CSV content, only under a .txt name.
        /// </summary>
        private void BtnSaveTxt_Click(object sender, RoutedEventArgs e)
        {
            if (EmailList.Count == 0)
            {
                Fun.Alert("Saving Result ...", "There is no items in ITEM LIST to save.", "OK").ShowDialog();
                return;
            }
            SaveTxtNow();
        }
        private void SaveTxtNow()
        {
            if (!AuthenticateApp()) { return; }
            // The default name is Result_ followed by the current date-time with colons, slashes
            // and spaces removed, so a time shown as 9:05:00 AM contributes 90500AM; other
            // separators of the current culture stay.
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                FileName = "Result_" + DateTime.Now.ToString().Replace(":", "").Replace("/", "").Replace(" ", ""),
                DefaultExt = ".txt",
                Filter = "Text File (.txt)|*.txt"
            };
            var result = saveFileDialog.ShowDialog();
            if (result.HasValue && result.Value)
            {
                // OpenProDialog makes UpdateProgress show the dialog. On failure it is closed; on
                // success it switches to its button view.
                OpenProDialog = true;
                UpdateProgress("Saving data list...", "Please wait...", false);
                string filePath = saveFileDialog.FileName;
                if (!SaveToCsv(EmailList, filePath)) { HideProgressBar(); return; }
                AppsVariables.SavedFileName = filePath;
                UpdateProgress("Data saved successfully.", "Success", true);
            }
        }
        /// <summary>
        /// Same flow as SaveTxtNow with a .csv default name and filter.
        /// </summary>
        private void SaveCsvNow()
        {
            if (!AuthenticateApp()) { return; }
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                FileName = "Result_" + DateTime.Now.ToString().Replace(":", "").Replace("/", "").Replace(" ", ""),
                DefaultExt = ".csv",
                Filter = "Csv File (.csv)|*.csv"
            };
            var result = saveFileDialog.ShowDialog();
            if (result.HasValue && result.Value)
            {
                OpenProDialog = true;
                UpdateProgress("Saving data list...", "Please wait...", false);
                string filePath = saveFileDialog.FileName;
                if (!SaveToCsv(EmailList, filePath)) { HideProgressBar(); return; }
                AppsVariables.SavedFileName = filePath;
                UpdateProgress("Data saved successfully.", "Success", true);
            }
        }

        private void BtnSaveCsv_Click(object sender, RoutedEventArgs e)
        {
            if (EmailList.Count == 0)
            {
                Fun.Alert("Saving Result ...", "There is no items in ITEM LIST to save.", "OK").ShowDialog();
                return;
            }
            SaveCsvNow();
        }
        /// <summary>
        /// Same flow as the CSV save, but SaveToXLS writes the workbook.
        /// </summary>
        private void btnSaveXlsx_Click(object sender, RoutedEventArgs e)
        {
            if (EmailList.Count == 0)
            {
                Fun.Alert("Saving Result ...", "There is no items in ITEM LIST to save.", "OK").ShowDialog();
                return;
            }
            if (!AuthenticateApp()) { return; }
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                FileName = "Result_" + DateTime.Now.ToString().Replace(":", "").Replace("/", "").Replace(" ", ""),
                DefaultExt = ".xlsx",
                Filter = "Excel File (.xlsx)|*.xlsx"
            };
            var result = saveFileDialog.ShowDialog();
            if (result.HasValue && result.Value)
            {
                OpenProDialog = true;
                UpdateProgress("Saving data list...", "Please wait...", false);
                string filePath = saveFileDialog.FileName;
                if (!SaveToXLS(EmailList, filePath)) { HideProgressBar(); return; }
                AppsVariables.SavedFileName = filePath;
                UpdateProgress("Data saved successfully.", "Success", true);
            }
        }

        private void mnuSaveCsv_Click(object sender, RoutedEventArgs e)
        {
            btnSaveCsv.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        private void mnuSaveTx_Click(object sender, RoutedEventArgs e)
        {
            btnSaveTxt.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        private void BtnFilterTinyEmail_Click(object sender, RoutedEventArgs e)
        {
            OpenEmailFilterDialog(OptEmail.IsChecked.Value);
        }

        /// <summary>
        /// Opens the domain and user filter dialog for email results when special is true,
        /// otherwise the content filter dialog. Cancelling changes nothing. If the dialog leaves
        /// FilterApplied false, the full result set is restored from EmailHolder. Otherwise
        /// filtering runs on a background task, and each enabled step narrows the current EmailList
        /// in place.
        /// </summary>
        private void OpenEmailFilterDialog(bool special)
        {
            stopProcess = false;
            if (EmailList.Count == 0) { return; }
            if (FilterCount == 2) { FilterCount = 0; }
            Window filterDialog = null;
            if (CurrentExtractCommand.Equals("Email") & special)
            {
                filterDialog = new EmailFilterDialog()
                {
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
            }
            else
            {
                filterDialog = new NumberFilterDialog()
                {
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
            }
            var result = filterDialog.ShowDialog();
            if (result.HasValue && !result.Value) { return; }
            // FilterApplied is set by the dialog; false is treated as "clear filters".
            if (!FilterApplied)
            {
                EmailList.Clear();
                EmailList.AddRange(EmailHolder);
                lstEmailList.ItemsSource = EmailList;
                EmailView = CollectionViewSource.GetDefaultView(EmailList);
                EmailView.Refresh();
                lblEmailListCount.Text = EmailList.Count().ToString();
                btnFilterClear.IsEnabled = false;
                mnuFilterClear.IsEnabled = false;
                btnClearMultiFilter.Visibility = Visibility.Hidden;
                mnuClearUndo.IsEnabled = false;
            }
            else
            {
                btnClearMultiFilter.Visibility = Visibility.Visible;
                btnFilterClear.IsEnabled = true;
                mnuFilterClear.IsEnabled = true;
                mnuClearUndo.IsEnabled = true;
                BtnStartOffStopOn();
                ShowProgressBar();
                // The controls stay locked until the filter steps finish and the UI is updated
                // through Invoke.
                Task.Factory.StartNew(() =>
                {
                    List<EmailDetail> LF = new List<EmailDetail>();
                    // Keeps rows of every checked domain; with two domains checked, both sets are
                    // kept in domain order.
                    if (AppsVariables.filterDomain)
                    {
                        LF.Clear();
                        foreach (var a in EmailDomainFilter)
                        {
                            if (stopProcess) { break; }
                            if (a.Checked)
                            {
                                LF.AddRange(EmailList.Where(X => X.Domain.Equals(a.Domain)));
                            }
                        }
                        EmailList.Clear();
                        EmailList.AddRange(LF);
                    }
                    // Runs on the output of the domain step, so with both steps on, a row must
                    // have a checked domain and a checked user.
                    if (AppsVariables.filterUser)
                    {
                        LF.Clear();
                        foreach (var a in EmailUserFilter)
                        {
                            if (stopProcess) { break; }
                            if (a.Checked)
                            {
                                LF.AddRange(EmailList.Where(X => X.User.Equals(a.User)));
                            }
                        }
                        EmailList.Clear();
                        EmailList.AddRange(LF);
                    }
                    // The content filter replaces the list with EmailNumberFilter as prepared by
                    // the dialog, ignoring the earlier steps.
                    if (AppsVariables.filterContent)
                    {
                        EmailList.Clear();
                        EmailList.AddRange(EmailNumberFilter);
                    }
                    this.Dispatcher.Invoke(() =>
                    {
                        lstEmailList.ItemsSource = EmailList;
                        EmailView = CollectionViewSource.GetDefaultView(EmailList);
                        EmailView.Refresh();
                        lblEmailListCount.Text = EmailList.Count().ToString();
                        HideProgressBar();
                        BtnStartOnStopOff();
                    });
                });
            }
        }

        /// <summary>
        /// Restores the full result set from EmailHolder and disables the clear-filter controls.
        /// </summary>
        private void btnFilterClear_Click(object sender, RoutedEventArgs e)
        {
            EmailList.Clear();
            EmailList.AddRange(EmailHolder);
            lstEmailList.ItemsSource = EmailList;
            EmailView = CollectionViewSource.GetDefaultView(EmailList);
            EmailView.Refresh();
            lblEmailListCount.Text = EmailList.Count().ToString();
            btnFilterClear.IsEnabled = false;
            mnuFilterClear.IsEnabled = false;
            btnClearMultiFilter.Visibility = Visibility.Hidden;
            mnuClearUndo.IsEnabled = false;
        }

        private void btnCustomAlert_Click(object sender, RoutedEventArgs e)
        {
            if (Fun.Alert("Notification!", AppsVariables.Custom_Message, "YES").ShowDialog().Value)
            {
                if (string.IsNullOrEmpty(Settings.Default.OfferUrl)) { Settings.Default.OfferUrl = Settings.Default.Properties["OfferUrl"].DefaultValue.ToString(); }
                Process.Start(Settings.Default.OfferUrl);
            }
        }
        /// <summary>
        /// After confirmation it cancels the token and raises the stop flags. The loops exit at
        /// their next check, and EndProgress runs once btnStartUrls_Click's await completes.
        /// </summary>
        private void BtnStop_Click(object sender, RoutedEventArgs e)
        {
            if (Fun.Alert("Stop Extractor...", "Do you want to stop extractor ?", "YES").ShowDialog().Value)
            {
                if (cts != null)
                {
                    // A paused source is resumed before Cancel is called, and the button label is
                    // reset.
                    if (cts.IsPaused()) { btnPauseResume.Label = "Pause"; cts.Resume(); }
                    cts.Cancel();
                }
                stopProcess = true;
                IsProcessing = false;
                TaskCancellingOrPausing = true;
                UpdateProgress("Stoping all open process...", "Please wait...", false);
            }
        }
        /// <summary>
        /// Toggles on the button label. Pause, after confirmation, pauses the token, stops the
        /// clock and enables saving of partial results. Resume reverses each of these steps.
        /// </summary>
        private void btnPauseResume_Click(object sender, RoutedEventArgs e)
        {
            if (btnPauseResume.Label == "Resume")
            {
                cts.Resume();
                timer.Start();
                Stop_Watch.Start();
                btnPauseResume.Label = "Pause";
                // Saving is locked again while the run continues.
                grpSave.IsEnabled = false;
                TaskCancellingOrPausing = false;
                IsProcessing = true;
                proDialog.pbStatus.IsIndeterminate = true;
                proDialog.btnProg.Visibility = Visibility.Collapsed;
                UpdateProgress("Resuming all paused process...", "Please wait...", false);
            }
            else
            {
                if (Fun.Alert("Pause Extractor...", "Do you want to pause extractor ?", "YES").ShowDialog().Value)
                {
                    cts.Pause();
                    timer.Stop();
                    Stop_Watch.Stop();
                    btnPauseResume.Label = "Resume";
                    grpSave.IsEnabled = true;
                    btnPauseResume.IsChecked = true;
                    IsProcessing = true;
                    stopProcess = false;
                    // While this flag is set, UpdateListNext discards results, so pages already in
                    // flight add nothing to the list. Fetch loops wait for resume.
                    TaskCancellingOrPausing = true;
                    proDialog.pbStatus.IsIndeterminate = false;
                    UpdateProgress("Process is being paused...", "Please wait...", false);
                }
            }
        }

        private void mnuStart_Click(object sender, RoutedEventArgs e)
        {
            btnStart.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        private void mnuSettings_Click(object sender, RoutedEventArgs e)
        {
            rbnSettings.IsSelected = true;
        }

        private void BtnSettings_Click(object sender, RoutedEventArgs e)
        {
            rbnSettings.IsSelected = true;
        }

        private void mnuExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void mnuAbout_Click(object sender, RoutedEventArgs e)
        {
            AppAbout();
        }

        private void mnuContactSupport_Click(object sender, RoutedEventArgs e)
        {
            AppContact("Enquiry");
        }

        private void mnuSendSuggestion_Click(object sender, RoutedEventArgs e)
        {
            AppContact("Feature");
        }

        private void btnProfile_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(Settings.Default.ProfileUrl)) { Settings.Default.ProfileUrl = Settings.Default.Properties["ProfileUrl"].DefaultValue.ToString(); }
            Process.Start(Settings.Default.ProfileUrl);
        }

        private void ChkAutoSave_Checked(object sender, RoutedEventArgs e)
        {
            if (!Settings.Default.Registered)
            {
                Fun.Alert("Register App ...", "To unlock auto save option register app.", "OK").ShowDialog();
                AppRegister();
                ChkAutoSave.IsChecked = false;
            }
        }

        private void mnuSendProblem_Click(object sender, RoutedEventArgs e)
        {
            AppContact("Issue");
        }

        private void mnuCheckUpdate_Click(object sender, RoutedEventArgs e)
        {
            AppUpdate();
        }

        private void mnuHelp_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(Settings.Default.SupportUrl)) { Settings.Default.SupportUrl = Settings.Default.Properties["SupportUrl"].DefaultValue.ToString(); }
            Process.Start(Settings.Default.SupportUrl);
        }

        /// <summary>
        /// URL mode: enables file loading and the domain and only-URLs options, and turns domain
        /// scanning on. The null check covers Checked firing during InitializeComponent.
        /// </summary>
        private void OptUrls_Checked(object sender, RoutedEventArgs e)
        {
            if (tabUrlsSE == null) { return; }
            mnuAddFiles.IsEnabled = true;
            btnLoadUrls.IsEnabled = true;
            tabUrlsSE.SelectedItem = tabUrls;
            ChkScanAllUrls.IsChecked = false;
            ChkScanDomain.IsChecked = true;
            ChkScanDomain.IsEnabled = true;
            ChkScanOnlyUrls.IsEnabled = true;
        }

        /// <summary>
        /// Keyword mode: disables file loading and the domain options, which apply to URL mode
        /// only.
        /// </summary>
        private void OptKeywords_Checked(object sender, RoutedEventArgs e)
        {
            if (tabUrlsSE == null) { return; }
            mnuAddFiles.IsEnabled = false;
            btnLoadUrls.IsEnabled = false;
            tabUrlsSE.SelectedItem = tabSE;
            ChkScanAllUrls.IsChecked = true;
            ChkScanDomain.IsEnabled = false;
            ChkScanOnlyUrls.IsEnabled = false;
        }

        /// <summary>
        /// Re-sorts the locations so checked ones come first, then selects the first entry.
        /// OrderByDescending on a bool puts true before false, and LINQ ordering is stable, so the
        /// original order holds within each group.
        /// </summary>
        private void cmbLocations_LostFocus(object sender, RoutedEventArgs e)
        {
            var sortedLocations = lstLocationView.OrderByDescending(L => L.IsChecked == true);
            cmbLocations.ItemsSource = sortedLocations;
            cmbLocations.SelectedIndex = 0;

            LocationView = CollectionViewSource.GetDefaultView(sortedLocations);
            LocationView.Refresh();
        }

        /// <summary>
        /// Same restore as btnFilterClear_Click, and also resets the total label to the restored
        /// count.
        /// </summary>
        private void btnClearMultiFilter_Click(object sender, RoutedEventArgs e)
        {
            EmailList.Clear();
            EmailList.AddRange(EmailHolder);
            lstEmailList.ItemsSource = EmailList;
            EmailView = CollectionViewSource.GetDefaultView(EmailList);
            EmailView.Refresh();
            lblEmailListCount.Text = EmailList.Count().ToString();
            lblTotalEmails.Content = EmailList.Count().ToString();
            btnFilterClear.IsEnabled = false;
            mnuFilterClear.IsEnabled = false;
            btnClearMultiFilter.Visibility = Visibility.Hidden;
            mnuClearUndo.IsEnabled = false;
        }

        private void ChkSaveOnlyItems_Checked(object sender, RoutedEventArgs e)
        {
            SaveAllColumns = true;
        }

        private void ChkSaveOnlyItems_Unchecked(object sender, RoutedEventArgs e)
        {
            SaveAllColumns = false;
        }

        /// <summary>
        /// Column 2 of the main grid holds the log: width 0 hides it and 350 shows it. The label
        /// text tells which state is current.
        /// </summary>
        private void BtnShowLog_Click(object sender, RoutedEventArgs e)
        {
            if (lblShowLog.Text.Contains("Hide"))
            {
                mainGrid.ColumnDefinitions[2].Width = new GridLength(0);
                lblShowLog.Text = "« Show Log";
            }
            else
            {
                mainGrid.ColumnDefinitions[2].Width = new GridLength(350);
                lblShowLog.Text = "Hide Log »";
            }
        }

        /// <summary>
        /// Shows one row per EmailId from EmailAllList, keeping the first occurrence. EmailAllList
        /// is left unchanged, so Show All can bring the duplicates back.
        /// </summary>
        private void btnUniqueItems_Click(object sender, RoutedEventArgs e)
        {
            EmailList = EmailAllList
                           .GroupBy(x => x.EmailId)
                           .Select(x => x.First())
                           .ToList();
            lstEmailList.ItemsSource = EmailList;
            EmailView = CollectionViewSource.GetDefaultView(EmailList);
            EmailView.Refresh();
            lblEmailListCount.Text = EmailList.Count.ToString();
        }

        /// <summary>
        /// Delete removes the selected rows after confirmation. When every row is selected, the
        /// list is cleared and undo is enabled, which restores from EmailHolder.
        /// </summary>
        private void lstEmailList_KeyDown(object sender, KeyEventArgs e)
        {
            if (IsProcessing) { return; }
            if (e.Key == Key.Delete)
            {
                if (!Fun.Alert("Confirm Delete!", "Do you want to delete selected data from list?", "YES").ShowDialog().Value) { return; }
                if (lstEmailList.SelectedItems.Count == lstEmailList.Items.Count)
                {
                    EmailList.Clear();
                    EmailView.Refresh();
                    BtnFilterTinyEmail.Visibility = Visibility.Hidden;
                    btnClearMultiFilter.Visibility = Visibility.Hidden;
                    btnClearFilesUndo.IsEnabled = true;
                    mnuClearUndo.IsEnabled = true;
                    return;
                }
                // Selected items are copied first, because removing rows changes SelectedItems
                // while it is being enumerated.
                List<EmailDetail> selectedItems = new List<EmailDetail>();
                foreach (var item in lstEmailList.SelectedItems)
                {
                    selectedItems.Add(item as EmailDetail);
                }
                foreach (var item in selectedItems)
                {
                    EmailList.Remove(item);
                }
                EmailView.Refresh();
            }
        }

        /// <summary>
        /// Opens AutoSaveDir, not the folder of the path shown in the box.
        /// </summary>
        private void TxtSaveFile_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (string.IsNullOrEmpty(TxtSaveFile.Text)) { return; }
            if (!System.IO.Directory.Exists(AutoSaveDir)) { return; }
            Process.Start(AutoSaveDir);
        }

        /// <summary>
        /// Points the list back at EmailAllList, duplicates included.
        /// </summary>
        private void btnDupesItems_Click(object sender, RoutedEventArgs e)
        {
            EmailList = EmailAllList;
            lstEmailList.ItemsSource = EmailList;
            EmailView = CollectionViewSource.GetDefaultView(EmailList);
            EmailView.Refresh();
            lblEmailListCount.Text = EmailList.Count.ToString();
        }

        /// <summary>
        /// Reset: the fourth double-click (counter already above 2) closes any window titled
        /// "Processing..." and unlocks the controls. The counter then restarts at 1, so each later
        /// reset takes three more double-clicks.
        /// </summary>
        private void Status_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (resetApp > 2)
            {
                foreach (Window item in Application.Current.Windows)
                {
                    if (item.Title.Equals("Processing...")) { item.Close(); }
                }
                BtnStartOnStopOff();
                resetApp = 0;
            }
            resetApp += 1;
        }

        /// <summary>
        /// Sorts on a column-header click. Every header gets the plain template, and the clicked
        /// one gets an up or down arrow that matches the new direction. The click is ignored during
        /// a run, with no results, or on the padding header.
        /// </summary>
        private void lstEmailList_Click(object sender, RoutedEventArgs e)
        {
            if (IsProcessing) { return; }
            if (EmailList.Count == 0) { return; }
            var headerClicked = e.OriginalSource as GridViewColumnHeader;
            if (headerClicked == null) { return; }
            if (headerClicked.Role == GridViewColumnHeaderRole.Padding) { return; }
            // The column's binding path names the sort property; EmailId is used when the column
            // has no simple binding.
            var sortBy = (headerClicked.Column.DisplayMemberBinding as Binding)?.Path?.Path ?? "EmailId";
            foreach (GridViewColumn item in ((GridView)lstEmailList.View).Columns)
            {
                item.HeaderTemplate = this.Resources["HeaderTemplateDefault"] as DataTemplate;
            }
            if (ApplySort(EmailView, sortBy) == ListSortDirection.Ascending)
            {
                headerClicked.Column.HeaderTemplate = Resources["HeaderTemplateArrowUp"] as DataTemplate;
            }
            else
            {
                headerClicked.Column.HeaderTemplate = Resources["HeaderTemplateArrowDown"] as DataTemplate;
            }
        }

        /// <summary>
        /// Toggles the direction when the same property is sorted again, otherwise starts
        /// ascending, and keeps only one sort description. EmailId ascending, then EmailId again,
        /// gives descending; Domain next gives Domain ascending. A null view just returns
        /// Ascending, and an empty name clears sorting.
        /// </summary>
        internal static ListSortDirection ApplySort(ICollectionView view, string propertyName)
        {
            ListSortDirection newDir = ListSortDirection.Ascending;
            if (view == null) { return newDir; }
            if (view.SortDescriptions.Count > 0)
            {
                SortDescription currentSort = view.SortDescriptions[0];
                if (currentSort.PropertyName == propertyName)
                {
                    if (currentSort.Direction == ListSortDirection.Ascending)
                    {
                        newDir = ListSortDirection.Descending;
                    }
                    else
                    {
                        newDir = ListSortDirection.Ascending;
                    }
                }
                view.SortDescriptions.Clear();
            }
            if (!String.IsNullOrEmpty(propertyName))
            {
                view.SortDescriptions.Add(new SortDescription(propertyName, newDir));
            }
            return newDir;
        }

        /// <summary>
        /// Later UpdateProgress calls show the full dialog, because OpenProDialog stays true until
        /// the next run start clears it.
        /// </summary>
        private void pbCalculationProgress_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OpenProDialog = true;
        }
    }
}
