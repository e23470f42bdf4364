/*
 * Callback taking the sending plugin and a message by reference, so handlers can change it.
 */
namespace SharpAccessory.GenericBusinessClient.Plugging
{
    public delegate void PluginCallback(Plugin sender, ref PluginMessage msg);
}
