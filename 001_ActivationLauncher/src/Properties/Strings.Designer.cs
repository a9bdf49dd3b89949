namespace ActivationLauncher.Properties {
    /// <summary>
    ///   The tool's texts (Strings.resx), looked up in the current UI culture. Public, so the
    ///   windows bind to them with x:Static.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Strings {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Strings() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ActivationLauncher.Properties.Strings", typeof(Strings).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string DefaultProductName {
            get { return ResourceManager.GetString("DefaultProductName", resourceCulture); }
        }

        public static string StatusActivated {
            get { return ResourceManager.GetString("StatusActivated", resourceCulture); }
        }

        public static string StatusTrialDays {
            get { return ResourceManager.GetString("StatusTrialDays", resourceCulture); }
        }

        public static string NoConnection {
            get { return ResourceManager.GetString("NoConnection", resourceCulture); }
        }

        public static string RegistrationSent {
            get { return ResourceManager.GetString("RegistrationSent", resourceCulture); }
        }

        public static string RegistrationFailed {
            get { return ResourceManager.GetString("RegistrationFailed", resourceCulture); }
        }

        public static string NotActivated {
            get { return ResourceManager.GetString("NotActivated", resourceCulture); }
        }

        public static string AUINumber {
            get { return ResourceManager.GetString("AUINumber", resourceCulture); }
        }

        public static string RegistrationCode {
            get { return ResourceManager.GetString("RegistrationCode", resourceCulture); }
        }

        public static string Register {
            get { return ResourceManager.GetString("Register", resourceCulture); }
        }

        public static string RegisterOnline {
            get { return ResourceManager.GetString("RegisterOnline", resourceCulture); }
        }

        public static string Close {
            get { return ResourceManager.GetString("Close", resourceCulture); }
        }

        public static string Cancel {
            get { return ResourceManager.GetString("Cancel", resourceCulture); }
        }

        public static string ManualActivation {
            get { return ResourceManager.GetString("ManualActivation", resourceCulture); }
        }

        public static string ProductCode {
            get { return ResourceManager.GetString("ProductCode", resourceCulture); }
        }

        public static string OrderNumber {
            get { return ResourceManager.GetString("OrderNumber", resourceCulture); }
        }

        public static string ActivateManually {
            get { return ResourceManager.GetString("ActivateManually", resourceCulture); }
        }

        public static string RegistrationDetails {
            get { return ResourceManager.GetString("RegistrationDetails", resourceCulture); }
        }

        public static string FirstName {
            get { return ResourceManager.GetString("FirstName", resourceCulture); }
        }

        public static string LastName {
            get { return ResourceManager.GetString("LastName", resourceCulture); }
        }

        public static string Title {
            get { return ResourceManager.GetString("Title", resourceCulture); }
        }

        public static string Company {
            get { return ResourceManager.GetString("Company", resourceCulture); }
        }

        public static string Address1 {
            get { return ResourceManager.GetString("Address1", resourceCulture); }
        }

        public static string Address2 {
            get { return ResourceManager.GetString("Address2", resourceCulture); }
        }

        public static string City {
            get { return ResourceManager.GetString("City", resourceCulture); }
        }

        public static string State {
            get { return ResourceManager.GetString("State", resourceCulture); }
        }

        public static string PostalCode {
            get { return ResourceManager.GetString("PostalCode", resourceCulture); }
        }

        public static string Country {
            get { return ResourceManager.GetString("Country", resourceCulture); }
        }

        public static string Phone {
            get { return ResourceManager.GetString("Phone", resourceCulture); }
        }

        public static string Email {
            get { return ResourceManager.GetString("Email", resourceCulture); }
        }

        public static string PurchaseDate {
            get { return ResourceManager.GetString("PurchaseDate", resourceCulture); }
        }
    }
}
