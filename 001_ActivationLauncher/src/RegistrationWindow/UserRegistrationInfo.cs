using System;
using System.IO;
using System.Linq;
using SoldaTix;

namespace ActivationLauncher
{
    /// <summary>
    /// The buyer's details sent with the product registration.
    /// </summary>
    public interface IUserRegistrationInfo
    {
        string FirstName { get; }
        string LastName { get; }
        string Title { get; }
        string Company { get; }
        string Address1 { get; }
        string Address2 { get; }
        string City { get; }
        string State { get; }
        string PostalCode { get; }
        string Country { get; }
        string Phone { get; }
        string Email { get; }
        DateTime PurchaseDate { get; }
    }

    /// <summary>
    /// The registration details, kept between runs in an XML file in the user's application data
    /// folder so the dialog opens filled in with the last ones saved.
    /// </summary>
    public class UserRegistrationInfo : IUserRegistrationInfo
    {
        public static readonly string FilePath = Path.Combine(
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AlraLio"),
            "RegistrationInfo.xml");

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Title { get; set; }
        public string Company { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public DateTime PurchaseDate { get; set; }

        /// <summary>
        /// Name, postal address and e-mail are required; title, company, second address line, state
        /// and phone are not.
        /// </summary>
        public bool IsOKToSave
        {
            get
            {
                return new[] { FirstName, LastName, Address1, City, PostalCode, Country, Email }
                    .All(value => !string.IsNullOrWhiteSpace(value));
            }
        }

        /// <summary>
        /// The details saved last, or empty ones dated today when none were saved.
        /// </summary>
        public static UserRegistrationInfo Load()
        {
            return XmlSerializationHelper.Deserialize<UserRegistrationInfo>(FilePath)
                   ?? new UserRegistrationInfo { PurchaseDate = DateTime.Today };
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            XmlSerializationHelper.Serialize(FilePath, this);
        }
    }
}
