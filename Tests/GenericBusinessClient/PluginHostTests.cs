/*
 * Loads the test assembly's plugins into a program control hosted in a visible form and checks the
 * host's side of the plugin message protocol: start-up order, homepages, switching plugins,
 * command keys, closing, and error handling. Each test gets a fresh instance, and the constructor
 * resets the static journal and handler that every RecordingPlugin shares. A WinForms timer closes
 * each UnhandledExceptionDialog that opens and keeps its text, and Dispose asserts that none
 * appeared. Tests drive the host either directly through ProgramControl methods or from inside a
 * plugin through Send, then inspect the journal, the recorded messages and the form's controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SharpAccessory.Collections;
using SharpAccessory.GenericBusinessClient.Configuration;
using SharpAccessory.GenericBusinessClient.Plugging;
using SharpAccessory.GenericBusinessClient.VisualComponents;
using SharpAccessory.VisualComponents;
using SharpAccessory.VisualComponents.Dialogs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SharpAccessory.Tests.GenericBusinessClient
{
    /// <summary>
    /// Loads the test assembly's plugins into a <see cref="ProgramControl"/> in a window.
    /// </summary>
    public class PluginHostTests : IDisposable
    {
        /// <summary>
        /// Hosts the program control; Find searches its control tree recursively, so toolbar and
        /// banner are found wherever the control puts them.
        /// </summary>
        private readonly Form form = new Form { Size = new Size(600, 400) };
        private readonly ProgramControl pc = new ProgramControl();
        /// <summary>
        /// Ticks every 50 ms on the UI thread, so it can close an exception dialog while a modal
        /// dialog's message loop is running inside a plugin call.
        /// </summary>
        private readonly System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 50 };
        /// <summary>
        /// Text of every exception dialog the timer closed; Dispose fails the test unless a test
        /// that expects a dialog clears this list.
        /// </summary>
        private readonly List<string> dialogs = new List<string>();

        /// <summary>
        /// Shows a window with a program control; every <see cref="UnhandledExceptionDialog"/> is
        /// closed and its text kept in <see cref="dialogs"/>, which must be empty at the end.
        /// </summary>
        public PluginHostTests()
        {
            // Journal and Handler are static and shared by all plugins, so a previous test's
            // entries or handler would leak into this one.
            RecordingPlugin.Journal.Clear();
            RecordingPlugin.Handler = null;
            pc.Dock = DockStyle.Fill;
            pc.Parent = form;
            form.Show();
            closer.Tick += delegate
            {
                foreach (var dialog in Application.OpenForms.OfType<UnhandledExceptionDialog>().ToArray())
                {
                    // Assumes the dialog holds exactly one TextBox; Single throws otherwise, and
                    // the exception text is what tests match on.
                    dialogs.Add(dialog.Controls.OfType<TextBox>().Single().Text);
                    dialog.Close();
                }
            };
            closer.Start();
        }

        /// <summary>
        /// The timer is stopped first so it cannot fire while the control and form are torn down;
        /// the assertion comes last so cleanup still runs before a failure is reported.
        /// </summary>
        public void Dispose()
        {
            closer.Dispose();
            RecordingPlugin.Handler = null;
            pc.Dispose();
            form.Dispose();
            Assert.Empty(dialogs);
        }

        private void Load(params string[] args)
        {
            // Loads every plugin type from this test assembly's file, passing args through as the
            // plugins' start arguments.
            pc.LoadPlugins(new[] { typeof(PluginA).Assembly.Location }, args);
        }

        private T Get<T>() where T : Plugin
        {
            // Looks a plugin up by its short type name, such as "PluginA", which FindPlugin
            // accepts as well as the full name.
            return (T) pc.FindPlugin(typeof(T).Name);
        }

        private T Find<T>(Control parent = null) where T : Control
        {
            // Depth-first search: a child of type T wins before its own subtree is searched;
            // returns null when nothing matches.
            foreach (Control child in (parent ?? form).Controls)
                if (child is T found || (found = Find<T>(child)) != null)
                    return found;
            return null;
        }

        private static string[] Entries(string plugin)
        {
            // Journal entries are "Type:Message"; this keeps one plugin's entries with the prefix
            // removed, so "PluginC:Load" becomes "Load".
            return RecordingPlugin.Journal.Where(e => e.StartsWith(plugin + ":")).Select(e => e.Substring(plugin.Length + 1)).ToArray();
        }

        [Fact]
        public void Load_CreatesEnabledPluginsAndInitializesThemInOrder()
        {
            // PluginB's configuration is present but disabled, so Load must skip creating it, and
            // FindPlugin then throws.
            var disabled = new PluginConfiguration(typeof(PluginB).FullName) { Enabled = false };
            var configured = new PluginConfiguration(typeof(PluginA).FullName);
            // PluginA's configuration carries one key/value pair, so the test can check that the
            // same collection object reaches the plugin.
            configured.ManagedConfiguration.Add(new KeyValuePair { Key = "k", Value = "v" });
            pc.Configurations.Add(disabled);
            pc.Configurations.Add(configured);

            Load("a", "b");

            Assert.Throws<PluginNotFoundException>(() => pc.FindPlugin(typeof(PluginB).FullName));
            // PluginC has no configuration, so its first seven messages show the start-up sequence
            // a plugin receives, from InitializeProperties through Ready.
            Assert.Equal(new[] { "InitializeProperties", "ActivateCallback", "Load", "Scale", "Resize", "HomepageInfo", "Ready" },
                         Entries("PluginC").Take(7));
            // InitializeProperties carries a PropertyComposite in LParam holding the start
            // arguments, the plugin's configuration and the dock areas.
            var properties = (PropertyComposite) Get<PluginA>().Messages.First(m => m.Message == PluginMessages.InitializeProperties).LParam;
            Assert.Equal(new[] { "a", "b" }, properties.Arguments.ToArray());
            Assert.Same(configured.ManagedConfiguration, properties.Configuration);
            Assert.Equal(DockStyle.Left, properties.DockAreas.Left.Dock);
            Assert.Equal(DockStyle.Bottom, properties.DockAreas.Bottom.Dock);
            // A plugin without a configuration gets a new, enabled one added to Configurations,
            // and that new one is handed to the plugin.
            var created = pc.Configurations.Single(c => c.Name == typeof(PluginC).FullName);
            Assert.True(created.Enabled);
            Assert.Same(created.ManagedConfiguration, ((PropertyComposite) Get<PluginC>().Messages[0].LParam).Configuration);
        }

        [Fact]
        public void Homepages_AreListedInOrderTheFirstIsShownAndChoosingOneShowsItsPlugin()
        {
            // Gives each plugin a homepage: PluginC with 0, and PluginA and PluginB both with 1
            // but different names.
            RecordingPlugin.Handler = (RecordingPlugin plugin, ref PluginMessage msg) =>
            {
                if (msg.Message != PluginMessages.HomepageInfo)
                    return;
                if (plugin is PluginA) msg.Result = new HomepageInfo("Zeta", 1);
                if (plugin is PluginB) msg.Result = new HomepageInfo("Alpha", 1);
                if (plugin is PluginC) msg.Result = new HomepageInfo("First", 0);
            };

            Load();

            var homepages = (HomepageInfo[]) Get<PluginA>().Send(PluginMessages.Homepages);
            // The expected order, First(0), Alpha(1), Zeta(1), sorts by the number and then by
            // name, so "Alpha" comes before "Zeta" although PluginA loads before PluginB.
            Assert.Equal(new[] { "First", "Alpha", "Zeta" }, homepages.Select(h => h.Name));
            Assert.Equal(typeof(PluginC).FullName, homepages[0].Plugin);
            // Right after loading, the first homepage's plugin is shown, so the host takes its
            // text.
            Assert.Equal("PluginC", pc.Text);
            var buttons = Find<ProgramToolBar>().Items.OfType<ToolStripButton>().ToArray();
            Assert.Equal(new[] { "First", "Alpha", "Zeta" }, buttons.Select(b => b.Text));
            // The third button is "Zeta", PluginA's homepage; clicking it switches the shown
            // plugin.
            buttons[2].PerformClick();
            Assert.Equal("PluginA", pc.Text);
            Assert.NotNull(Get<PluginA>().Control.Parent);
            Assert.Null(Get<PluginC>().Control.Parent);
        }

        [Fact]
        public void ShowPlugin_HidesTheOldOneAndShowsTextControlAndToolButtonsOfTheNewOne()
        {
            var run = new ToolButton { Text = "Run" };
            RecordingPlugin.Handler = (RecordingPlugin plugin, ref PluginMessage msg) =>
            {
                if (plugin is PluginC && msg.Message == PluginMessages.ToolButtons)
                    msg.Result = new[] { run };
            };
            Load();
            pc.ShowPlugin("PluginA");
            // Clears the start-up entries so the assertions below see only the switch from PluginA
            // to PluginC.
            RecordingPlugin.Journal.Clear();
            int textChanged = 0;
            pc.TextChanged += delegate { textChanged++; };

            // A plugin can ask the host to show another; the extra argument reaches the new plugin
            // through ShowEventArgs.Argument.
            Assert.Equal(true, Get<PluginB>().Send(PluginMessages.ShowPlugin, "PluginC", "argument"));

            // Expected order: the old plugin gets Hide, then each plugin gets ActivePlugin, and
            // only then does the new plugin give its text, control and tool buttons and receive
            // Show.
            Assert.Equal(new[] { "Hide", "ActivePlugin" }, Entries("PluginA"));
            Assert.Equal(new[] { "ActivePlugin", "Text", "Control", "ToolButtons", "Show" }, Entries("PluginC"));
            var hide = (HideEventArgs) Get<PluginA>().Messages.Last(m => m.Message == PluginMessages.Hide).LParam;
            Assert.Equal(typeof(PluginC).FullName, hide.Name);
            var show = (ShowEventArgs) Get<PluginC>().Messages.Last().LParam;
            Assert.Equal("argument", show.Argument);
            Assert.Equal(typeof(PluginA).FullName, show.OldName);
            // The requesting plugin's last message is ActivePlugin, whose LParam is the new active
            // plugin's full name.
            Assert.Equal(typeof(PluginC).FullName, Get<PluginB>().Messages.Last().LParam);
            Assert.Equal("PluginC", pc.Text);
            // Text changes exactly once, from "PluginA" to "PluginC".
            Assert.Equal(1, textChanged);
            Assert.NotNull(Get<PluginC>().Control.Parent);
            Assert.Null(Get<PluginA>().Control.Parent);
            Assert.Contains(run, Find<ProgramToolBar>().Items.Cast<ToolStripItem>());

            // A plugin can veto the switch by setting Cancel on HideEventArgs; ShowPlugin then
            // returns false and the current plugin stays shown.
            RecordingPlugin.Handler = (RecordingPlugin plugin, ref PluginMessage msg) =>
            {
                if (msg.Message == PluginMessages.Hide)
                    ((HideEventArgs) msg.LParam).Cancel = true;
            };
            Assert.False(pc.ShowPlugin("PluginA"));
            Assert.Equal("PluginC", pc.Text);
        }

        [Fact]
        public void ShowPlugin_APluginThatOverridesNothingShowsTheBaseControlWithoutTextAndToolButtons()
        {
            Load();
            pc.ShowPlugin("PluginA");
            // This is the client area that plugin controls are put into; it is kept so the bare
            // plugin's control can be looked for there.
            Control client = Get<PluginA>().Control.Parent;

            Assert.Equal(true, Get<PluginB>().Send(PluginMessages.ShowPlugin, "BarePlugin"));

            // BarePlugin has no test hooks, so its default control is obtained by asking the base
            // class directly and compared with what the host shows.
            var control = new PluginMessage(PluginMessages.Control, null, null);
            Get<BarePlugin>().ProcessMessage(ref control);
            Assert.Same(control.Result, client.Controls.Cast<Control>().Single());
            // A plugin that answers nothing for Text leaves the host text empty, and no ToolButton
            // is shown.
            Assert.Equal("", pc.Text);
            Assert.Empty(Find<ProgramToolBar>().Items.OfType<ToolButton>());
        }

        [Fact]
        public void Messages_BannerColorToolBarRendererAndSnapshot()
        {
            Load();
            var plugin = Get<PluginA>();
            plugin.Control.BackColor = Color.Blue;
            plugin.Control.Size = new Size(20, 10);
            var renderer = new ToolStripSystemRenderer();

            plugin.Send(PluginMessages.BannerBackColor, Color.Red);
            plugin.Send(PluginMessages.ToolBarRenderer, renderer);
            // The snapshot is drawn from the plugin's control: a 20x10 blue label gives a 20x10
            // bitmap whose pixel at (5,5) is blue.
            var snapshot = (Bitmap) plugin.Send(PluginMessages.CreateSnapshot, typeof(PluginA).FullName);

            Assert.Equal(Color.Red, Find<Banner>().BackColor);
            Assert.Same(renderer, Find<ProgramToolBar>().Renderer);
            Assert.Equal(new Size(20, 10), snapshot.Size);
            Assert.Equal(Color.Blue.ToArgb(), snapshot.GetPixel(5, 5).ToArgb());
            // Asking for a snapshot of an unknown plugin name throws instead of returning null.
            Assert.Throws<PluginNotFoundException>(() => plugin.Send(PluginMessages.CreateSnapshot, "Nobody"));
        }

        [Fact]
        public void Messages_FindPluginByFullOrShortNameAndFindPluginsByType()
        {
            Load();
            var plugin = Get<PluginB>();

            Assert.Same(Get<PluginA>(), plugin.Send(PluginMessages.FindPlugin, typeof(PluginA).FullName));
            // Names match on a suffix that starts at a '.' boundary:
            // "GenericBusinessClient.PluginA" matches, while "luginA" cuts a name mid-word and is
            // not found.
            Assert.Same(Get<PluginA>(), plugin.Send(PluginMessages.FindPlugin, "GenericBusinessClient.PluginA"));
            Assert.Throws<PluginNotFoundException>(() => plugin.Send(PluginMessages.FindPlugin, "luginA"));
            Assert.Equal(new Plugin[] { Get<PluginA>() }, plugin.Send(PluginMessages.FindPlugins, typeof(PluginA)));
            // Four plugins derive from RecordingPlugin: PluginA, PluginB, PluginC and ProbePlugin,
            // which is also in this assembly.
            Assert.Equal(4, ((Plugin[]) plugin.Send(PluginMessages.FindPlugins, typeof(RecordingPlugin))).Length);
        }

        [Fact]
        public void Messages_BroadcastContextReachesEveryPluginWithTheSender()
        {
            Load();
            var received = new List<BroadcastContextEventArgs>();
            foreach (Plugin plugin in pc.FindPlugins())
                plugin.BroadcastContext += (sender, e) => received.Add(e);
            var context = new object();

            Get<PluginC>().Send(PluginMessages.BroadcastContext, "selection", context);

            // Five plugins are loaded, the four recording ones and BarePlugin, and the sender
            // receives its own broadcast too.
            Assert.Equal(5, received.Count);
            Assert.All(received, e =>
            {
                Assert.Same(context, e.Context);
                Assert.Equal("selection", e.Name);
                Assert.Equal(typeof(PluginC).FullName, e.Sender);
            });
        }

        [Fact]
        public void Messages_TextChangedOfTheActivePluginOnlyAndExit()
        {
            Load();
            pc.ShowPlugin("PluginA");
            int exits = 0;
            pc.ExitRequested += delegate { exits++; };

            Get<PluginA>().Send(PluginMessages.TextChanged, "Edited");
            // TextChanged from a plugin that is not shown is ignored, so the text stays "Edited".
            Get<PluginB>().Send(PluginMessages.TextChanged, "Ignored");
            // Exit from any plugin raises ExitRequested once.
            Get<PluginB>().Send(PluginMessages.Exit);

            Assert.Equal("Edited", pc.Text);
            Assert.Equal(1, exits);
        }

        [Fact]
        public void Messages_ShowNotificationAddsAnEntryWhoseClickIsReported()
        {
            Load();
            var notification = new Notification { Text = "Mail" };
            int clicks = 0;
            notification.Click += delegate { clicks++; };

            Get<PluginA>().Send(PluginMessages.ShowNotification, notification);

            // The notification becomes the single item of a drop-down button that is visible only
            // while it holds entries.
            var dropDown = Find<ProgramToolBar>().Items.OfType<ToolStripDropDownButton>().Single();
            var item = dropDown.DropDownItems.Cast<ToolStripItem>().Single();
            Assert.Equal("Mail", item.Text);
            Assert.True(dropDown.Visible);
            item.PerformClick();
            Assert.Equal(1, clicks);
            // Clicking the entry raises the notification's Click, disposes the notification and
            // hides the now-empty drop-down.
            Assert.True(notification.IsDisposed);
            Assert.False(dropDown.Visible);
        }

        [Fact]
        public void Messages_GiveFeedbackShowsAPopupAtTheBottomRightThatFadesOutOnItsOwnThread()
        {
            Load();
            var plugin = Get<PluginA>();
            pc.ShowPlugin("PluginA");
            var image = new Bitmap(16, 16);

            // Length 50 makes the popup fade out quickly enough for the wait loop below.
            plugin.Send(PluginMessages.GiveFeedback, new Feedback(image, "Saved") { Length = 50 });

            var popup = Application.OpenForms.OfType<TextPopup>().Single();
            int disposedOn = 0;
            popup.Disposed += delegate { disposedOn = Thread.CurrentThread.ManagedThreadId; };
            Assert.Equal("Saved", popup.Caption);
            Assert.Same(image, popup.Image);
            Control client = plugin.Control.Parent;
            Point corner = client.Parent.PointToScreen(new Point(client.Right, client.Bottom));
            // The popup's bottom-right corner sits 10 pixels left of and above the client area's
            // bottom-right corner, in screen coordinates.
            Assert.Equal(new Point(corner.X - 10, corner.Y - 10), new Point(popup.Right, popup.Bottom));
            var watch = Stopwatch.StartNew();
            // Pumps messages for up to 10 seconds until the popup is disposed; the popup is only
            // seen as disposed if its disposal completes on this UI thread.
            while (!popup.IsDisposed && watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(popup.IsDisposed);
            // Disposed must be raised on the UI thread, even though the fading runs elsewhere.
            Assert.Equal(Thread.CurrentThread.ManagedThreadId, disposedOn);
            using (var own = new TextPopup())
            using (var font = new Font(own.LFont, FontStyle.Italic))
            {
                // Setting HFont disposes the font it replaces, so the old font can no longer be
                // used and GetHeight throws ArgumentException.
                Font made = own.HFont;
                own.HFont = font;
                Assert.Throws<ArgumentException>(() => made.GetHeight());
            }
        }

        [Fact]
        public void CommandKeys_GoToThePluginsFirstThenToTheToolButtons()
        {
            var run = new ToolButton { Text = "Run", ShortcutKeys = Keys.Control | Keys.R };
            int runs = 0;
            run.Click += delegate { runs++; };
            RecordingPlugin.Handler = (RecordingPlugin plugin, ref PluginMessage msg) =>
            {
                if (plugin is PluginA && msg.Message == PluginMessages.ToolButtons)
                    msg.Result = new[] { run };
                // PluginB swallows F5 in PreviewCmdKey, so that key must not reach the tool
                // buttons.
                if (plugin is PluginB && msg.Message == PluginMessages.PreviewCmdKey && ((KeyEventArgs) msg.LParam).KeyData == Keys.F5)
                    ((KeyEventArgs) msg.LParam).Handled = true;
            };
            Load();
            pc.ShowPlugin("PluginA");

            // ProcessCmdKey sent from any plugin returns true when a plugin handled the key.
            Assert.Equal(true, Get<PluginC>().Send(PluginMessages.ProcessCmdKey, Keys.F5));
            Assert.Equal(0, runs);
            // Ctrl+R is not handled by a plugin, so it goes to the shown plugin's tool button with
            // that shortcut and clicks it once.
            Assert.Equal(true, Get<PluginC>().Send(PluginMessages.ProcessCmdKey, Keys.Control | Keys.R));
            Assert.Equal(1, runs);
            // A key that no plugin and no tool button takes returns false, after PluginA has been
            // asked in PreviewCmdKey.
            Assert.False(pc.ProcessCmdKey(Keys.Control | Keys.Q));
            Assert.Contains("PluginA:PreviewCmdKey", RecordingPlugin.Journal);
        }

        [Fact]
        public void Closing_APluginCanVetoOtherwiseThePluginsAreReleased()
        {
            // The handler reads veto on each call, so the same handler first refuses and then
            // allows closing.
            bool veto = true;
            RecordingPlugin.Handler = (RecordingPlugin plugin, ref PluginMessage msg) =>
            {
                if (plugin is PluginB && msg.Message == PluginMessages.ProgramClosing)
                    ((CancelEventArgs) msg.LParam).Cancel = veto;
            };
            Load();
            pc.ShowPlugin("PluginA");
            var shown = Get<PluginA>();

            Assert.False(pc.ReportProgramClosing());
            veto = false;
            Assert.True(pc.ReportProgramClosing());
            // Releasing sends Release to each plugin, removes the shown control, clears the text
            // and forgets every plugin.
            pc.ReleasePlugins();

            Assert.Equal("Release", Entries("PluginC").Last());
            Assert.Null(shown.Control.Parent);
            Assert.Equal("", pc.Text);
            Assert.Throws<PluginNotFoundException>(() => pc.FindPlugin("PluginA"));
        }

        [Fact]
        public void Errors_AThrowingPluginIsReportedAndTheOthersGoOn()
        {
            RecordingPlugin.Handler = (RecordingPlugin plugin, ref PluginMessage msg) =>
            {
                // Only PluginA fails, at Ready; the host reports this through an exception dialog
                // and goes on with the others.
                if (plugin is PluginA && msg.Message == PluginMessages.Ready)
                    throw new InvalidProgramException("broken plugin");
            };

            Load();

            Assert.Contains("broken plugin", Assert.Single(dialogs));
            Assert.Contains("Ready", Entries("PluginC"));
            // The dialog was expected here, so it is cleared before Dispose asserts that none
            // appeared.
            dialogs.Clear();
        }

        [Fact]
        public void Errors_MessagesNotAllowedWhileLoadingReleasingOrHidingThrowTheLocalizedText()
        {
            var refused = new List<string>();
            RecordingPlugin.Handler = (RecordingPlugin plugin, ref PluginMessage msg) =>
            {
                // Only PluginA tries, once each inside Load, Hide and Release, to send a message
                // the host refuses at those times.
                if (!(plugin is PluginA))
                    return;
                PluginMessages send;
                if (msg.Message == PluginMessages.Load) send = PluginMessages.FindPlugins;
                else if (msg.Message == PluginMessages.Hide) send = PluginMessages.ShowPlugin;
                else if (msg.Message == PluginMessages.Release) send = PluginMessages.Exit;
                else return;
                // BannerBackColor is still allowed in these phases, as the green banner checked at
                // the end shows.
                plugin.Send(PluginMessages.BannerBackColor, Color.Green);
                try { plugin.Send(send, "PluginB"); }
                catch (InvalidOperationException e) { refused.Add(msg.Message + ":" + e.Message); }
            };
            Load();
            pc.ShowPlugin("PluginA");

            pc.ShowPlugin("PluginB");
            pc.ReleasePlugins();

            const string text = "This message is not allowed while the plugins are loaded, released or hidden.";
            // Distinct is needed because a phase can occur more than once, so the same refusal can
            // be recorded repeatedly.
            Assert.Equal(new[] { "Load:" + text, "Hide:" + text, "Release:" + text }, refused.Distinct());
            Assert.Equal(Color.Green, Find<Banner>().BackColor);
        }
    }
}
