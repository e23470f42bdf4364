using System.Windows.Forms;

using SharpAccessory.GenericBusinessClient.VisualComponents;

namespace SharpAccessory.GenericBusinessClient.Plugging
{
    /// <summary>
    /// Represents the base of all plugins. The host creates every public, non-abstract subclass
    /// of a plugin assembly with its public parameterless constructor and talks to it by messages.
    /// </summary>
    public abstract class Plugin
    {
        #region Fields

        /// <summary>
        /// Stores the callback to the host.
        /// </summary>
        private PluginCallback callback;

        /// <summary>
        /// Stores the broadcast context event.
        /// </summary>
        private BroadcastContextEventHandler broadcastContext;

        /// <summary>
        /// Stores the control the base answers if the plugin gives none.
        /// </summary>
        private Control control;

        #endregion

        #region Events

        /// <summary>
        /// Occurs if a plugin has broadcast a context to all plugins.
        /// </summary>
        public event BroadcastContextEventHandler BroadcastContext
        {
            add
            {
                broadcastContext += value;
            }
            remove
            {
                broadcastContext -= value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Processes a message of the host. A plugin overrides it for the messages it answers and
        /// calls the base for the others: it keeps the callback, raises <see cref="BroadcastContext"/>
        /// and, unless the plugin gives them, answers no homepage, an empty control, an empty text
        /// and no tool buttons.
        /// </summary>
        /// <param name="msg">The message; its result goes back to the host.</param>
        public virtual void ProcessMessage(ref PluginMessage msg)
        {
            switch (msg.Message)
            {
                case PluginMessages.ActivateCallback:
                    // LParam must be a PluginCallback, or the cast throws. Until this message
                    // arrives the callback is null.
                    callback = (PluginCallback) msg.LParam;
                    break;

                case PluginMessages.HomepageInfo:
                    // Only a null result is filled in, so a result an override set before calling
                    // the base is kept.
                    msg.Result = msg.Result ?? HomepageInfo.Empty;
                    break;

                case PluginMessages.Control:
                    // Created once and reused, so every Control message without a plugin result
                    // answers the same instance.
                    if (control == null)
                    {
                        control = new Control();
                        control.Dock = DockStyle.Fill;
                    }
                    msg.Result = msg.Result ?? control;
                    break;

                case PluginMessages.Text:
                    msg.Result = msg.Result ?? "";
                    break;

                case PluginMessages.ToolButtons:
                    msg.Result = msg.Result ?? new ToolButton[0];
                    break;

                case PluginMessages.BroadcastContext:
                    if (broadcastContext != null)
                    {
                        // LParam must be BroadcastContextEventArgs. This plugin is passed as
                        // sender; the broadcasting plugin's name is in the args' Sender.
                        broadcastContext(this, (BroadcastContextEventArgs) msg.LParam);
                    }
                    break;
            }
        }

        /// <summary>
        /// Sends a message to the host through the callback it handed over.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="lparam">The first parameter.</param>
        /// <param name="hparam">The second parameter.</param>
        /// <returns>The result of the message.</returns>
        protected object SendMessage(PluginMessages message, object lparam, object hparam)
        {
            PluginMessage msg = new PluginMessage(message, lparam, hparam);
            // Throws if no ActivateCallback message has arrived yet. The host answers by setting
            // Result on the ref message, which is returned.
            callback(this, ref msg);
            return msg.Result;
        }

        #endregion
    }
}
