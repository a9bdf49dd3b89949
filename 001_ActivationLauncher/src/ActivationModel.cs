using Activation;
using SoldaTix;

namespace ActivationLauncher
{
    /// <summary>
    /// The product the tool was started for, and its licence as the licence library (Xdbmgr)
    /// reports it. Every query asks the library again; only the library can activate the product.
    /// </summary>
    public class ActivationModel
    {
        private readonly XdbmgrWrapper _xdbmgrWrapper;

        public ActivationModel(string productCode, string productName, string cboNumber, EApplicationType applicationType)
        {
            ProductCode = productCode;
            ProductName = productName;
            CboNumber = cboNumber;
            ApplicationType = applicationType;
            _xdbmgrWrapper = new XdbmgrWrapper();
        }

        public string ProductCode { get; private set; }
        public string ProductName { get; private set; }
        public string CboNumber { get; private set; }
        public EApplicationType ApplicationType { get; private set; }

        /// <summary>
        /// The product version sent with the registration.
        /// </summary>
        public string Version
        {
            get
            {
                return (ApplicationType == EApplicationType.WombatLab
                    ? XdbmgrWrapper.WombatLabProductVersion
                    : XdbmgrWrapper.WombatProductVersion).ToString();
            }
        }

        public bool IsActivated
        {
            get { return _xdbmgrWrapper.GetLicenseStatus(ProductCode) == ELicenseStatus.Licensed; }
        }

        public int TrialDaysRemaining
        {
            get { return _xdbmgrWrapper.GetTrialDaysRemaining(ProductCode); }
        }

        /// <summary>
        /// Sends the registration to the vendor's service and gives its answer.
        /// </summary>
        public string[] RegisterProduct(string fullAUINumber, string registrationCode, IUserRegistrationInfo userRegistrationInfo)
        {
            return new ProductRegistration().RegisterProduct(ProductCode, Version, fullAUINumber, CboNumber,
                registrationCode, userRegistrationInfo);
        }

        /// <summary>
        /// Asks the licence library with its own dialog shown (show = 1), where the user enters
        /// the code given by telephone; true when the library then reports the product licensed.
        /// </summary>
        public bool ActivateManually()
        {
            XdbmgrWrapper.CheckLicense(ProductCode, ProductName, 1);
            return IsActivated;
        }
    }
}
