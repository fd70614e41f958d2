/*
 * Filters the extracted list by a typed regular expression. The matches replace MainWindow's
 * filter list, and the content filter becomes the only active one.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace ObsaTra.Dialogs
{
    /// <summary>
    /// Interaction logic for NumberFilterDialog.xaml
    /// </summary>
    public partial class NumberFilterDialog : Window
    {
        public NumberFilterDialog()
        {
            this.InitializeComponent();
            this.MouseLeftButtonDown += new MouseButtonEventHandler(NumberFilter_MouseLeftButtonDown);
        }

        private void NumberFilter_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void ExitBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void ApplyBtn_Click(object sender, RoutedEventArgs e)
        {
            lblErrorPattern.Visibility = Visibility.Hidden;
            // An invalid pattern shows an error here instead of reaching the Regex constructor
            // below.
            if (!MainWindow.IsValidRegexPattern(txtPattern.Text))
            {
                lblErrorPattern.Text = "Please enter a valid pattern.";
                lblErrorPattern.Visibility = Visibility.Visible;
                return;
            }
            Regex pattern = new Regex(txtPattern.Text, RegexOptions.IgnoreCase);
            // Matching is case-insensitive and unanchored. For example, "^\+1" keeps items whose
            // EmailId starts with +1, while "55" keeps any item containing 55 anywhere.
            MainWindow.EmailNumberFilter = MainWindow.EmailList.Where(X => pattern.IsMatch(X.EmailId)).ToList();
            // Setting all three flags makes the content filter the only one applied, clearing any
            // earlier domain or user filter.
            AppsVariables.filterContent = true;
            AppsVariables.filterDomain = false;
            AppsVariables.filterUser = false;
            MainWindow.FilterApplied = true;
            DialogResult = true;
        }
    }
}
