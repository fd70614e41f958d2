using System;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using ObsaTra.Dialogs;

namespace ObsaTra
{
    /// <summary>
    /// Helpers the windows share: alerts, the password encryption and small checks.
    /// </summary>
    public static class Fun
    {
        /// <summary>
        /// An alert for the caller to open with ShowDialog, which returns true when the button
        /// is pressed. All but "OK" alerts get a second button that returns false.
        /// </summary>
        public static AlertDialog Alert(string title, string message, string button, string icon = null)
        {
            AlertDialog alert = new AlertDialog(title, message, button, icon);
            Window main = Application.Current.MainWindow;
            if (main != null && main.IsVisible)
            {
                alert.Owner = main;
                alert.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            return alert;
        }

        /// <summary>
        /// TripleDES over the UTF-8 text, keyed by the app code (MD5-hashed when useHashing),
        /// Base64 out.
        /// </summary>
        public static string Encrypt(string text, bool useHashing)
        {
            byte[] keyArray = Encoding.UTF8.GetBytes(AppsVariables.App_Code);
            if (useHashing)
            {
                using (MD5 md5 = MD5.Create())
                {
                    keyArray = md5.ComputeHash(keyArray);
                }
            }
            byte[] toEncrypt = Encoding.UTF8.GetBytes(text);
            using (TripleDES tdes = TripleDES.Create())
            {
                tdes.Key = keyArray;
                tdes.Mode = CipherMode.ECB;
                tdes.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform transform = tdes.CreateEncryptor())
                {
                    byte[] result = transform.TransformFinalBlock(toEncrypt, 0, toEncrypt.Length);
                    return Convert.ToBase64String(result);
                }
            }
        }

        /// <summary>
        /// The text without its white space, as a key typed or pasted with spaces or line breaks.
        /// </summary>
        public static string CleanString(string text)
        {
            return Regex.Replace(text, @"\s+", "");
        }

        /// <summary>
        /// The check SignupDialog makes of an email: a dot, an at sign, and a valid address.
        /// </summary>
        public static bool IsValidEmail(string email)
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

        public static bool CheckInternetAvailability()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
