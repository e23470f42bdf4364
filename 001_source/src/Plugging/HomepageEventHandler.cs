/*
 * Delegate signature for handlers that receive a sender and HomepageEventArgs.
 */
namespace SharpAccessory.GenericBusinessClient.Plugging
{
    public delegate void HomepageEventHandler(object sender, HomepageEventArgs e);
}
