/*
 * Defines plugins for the tests: RecordingPlugin logs each message to a static journal and to its
 * own list, answers Control and Text, and then lets a static handler set by a test change the
 * result. PluginA, PluginB and PluginC are empty subclasses that differ only in name, and
 * BarePlugin leaves every message to the base class. ProbePlugin acts only when GBC_PROBE_REPORT
 * is set: it keeps the properties from InitializeProperties, and shortly after Ready writes a
 * report of the window and sends Exit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SharpAccessory.GenericBusinessClient.Plugging;
using SharpAccessory.GenericBusinessClient.VisualComponents;

namespace SharpAccessory.Tests.GenericBusinessClient
{
    /// <summary>
    /// msg is passed by ref so a handler can set Result or change the event arguments in LParam.
    /// </summary>
    public delegate void MessageHandler(RecordingPlugin plugin, ref PluginMessage msg);

    /// <summary>
    /// A plugin that logs every message to a journal shared by all plugins, answers its control and
    /// text, and lets a test answer the rest.
    /// </summary>
    public abstract class RecordingPlugin : Plugin
    {
        /// <summary>
        /// Static, so all plugin instances log into one list and the order of messages across
        /// plugins can be checked.
        /// </summary>
        public static readonly List<string> Journal = new List<string>();
        public static MessageHandler Handler;
        public readonly Label Control = new Label();
        public readonly List<PluginMessage> Messages = new List<PluginMessage>();

        public override void ProcessMessage(ref PluginMessage msg)
        {
            // Logs before anything answers, so every message is recorded even if the handler
            // throws afterwards.
            Journal.Add(GetType().Name + ":" + msg.Message);
            Messages.Add(msg);
            base.ProcessMessage(ref msg);
            if (msg.Message == PluginMessages.Control)
                msg.Result = Control;
            if (msg.Message == PluginMessages.Text)
                msg.Result = GetType().Name;
            // The handler runs last, so it can override the Control and Text answers set above.
            Handler?.Invoke(this, ref msg);
        }

        public object Send(PluginMessages message, object lparam = null, object hparam = null)
        {
            // Exposes SendMessage so tests can send host messages as if they came from this
            // plugin.
            return SendMessage(message, lparam, hparam);
        }
    }

    public class PluginA : RecordingPlugin { }

    public class PluginB : RecordingPlugin { }

    public class PluginC : RecordingPlugin { }

    /// <summary>
    /// A plugin that overrides nothing: the base answers every message.
    /// </summary>
    public class BarePlugin : Plugin { }

    /// <summary>
    /// In a program started with GBC_PROBE_REPORT set, shows a homepage unless its configuration
    /// says NoHomepage, writes what the window shows to that file and exits the program.
    /// </summary>
    public class ProbePlugin : RecordingPlugin
    {
        /// <summary>
        /// Read once for the process; when it is null the probe behaves like any RecordingPlugin.
        /// </summary>
        private static readonly string report = Environment.GetEnvironmentVariable("GBC_PROBE_REPORT");
        private PropertyComposite properties;

        public override void ProcessMessage(ref PluginMessage msg)
        {
            base.ProcessMessage(ref msg);
            if (report == null)
                return;
            if (msg.Message == PluginMessages.InitializeProperties)
                properties = (PropertyComposite) msg.LParam;
            // Relies on InitializeProperties having arrived first, which the start-up order
            // guarantees.
            if (msg.Message == PluginMessages.HomepageInfo && !properties.Configuration.Any(p => p.Key == "NoHomepage"))
                msg.Result = new HomepageInfo("Probe", -1);
            if (msg.Message == PluginMessages.Ready)
            {
                // The report waits 300 ms after Ready, on a WinForms timer, and the timer is
                // stopped on its first tick so the report is written once.
                var timer = new Timer { Interval = 300 };
                timer.Tick += delegate { timer.Stop(); Report(); };
                timer.Start();
            }
        }

        private void Report()
        {
            // If the probe's control is not in a form, the first open form is used.
            Form form = Control.FindForm() ?? Application.OpenForms[0];
            string notFound;
            try { Send(PluginMessages.FindPlugin, "NoSuchPlugin"); notFound = ""; }
            catch (PluginNotFoundException e) { notFound = e.Message; }
            var banner = Find<Banner>(form);
            var lines = new[]
            {
                "Title=" + form?.Text,
                "Bounds=" + form?.Bounds,
                "State=" + form?.WindowState,
                "Icon=" + form?.Icon?.Size,
                "Background=" + Control.Parent?.BackgroundImage?.Size,
                "Banner=" + (banner != null && banner.Visible ? banner.Image?.Size.ToString() : ""),
                "NotFound=" + notFound,
            };
            File.WriteAllLines(report, lines);
            // Added to the configuration object the host holds, so it shows up in the file the
            // program saves at exit.
            properties.Configuration.Add(new SharpAccessory.Collections.KeyValuePair { Key = "Reported", Value = "yes" });
            Send(PluginMessages.Exit);
        }

        /// <summary>
        /// Depth-first search like the test class's own Find, but null-safe because the form may be
        /// missing.
        /// </summary>
        private static T Find<T>(Control parent) where T : Control
        {
            if (parent == null)
                return null;
            foreach (Control child in parent.Controls)
                if (child is T found || (found = Find<T>(child)) != null)
                    return found;
            return null;
        }
    }
}
