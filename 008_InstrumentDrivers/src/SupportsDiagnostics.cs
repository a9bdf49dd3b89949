/*
 * Declares an internal class with no members in the InstrumentDrivers namespace.
 */
namespace InstrumentDrivers
{
    class SupportsDiagnostics
    {
    }
}
