/*
 * Sends a product registration to a web-service proxy and returns the string array the service
 * answers with. The constructor builds the proxy through the static CreateWebService delegate, so
 * replacing that delegate before creating an instance changes which proxy is used. RegisterProduct
 * flattens the optional user details into the positional arguments of the service call.
 */
using ActivationLauncher.ProductRegister;
using System;
using System.Globalization;

namespace ActivationLauncher
{
    public class ProductRegistration
    {
        /// <summary>
        /// Created once per instance and reused for every RegisterProduct call.
        /// </summary>
        private readonly ProdRegister _service;

        public ProductRegistration()
        {
            _service = CreateWebService();
        }

        public virtual string[] RegisterProduct(string productCode, string version, string fullAUINumber, string cboNumber, string registrationCode, IUserRegistrationInfo userRegistrationInfo)
        {
            // With no user details, every text field is sent as an empty string and the purchase
            // date as the current local time.
            string firstName = userRegistrationInfo != null ? userRegistrationInfo.FirstName : "";
            string lastName = userRegistrationInfo != null ? userRegistrationInfo.LastName : "";
            string title = userRegistrationInfo != null ? userRegistrationInfo.Title : "";
            string company = userRegistrationInfo != null ? userRegistrationInfo.Company : "";
            string address1 = userRegistrationInfo != null ? userRegistrationInfo.Address1 : "";
            string address2 = userRegistrationInfo != null ? userRegistrationInfo.Address2 : "";
            string city = userRegistrationInfo != null ? userRegistrationInfo.City : "";
            string state = userRegistrationInfo != null ? userRegistrationInfo.State : "";
            string postalCode = userRegistrationInfo != null ? userRegistrationInfo.PostalCode : "";
            string country = userRegistrationInfo != null ? userRegistrationInfo.Country : "";
            string phone = userRegistrationInfo != null ? userRegistrationInfo.Phone : "";
            DateTime purchasedDate = userRegistrationInfo != null ? userRegistrationInfo.PurchaseDate : DateTime.Now;
            string email = "";

            // Only email is also guarded against null, so a null email is sent as an empty string
            // while the other fields pass through whatever the details object holds.
            if (userRegistrationInfo != null && userRegistrationInfo.Email != null)
            {
                email = userRegistrationInfo.Email;
            }

            // Arguments are positional and must follow the proxy's parameter order. The two ""
            // slots and "Web" are fixed. The date is MM/dd/yyyy with "/" in every culture.
            string[] results = _service.ProcessRegistrationWeb(
                    productCode,
                    version,
                    fullAUINumber,
                    "",
                    cboNumber,
                    registrationCode,
                    string.Format(CultureInfo.InvariantCulture, "{0:MM/dd/yyyy}", purchasedDate),
                    firstName,
                    lastName,
                    title,
                    company,
                    address1,
                    address2,
                    city,
                    state,
                    postalCode,
                    country,
                    phone,
                    "",
                    email,
                    "Web");

            return results;
        }



        public delegate ProdRegister CreateWebServiceDelegate();

        /// <summary>
        /// Public and static, so it can be reassigned, for example to return a proxy with a
        /// different Url; instances created afterwards use the new delegate.
        /// </summary>
        public static CreateWebServiceDelegate CreateWebService = () => new ProdRegister { Url = "https://www.vendor.example/WebServices/ProdRegister.asmx" };
    }
}
