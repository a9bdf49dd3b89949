using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace ActivationLauncher.ProductRegister
{
    /// <summary>
    /// Client proxy of the vendor's ASMX registration service (ProdRegister.asmx), in the form the
    /// web-reference tool generates: one SOAP call, ProcessRegistrationWeb, with 21 strings in
    /// ProductRegistration's order, answering an array of strings. The service description is not
    /// in the tree, so the XML namespace is the ASMX default and the element names are the
    /// caller's.
    /// </summary>
    [WebServiceBinding(Name = "ProdRegisterSoap", Namespace = ServiceNamespace)]
    public class ProdRegister : SoapHttpClientProtocol
    {
        private const string ServiceNamespace = "http://tempuri.org/";

        [SoapDocumentMethod(ServiceNamespace + "ProcessRegistrationWeb", RequestNamespace = ServiceNamespace,
            ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string[] ProcessRegistrationWeb(string productCode, string version, string fullAUINumber, string reserved1,
            string cboNumber, string registrationCode, string purchaseDate, string firstName, string lastName,
            string title, string company, string address1, string address2, string city, string state,
            string postalCode, string country, string phone, string reserved2, string email, string source)
        {
            object[] results = Invoke("ProcessRegistrationWeb", new object[]
            {
                productCode, version, fullAUINumber, reserved1, cboNumber, registrationCode, purchaseDate,
                firstName, lastName, title, company, address1, address2, city, state, postalCode, country,
                phone, reserved2, email, source
            });
            return (string[])results[0];
        }
    }
}
