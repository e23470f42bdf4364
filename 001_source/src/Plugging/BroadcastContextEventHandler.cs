/*
 * Delegate signature for handlers that receive a sender and BroadcastContextEventArgs.
 */
namespace SharpAccessory.GenericBusinessClient.Plugging
{
    public delegate void BroadcastContextEventHandler(object sender, BroadcastContextEventArgs e);
}
