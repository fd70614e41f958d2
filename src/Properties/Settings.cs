/*
 * Declares the user's settings as typed properties over ApplicationSettingsBase's name-keyed
 * store. They cover the server and page addresses, the licence and login state, and the extraction
 * options. Every window uses the one Default instance, so a change made in one dialog is seen by
 * the others at once. Values reach disk only when Save is called, as LoginDialog does after a
 * successful login. Each getter casts the stored object to its declared type, and the key string
 * must equal the property name to be found.
 */
using System.Configuration;

namespace ObsaTra.Properties
{
    /// <summary>
    /// The user's settings, stored per user by ApplicationSettingsBase. Every setting has a default,
    /// because the code reads Properties["X"].DefaultValue to reset one.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so access from several threads is serialized. The static
        /// property hands out that single wrapper, created once.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// UserScopedSetting keeps the value in the current user's own config file, which the app
        /// may change and save, rather than in the application config.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("http://localhost:5080/")]
        public string ApiServer
        {
            get { return (string)this["ApiServer"]; }
            set { this["ApiServer"] = value; }
        }

        /// <summary>
        /// ContactDialog resends the contact request here when the answer from ApiServer has a
        /// title containing "Error". With the defaults, both settings name the same server.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("http://localhost:5080/")]
        public string ApiFallServer
        {
            get { return (string)this["ApiFallServer"]; }
            set { this["ApiFallServer"] = value; }
        }

        /// <summary>
        /// Address of the engine list, the JSON that Root models.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("http://localhost:5080/se.json")]
        public string SeUrl
        {
            get { return (string)this["SeUrl"]; }
            set { this["SeUrl"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("http://localhost:5080/support")]
        public string SupportUrl
        {
            get { return (string)this["SupportUrl"]; }
            set { this["SupportUrl"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("http://localhost:5080/order")]
        public string OrderUrl
        {
            get { return (string)this["OrderUrl"]; }
            set { this["OrderUrl"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("http://localhost:5080/privacy")]
        public string PrivacyUrl
        {
            get { return (string)this["PrivacyUrl"]; }
            set { this["PrivacyUrl"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("http://localhost:5080/faq")]
        public string FaqUrl
        {
            get { return (string)this["FaqUrl"]; }
            set { this["FaqUrl"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("http://localhost:5080/offer")]
        public string OfferUrl
        {
            get { return (string)this["OfferUrl"]; }
            set { this["OfferUrl"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("http://localhost:5080/profile")]
        public string ProfileUrl
        {
            get { return (string)this["ProfileUrl"]; }
            set { this["ProfileUrl"] = value; }
        }

        /// <summary>
        /// Empty by default. While it stays empty, ContactDialog computes an id on each send and
        /// does not store it here.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string MachineId
        {
            get { return (string)this["MachineId"]; }
            set { this["MachineId"] = value; }
        }

        /// <summary>
        /// Shown in the about box after "License Status : ", so an unregistered copy shows the
        /// default sentence.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("App is not registered.")]
        public string LicenseStatus
        {
            get { return (string)this["LicenseStatus"]; }
            set { this["LicenseStatus"] = value; }
        }

        /// <summary>
        /// Default values are strings converted to the property's type. "False" here becomes the
        /// bool false, and "0" in the int settings becomes 0.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool Registered
        {
            get { return (bool)this["Registered"]; }
            set { this["Registered"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int AppRegistered
        {
            get { return (int)this["AppRegistered"]; }
            set { this["AppRegistered"] = value; }
        }

        /// <summary>
        /// Shown in the about box after "Edition : ".
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Trial")]
        public string AppVariant
        {
            get { return (string)this["AppVariant"]; }
            set { this["AppVariant"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string KeyId
        {
            get { return (string)this["KeyId"]; }
            set { this["KeyId"] = value; }
        }

        /// <summary>
        /// Login writes the typed email here before the licence check. The contact form and a
        /// remembered login read it back to fill their email boxes.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string UserEmail
        {
            get { return (string)this["UserEmail"]; }
            set { this["UserEmail"] = value; }
        }

        /// <summary>
        /// Sent as the sender's name in contact requests, and sent as an empty string while it
        /// keeps its default.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string UserName
        {
            get { return (string)this["UserName"]; }
            set { this["UserName"] = value; }
        }

        /// <summary>
        /// Holds the Base64 text that Fun.Encrypt returns, not the typed password. A remembered
        /// login puts this text in the box, so Login finds them equal and sends it unchanged.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Password
        {
            get { return (string)this["Password"]; }
            set { this["Password"] = value; }
        }

        /// <summary>
        /// Login sets this after a success. While it is true, the login dialog fills its boxes from
        /// these settings and logs in as soon as it loads.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool Remember
        {
            get { return (bool)this["Remember"]; }
            set { this["Remember"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int UserRegistered
        {
            get { return (int)this["UserRegistered"]; }
            set { this["UserRegistered"] = value; }
        }

        /// <summary>
        /// This is 1 after a successful login and 0 after a failed one. Only the success path also
        /// calls Save.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int LoginState
        {
            get { return (int)this["LoginState"]; }
            set { this["LoginState"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Email")]
        public string ExtractCommand
        {
            get { return (string)this["ExtractCommand"]; }
            set { this["ExtractCommand"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ListDupes
        {
            get { return (bool)this["ListDupes"]; }
            set { this["ListDupes"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool AutoStart
        {
            get { return (bool)this["AutoStart"]; }
            set { this["AutoStart"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool AutoSave
        {
            get { return (bool)this["AutoSave"]; }
            set { this["AutoSave"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool SaveAllColumns
        {
            get { return (bool)this["SaveAllColumns"]; }
            set { this["SaveAllColumns"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string AutoSaveFolder
        {
            get { return (string)this["AutoSaveFolder"]; }
            set { this["AutoSaveFolder"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string InitialFolder
        {
            get { return (string)this["InitialFolder"]; }
            set { this["InitialFolder"] = value; }
        }

        /// <summary>
        /// The default is a hint sentence, not a working pattern, and it stays the stored value
        /// until the user replaces it.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Enter your regular expression here.")]
        public string CustomRegEx
        {
            get { return (string)this["CustomRegEx"]; }
            set { this["CustomRegEx"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int InitialFileTypes
        {
            get { return (int)this["InitialFileTypes"]; }
            set { this["InitialFileTypes"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SkipEmailTerms
        {
            get { return (string)this["SkipEmailTerms"]; }
            set { this["SkipEmailTerms"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SkipUrlTerms
        {
            get { return (string)this["SkipUrlTerms"]; }
            set { this["SkipUrlTerms"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("3")]
        public int ScanLevel
        {
            get { return (int)this["ScanLevel"]; }
            set { this["ScanLevel"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("5")]
        public int ScanPage
        {
            get { return (int)this["ScanPage"]; }
            set { this["ScanPage"] = value; }
        }
    }
}
