/*
 * Handler signature taking the sender and a StartupNextInstanceEventArgs object.
 */
namespace SoldaTix.Utility.SingleInstance
{
	public delegate void StartupNextInstanceEventHandler(object sender, StartupNextInstanceEventArgs e);
}
