/*
 * Counts the extracted items per domain and per user in MainWindow's shared lists and shows both
 * counts in two list boxes. On Apply, the checked entries become the shared filter flags, and
 * DialogResult tells the caller whether to filter.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ObsaTra.Models;

namespace ObsaTra.Dialogs
{
    /// <summary>
    /// Interaction logic for EmailFilterDialog.xaml
    /// </summary>
    public partial class EmailFilterDialog : Window
    {
        public EmailFilterDialog()
        {
            this.InitializeComponent();
            this.MouseLeftButtonDown += new MouseButtonEventHandler(EmailFilter_MouseLeftButtonDown);

            // The lists are emptied at each run, so they are built once per run and the checks
            // made earlier are kept when the dialog is opened again.
            if (MainWindow.EmailDomainFilter.Count == 0)
            {
                // Items whose Domain values are x, x and y give two entries: x with Count 2 and y
                // with Count 1.
                MainWindow.EmailDomainFilter.AddRange(MainWindow.EmailList
                    .GroupBy(X => X.Domain)
                    .Select(G => new EmailDomainStats { Domain = G.Key, Count = G.Count() }));
            }
            if (MainWindow.EmailUserFilter.Count == 0)
            {
                MainWindow.EmailUserFilter.AddRange(MainWindow.EmailList
                    .GroupBy(X => X.User)
                    .Select(G => new EmailUserStats { User = G.Key, Count = G.Count() }));
            }
            // The boxes show the shared lists themselves, so ApplyBtn_Click reads Checked from
            // these same objects.
            lstDomains.ItemsSource = MainWindow.EmailDomainFilter;
            lstUsers.ItemsSource = MainWindow.EmailUserFilter;
        }

        private void EmailFilter_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the window be dragged from any spot that is pressed.
            DragMove();
        }

        private void ExitBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void ApplyBtn_Click(object sender, RoutedEventArgs e)
        {
            AppsVariables.filterDomain = MainWindow.EmailDomainFilter.Any(X => X.Checked);
            AppsVariables.filterUser = MainWindow.EmailUserFilter.Any(X => X.Checked);
            // An email filter turns off any content filter.
            AppsVariables.filterContent = false;
            // Nothing checked withdraws the filter.
            MainWindow.FilterApplied = AppsVariables.filterDomain || AppsVariables.filterUser;
            // Setting DialogResult closes the dialog, and ShowDialog returns true.
            DialogResult = true;
        }
    }
}
