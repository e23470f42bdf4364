/*
 * A sealed, typed collection of plugin configurations, offering only a parameterless constructor.
 */
using SharpAccessory.Collections;

namespace SharpAccessory.GenericBusinessClient.Configuration
{
    public sealed class PluginConfigurationCollection : Collection<PluginConfiguration>
    {
        public PluginConfigurationCollection()
            : base()
        {
        }
    }
}
