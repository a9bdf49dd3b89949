/*
 * Read-only view of a customer: names, phone number and a Guid.
 */
using System;

namespace Wombat.CustomerFiles
{
    public interface ICustomer
    {
        string LastName { get; }

        string FirstName { get; }

        string PhoneNumber { get; }

        Guid Guid { get; }
    }
}
