/*
 * Hosts a set of plugin objects inside one Windows Forms control. The control loads them from
 * assembly files, talks to them only through PluginMessage values sent by TrySendMessage or
 * BroadcastMessage, and lets one of them at a time fill the client panel. Plugins call back
 * through ProcessMessage, which ShowPlugin, FindPlugin and the other public methods also serve.
 * The loadReleasePlugins and hidePlugin flags make ProcessMessage reject most callbacks while
 * plugins are being loaded, released or hidden. LoadPlugins must run before any plugin can be
 * found or shown, and ReleasePlugins or Dispose ends that state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SharpAccessory.Collections;
using SharpAccessory.GenericBusinessClient.Configuration;
using SharpAccessory.GenericBusinessClient.Plugging;
using SharpAccessory.VisualComponents;
using SharpAccessory.VisualComponents.Dialogs;
using Image=System.Drawing.Image;
using Point=System.Drawing.Point;

namespace SharpAccessory.GenericBusinessClient.VisualComponents
{
    /// <summary>
    ///   Hosts a program consisting of a banner and some plugins.
    /// </summary>
    public sealed class ProgramControl : ProgramControlBase
    {
        #region Construction

        /// <summary>
        ///   Initializes a new ProgramControl instance.
        /// </summary>
        public ProgramControl()
        {
            // The inner control does not take focus itself, so focus goes to the active plugin's
            // control; its command keys are still routed to ProcessCmdKey through PreviewCmdKey.
            InnerControl.SetStyle(ControlStyles.Selectable, false);
            InnerControl.IgnoreScaleControl = true;

            InnerControl.PreviewCmdKey += OnInternalPreviewCmdKey;

            // The fill panel is added before the edge panels and the banner, so those later
            // controls claim their edges first and the active plugin's control gets the space left
            // over.
            pnlClient = new PanelEx();
            // Make sure the client panel is double buffered
            pnlClient.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            pnlClient.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            pnlClient.SetStyle(ControlStyles.ResizeRedraw, true);
            pnlClient.BackgroundImageLayout = ImageLayout.Tile;
            pnlClient.Parent = InnerControl;
            pnlClient.Dock = DockStyle.Fill;
            pnlClient.ClientSizeChanged += OnClientSizeChanged;

            toolBar = new ProgramToolBar();
            toolBar.Parent = InnerControl;
            toolBar.HomepageSelected += OnHomepageSelected;

            // The four edge panels start at zero width or height and auto-size, so they take no
            // space until plugins put controls into them through the DockAreas passed in
            // InitializePluginProperties.
            pnlDockRight = new PanelEx();
            pnlDockRight.Dock = DockStyle.Right;
            pnlDockRight.Parent = InnerControl;
            pnlDockRight.AutoSize = true;
            pnlDockRight.Width = 0;
            pnlDockLeft = new PanelEx();
            pnlDockLeft.Dock = DockStyle.Left;
            pnlDockLeft.Parent = InnerControl;
            pnlDockLeft.AutoSize = true;
            pnlDockLeft.Width = 0;
            pnlDockBottom = new PanelEx();
            pnlDockBottom.Dock = DockStyle.Bottom;
            pnlDockBottom.Parent = InnerControl;
            pnlDockBottom.AutoSize = true;
            pnlDockBottom.Height = 0;
            pnlDockTop = new PanelEx();
            pnlDockTop.Parent = InnerControl;
            pnlDockTop.Dock = DockStyle.Top;
            pnlDockTop.AutoSize = true;
            pnlDockTop.Height = 0;

            banner = new Banner();
            // Banner height follows the display scaling, for example a factor of 1.5 gives
            // (int)(64*1.5) = 96 pixels; it stays hidden until SetBannerImage gets a non-null
            // image.
            banner.Height = (int) (64*VisualComponent.OptimalScalingFactor);
            banner.Parent = InnerControl;
            banner.Dock = DockStyle.Top;
            banner.Visible = false;

            // Any change to the host size or to an edge panel's size reruns PerformDockLayout,
            // which shrinks edge panel content that no longer fits.
            InnerControl.ClientSizeChanged += delegate { PerformDockLayout(); };
            pnlDockBottom.SizeChanged += delegate { PerformDockLayout(); };
            pnlDockRight.SizeChanged += delegate { PerformDockLayout(); };
            pnlDockLeft.SizeChanged += delegate { PerformDockLayout(); };
            pnlDockTop.SizeChanged += delegate { PerformDockLayout(); };

            // Starts with an empty configuration collection and empty text, so both properties are
            // never null before plugins are loaded.
            configurations = new PluginConfigurationCollection();
            text = "";
        }

        #endregion

        #region Properties

        /// <summary>
        ///   Gets or sets the background image of the client area of the control.
        /// </summary>
        public Image BackgroundImage
        {
            get { return pnlClient.BackgroundImage; }
            set { pnlClient.BackgroundImage = value; }
        }

        /// <summary>
        ///   Gets or sets the image of the banner.
        /// </summary>
        public Image BannerImage
        {
            get { return banner.Image; }
            // Setting the image also shows or hides the banner, see SetBannerImage.
            set { SetBannerImage(value); }
        }

        /// <summary>
        ///   Gets or sets the configurations for the plugins used to initialize the
        ///   properties when loading the plugins.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        ///   Configurations is a null reference.
        /// </exception>
        public PluginConfigurationCollection Configurations
        {
            get { return configurations; }
            // Replacing the collection only affects later loads, because configurations are looked
            // up while LoadPlugins runs.
            set { SetConfigurations(value); }
        }

        /// <summary>
        ///   Gets the text displayed by the active plugin, or an empty string if no
        ///   plugin is active.
        /// </summary>
        public string Text
        {
            get { return text; }
        }

        #endregion

        #region Public methods

        /// <summary>
        ///   Creates a snapshot <see cref="Bitmap"/> of the named
        ///   plugin's user-interface control.
        /// </summary>
        /// <param name="pluginName">
        ///   Name of the plugin.
        /// </param>
        /// <returns>
        ///   The snapshot.
        /// </returns>
        public Bitmap CreateSnapshot(string pluginName)
        {
            // FindPlugin throws PluginNotFoundException for an unknown name, so no snapshot is
            // made in that case.
            var plugin = FindPlugin(pluginName);
            return VisualComponent.CreateBitmap(GetControl(plugin));
        }

        /// <summary>
        ///   Releases all the resources that the <see cref="ProgramControlBase"/>
        ///   derived object have allocated.
        /// </summary>
        public override void Dispose()
        {
            // Plugins get their Release message while their controls and the toolbar still exist,
            // so they can detach from them before the panels are disposed.
            ReleasePlugins();

            pnlDockBottom.Dispose();
            pnlDockRight.Dispose();
            pnlDockLeft.Dispose();
            pnlDockTop.Dispose();
            pnlClient.Dispose();
            toolBar.Dispose();
            banner.Dispose();

            base.Dispose();
        }

        /// <summary>
        ///   Finds the plugin with the given name.
        /// </summary>
        /// <exception cref="PluginNotFoundException">
        ///   No plugin with the given name exists.
        /// </exception>
        /// <param name="name">
        ///   Name of the plugin.
        /// </param>
        public Plugin FindPlugin(string name)
        {
            // Returns the first match in load order, either by exact full name or by a trailing
            // name segment; for example "Editor" matches a plugin named "Tools.Editor". When no
            // plugins are loaded the search falls straight through to the exception.
            if (plugins != null)
                foreach (PluginInfo info in plugins)
                {
                    if (info.Name == name)
                        return info.Plugin;

                    if (info.Name.EndsWith("." + name))
                        return info.Plugin;
                }

            throw new PluginNotFoundException(name);
        }

        /// <summary>
        ///   Finds all plugins.
        /// </summary>
        public Plugin[] FindPlugins()
        {
            return FindPlugins(typeof(Plugin));
        }

        /// <summary>
        ///   Finds all plugins with the given type.
        /// </summary>
        /// <param name="type">
        ///   Type of the plugin(s).
        /// </param>
        public Plugin[] FindPlugins(Type type)
        {
            // A plugin matches when its runtime type equals the given type or derives from it;
            // passing typeof(Plugin) therefore returns every loaded plugin. Returns an empty array
            // when nothing is loaded.
            var found = new List<Plugin>();

            if (plugins != null)
                foreach (PluginInfo info in plugins)
                {
                    Type pluginType = info.Plugin.GetType();
                    if (pluginType == type || pluginType.IsSubclassOf(type))
                        found.Add(info.Plugin);
                }

            return found.ToArray();
        }

        /// <summary>
        ///   Gives the user some feedback.
        /// </summary>
        /// <param name="feedback">
        ///   Feedback to give.
        /// </param>
        public void GiveFeedback(Feedback feedback)
        {
            Accessory.EnsureNotNull("feedback", feedback);

            var popup = new TextPopup();
            popup.HFont = new Font("Microsoft Sans Serif", 12, FontStyle.Bold);
            popup.Caption = feedback.Text;
            popup.Image = feedback.Image;
            // The popup starts invisible and is placed before it fades in, so it does not flash at
            // full opacity.
            popup.Opacity = 0.0;

            // Anchors the popup to the lower right corner of the client panel in screen
            // coordinates; when both coordinates are negative, the virtual screen's lower right
            // corner is used instead.
            var point = InnerControl.PointToScreen(new Point(pnlClient.Right, pnlClient.Bottom));
            if (point.X < 0 && point.Y < 0)
            {
                point.Y = SystemInformation.VirtualScreen.Bottom - 1;
                point.X = SystemInformation.VirtualScreen.Right - 1;
            }

            // Moves the popup up and left by a scaled 10 pixel margin plus its own size, so its
            // lower right corner sits just inside the anchor point.
            point.X -= (int) (10*VisualComponent.OptimalScalingFactor);
            point.Y -= (int) (10*VisualComponent.OptimalScalingFactor);
            point.Y -= popup.Size.Height;
            point.X -= popup.Size.Width;

            popup.Show(point);

            // Fading and waiting run on a separate thread so the caller returns at once, and that
            // thread disposes the popup and its image and fonts when done.
            var thread = new Thread(delegate()
                                        {
                                            // Fades in over 17 steps, i = 0, 5, ..., 80, so
                                            // opacity ends at 0.80.
                                            for (int i = 0; i < 85; i += 5)
                                            {
                                                popup.Opacity = i/100.0;
                                                Thread.Sleep(1);
                                            }

                                            // Uses the feedback length in milliseconds when it
                                            // lies between 1 and 59999; zero, negative or larger
                                            // values fall back to one second.
                                            if (feedback.Length > 0 && feedback.Length < 60000)
                                                Thread.Sleep(feedback.Length);
                                            else
                                                Thread.Sleep(1000);

                                            // Fades out over 85 steps, from 0.85 down to 0.01.
                                            for (int i = 0; i < 85; i++)
                                            {
                                                popup.Opacity = (85 - i)/100.0;
                                                Thread.Sleep(1);
                                            }

                                            popup.Dispose();

                                            if (popup.Image != null)
                                                popup.Image.Dispose();

                                            popup.HFont.Dispose();
                                            popup.LFont.Dispose();
                                        });
            thread.Start();
        }

        /// <summary>
        ///   Loads the given plugins.
        /// </summary>
        /// <remarks>All other plugins are released.</remarks>
        /// <param name="assemblies">
        ///   Plugin assemblies to load.
        /// </param>
        /// <param name="args">
        ///   Command line arguments.
        /// </param>
        public void LoadPlugins(string[] assemblies, string[] args)
        {
            // Every call starts from a clean state; a null assembly list just leaves the control
            // empty.
            ReleasePlugins();

            if (assemblies == null)
                return;

            // While this flag is set, plugin callbacks other than banner color, toolbar renderer
            // and text changes throw InvalidOperationException in ProcessMessage.
            loadReleasePlugins = true;

            var pinfos = new List<PluginInfo>();
            // Null entries are skipped. Files that are not valid assemblies or whose types fail to
            // load are ignored silently; any other failure, such as a plugin constructor throwing,
            // shows a dialog and drops the plugins of that assembly only, while loading goes on
            // with the next file.
            foreach (string url in assemblies)
            {
                if (url != null)
                {
                    try
                    {
                        pinfos.AddRange(LoadPluginAssembly(url));
                    }
                    catch (ReflectionTypeLoadException)
                    {
                    }
                    catch (BadImageFormatException)
                    {
                    }
                    catch (Exception exc)
                    {
                        UnhandledExceptionDialog.ShowDialogShortcut(exc);
                    }
                }
            }

            // The array is stored before InitializePluginProperties and the broadcasts, because
            // both iterate this field.
            plugins = pinfos.ToArray();

            InitializePluginProperties(args);

            // The fixed order matters: each plugin first gets the callback into ProcessMessage,
            // then Load, then the current scaling factor and client size, before homepages are
            // asked for.
            BroadcastMessage(
                PluginMessages.ActivateCallback,
                new PluginCallback(ProcessMessage),
                null);
            BroadcastMessage(PluginMessages.Load, EventArgs.Empty, null);
            BroadcastMessage(PluginMessages.Scale, GetScalingFactor(), EventArgs.Empty);
            BroadcastMessage(PluginMessages.Resize, pnlClient.ClientSize, EventArgs.Empty);

            homepages = FindHomepages();
            toolBar.SetHomepages(homepages);

            // The restriction is lifted before Ready, so plugins may show a plugin or exit while
            // handling Ready.
            loadReleasePlugins = false;

            BroadcastMessage(PluginMessages.Ready, EventArgs.Empty, null);

            // A plugin shown during Ready is kept; otherwise the first homepage by sort order is
            // shown, or failing that the first loaded plugin.
            if (plugin == null)
            {
                if (homepages.Length != 0)
                    ShowPlugin(homepages[0].Plugin);
                else if (pinfos.Count > 0)
                    ShowPlugin(pinfos[0].Name);
            }
        }

        /// <summary>
        ///   Processes a command key.
        /// </summary>
        /// <param name="keyData">
        ///   A <see cref="Keys"/> representing the command key to process.
        /// </param>
        /// <returns>
        ///   True if the command key was processed; otherwise false.
        /// </returns>
        public bool ProcessCmdKey(Keys keyData)
        {
            // Every plugin receives the same event args, even after one has set Handled, and the
            // toolbar only gets the key when no plugin handled it.
            var e = new KeyEventArgs(keyData);
            BroadcastMessage(PluginMessages.PreviewCmdKey, e, null);

            if (!e.Handled)
                e.Handled = toolBar.ProcessCmdKey(e.KeyData);

            return e.Handled;
        }

        /// <summary>
        ///   Releases all loaded plugins.
        /// </summary>
        public void ReleasePlugins()
        {
            // Plugins receive Release under the load/release restriction; on the first call no
            // plugins exist and the broadcast does nothing.
            loadReleasePlugins = true;

            BroadcastMessage(PluginMessages.Release, EventArgs.Empty, null);

            // Detaches the active plugin's control from the client panel so the panel no longer
            // shows it.
            if (plugin != null)
                GetControl(plugin).Parent = null;

            toolBar.SetToolButtons(null);
            toolBar.SetHomepages(null);
            // Goes through SetText so TextChanged is raised for the now empty text.
            SetText("");

            homepages = null;
            plugins = null;
            plugin = null;

            loadReleasePlugins = false;
        }

        /// <summary>
        ///   Reports that the program is closing to the plugins.
        /// </summary>
        /// <returns>
        ///   True if the program is permitted to close; false if a
        ///   plugin disallows program exit.
        /// </returns>
        public bool ReportProgramClosing()
        {
            // All plugins see the same args, and any one of them setting Cancel keeps the program
            // open.
            var e = new System.ComponentModel.CancelEventArgs(false);
            BroadcastMessage(PluginMessages.ProgramClosing, e, null);
            return !e.Cancel;
        }

        /// <summary>
        ///   Shows a notification.
        /// </summary>
        public void ShowNotification(Notification notification)
        {
            toolBar.ShowNotification(notification);
        }

        /// <summary>
        ///   Shows the user-interface of the plugin with the given name.
        /// </summary>
        public bool ShowPlugin(string name)
        {
            return ShowPlugin(name, null);
        }

        /// <summary>
        ///   Shows the user-interface of the plugin with the given name.
        /// </summary>
        public bool ShowPlugin(string name, object argument)
        {
            // Throws PluginNotFoundException for an unknown name. The name is then replaced by the
            // full type name, so the Hide and ActivePlugin messages always carry the full name
            // even when a short suffix was passed.
            Plugin newPlugin = FindPlugin(name);
            name = newPlugin.GetType().FullName;

            string oldName;
            if (plugin != null)
            {
                // While the current plugin handles Hide, it may not ask to show a plugin or to
                // exit; ProcessMessage throws for those. Setting Cancel on the args keeps the
                // current plugin and returns false.
                hidePlugin = true;
                var hide = new HideEventArgs(name);
                TrySendMessage(plugin, PluginMessages.Hide, hide, null);
                hidePlugin = false;

                if (hide.Cancel)
                    return false;

                oldName = plugin.GetType().FullName;
            }
            else
                oldName = "";

            // The new plugin becomes active before ActivePlugin is broadcast, so a TextChanged
            // callback it sends from now on is accepted.
            plugin = newPlugin;

            BroadcastMessage(PluginMessages.ActivePlugin, name, EventArgs.Empty);
            SetText(GetText(newPlugin));
            Control control = GetControl(newPlugin);
            // The new control is added while the old one is still present and shown, and the older
            // control at index 0 is removed only after Show has been sent, so the panel is never
            // empty in between.
            pnlClient.Controls.Add(control);
            toolBar.SetToolButtons(GetToolButtons(newPlugin));

            var args = new ShowEventArgs(argument, oldName);
            TrySendMessage(newPlugin, PluginMessages.Show, args, null);

            if (pnlClient.Controls.Count > 1)
                pnlClient.Controls.RemoveAt(0);

            control.Focus();

            return true;
        }

        #endregion

        #region Private methods

        private void OnClientSizeChanged(object sender, EventArgs e)
        {
            // Keeps every plugin informed of the client panel size, the same message LoadPlugins
            // sends once after loading.
            BroadcastMessage(
                PluginMessages.Resize,
                pnlClient.ClientSize,
                EventArgs.Empty);
        }

        private void OnHomepageSelected(object sender, HomepageEventArgs e)
        {
            // Homepage entries store the plugin's full type name, which FindPlugin matches
            // exactly.
            ShowPlugin(e.Homepage.Plugin);
        }

        private void OnInternalPreviewCmdKey(object sender, KeyEventArgs e)
        {
            e.Handled = ProcessCmdKey(e.KeyData);
        }

        private void BroadcastMessage(PluginMessages message, object lparam, object hparam)
        {
            // Each plugin is sent the message in load order; a plugin that throws gets an error
            // dialog and the loop carries on with the next one.
            if (plugins == null)
                return;

            for (int i = 0; i < plugins.Length; i++)
                TrySendMessage(plugins[i].Plugin, message, lparam, hparam);
        }

        private void BroadcastContext(object context, string name, string sender)
        {
            // The sender is the full type name of the plugin that asked, and the context goes to
            // every plugin, the asking one included.
            var args = new BroadcastContextEventArgs(context, name, sender);
            BroadcastMessage(PluginMessages.BroadcastContext, args, null);
        }

        /// <summary>
        /// Looks up a configuration by exact name and, when none exists, creates one and adds it to
        /// the collection, so the collection gains an entry for each new plugin type name seen.
        /// </summary>
        private PluginConfiguration FindCreatePluginConfiguration(string name)
        {
            foreach (PluginConfiguration configuration in configurations)
            {
                if (name == configuration.Name)
                    return configuration;
            }

            var newConfiguration = new PluginConfiguration(name);
            configurations.Add(newConfiguration);

            return newConfiguration;
        }

        private HomepageInfo[] FindHomepages()
        {
            if (plugins == null)
                return new HomepageInfo[0];

            var homepages = new List<HomepageInfo>();
            foreach (PluginInfo plugin in plugins)
            {
                // Plugins without a homepage answer with an empty HomepageInfo and are left out;
                // for the others the plugin's full type name is stored so a later ShowPlugin can
                // find it.
                var homepage =
                    (HomepageInfo)
                    TrySendMessage(plugin.Plugin, PluginMessages.HomepageInfo, null, null);
                if (!homepage.IsEmpty)
                {
                    homepage.Plugin = plugin.Name;
                    homepages.Add(homepage);
                }
            }

            // Sorts by Index ascending, then by Name; for example entries (1, "B"), (1, "A") and
            // (0, "Z") end up as Z, A, B.
            homepages.Sort(delegate(HomepageInfo homepage1, HomepageInfo homepage2)
                               {
                                   return homepage1.Index != homepage2.Index
                                              ? homepage1.Index - homepage2.Index
                                              : homepage1.Name.CompareTo(
                                                    homepage2.Name);
                               });

            return homepages.ToArray();
        }

        private Control GetControl(Plugin plugin)
        {
            if (plugin == null)
                return null;

            // The plugin supplies its own control through the Control message; the result is null
            // when the plugin throws.
            return (Control) TrySendMessage(plugin, PluginMessages.Control, null, null);
        }

        private SizeF GetScalingFactor()
        {
            // The same factor is used for both axes.
            return new SizeF(
                VisualComponent.OptimalScalingFactor,
                VisualComponent.OptimalScalingFactor);
        }

        private string GetText(Plugin plugin)
        {
            if (plugin == null)
                return "";

            // The result is null when the plugin throws while answering.
            return (string) TrySendMessage(plugin, PluginMessages.Text, null, null);
        }

        private ToolButton[] GetToolButtons(Plugin plugin)
        {
            if (plugin == null)
                return new ToolButton[0];

            return
                (ToolButton[]) TrySendMessage(plugin, PluginMessages.ToolButtons, null, null)
                    ;
        }

        private void InitializePluginProperties(string[] args)
        {
            if (plugins == null)
                return;

            // One property set is shared by all plugins; only Configuration changes per plugin.
            // Arguments is never null, as a null argument array becomes an empty collection.
            var props = PropertyComposite.Empty;

            // command line arguments
            if (args != null)
                props.Arguments = new StringCollection(args);
            else
                props.Arguments = new StringCollection(new string[0]);

            // dock areas
            props.DockAreas = new DockAreas(
                pnlDockLeft,
                pnlDockTop,
                pnlDockRight,
                pnlDockBottom);

            // plugin configurations
            foreach (PluginInfo plugin in plugins)
            {
                // Each plugin gets the managed configuration stored under its full type name,
                // created here if it is new.
                props.Configuration =
                    FindCreatePluginConfiguration(plugin.Name).ManagedConfiguration;
                TrySendMessage(
                    plugin.Plugin,
                    PluginMessages.InitializeProperties,
                    props,
                    null);
            }
        }

        private bool IsForbiddenOnHide(PluginMessages message)
        {
            // Used only while a plugin handles Hide in ShowPlugin.
            return
                (message == PluginMessages.ShowPlugin || message == PluginMessages.Exit);
        }

        private bool IsForbiddenOnLoadRelease(PluginMessages message)
        {
            // Returns true for every message except the three a plugin may send while loading or
            // releasing.
            return (message != PluginMessages.BannerBackColor) &&
                   (message != PluginMessages.ToolBarRenderer) &&
                   (message != PluginMessages.TextChanged);
        }

        private PluginInfo[] LoadPluginAssembly(string url)
        {
            // Assembly.LoadFrom throws BadImageFormatException for a file that is not a managed
            // assembly, which LoadPlugins ignores.
            Assembly asm = Assembly.LoadFrom(url);
            Type[] types;
            try
            {
                types = asm.GetTypes();
            }
            catch (ReflectionTypeLoadException reflectExc)
            {
                // When some types fail to load, the exception still carries the types that did
                // load, with null in place of the failing ones, so those nulls are dropped and
                // loading goes on.
                types = reflectExc.Types.Where(t => null != t).ToArray();
            }

            var pinfos = new List<PluginInfo>();

            foreach (Type type in types)
            {
                // Only public, non-abstract classes that derive from Plugin qualify, and the
                // enabled check runs only for those, so configurations are created only for real
                // plugin types.
                if (type.IsClass && type.IsPublic && !type.IsAbstract &&
                    type.IsSubclassOf(typeof(Plugin)) &&
                    FindCreatePluginConfiguration(type.FullName).Enabled)
                {
                    // Needs a public parameterless constructor; if it is missing or throws, the
                    // exception ends this method and no plugin of this assembly is kept.
                    var plugin = (Plugin) Activator.CreateInstance(type, false);
                    pinfos.Add(new PluginInfo(plugin, type.FullName));
                }
            }

            return pinfos.ToArray();
        }

        private void PerformDockLayout()
        {
            // Skips layout while the host has no size, as during construction.
            if (InnerControl.Size.IsEmpty)
                return;

            int maxHeight = InnerControl.ClientSize.Height;
            int maxWidth = InnerControl.ClientSize.Width;

            foreach (Panel dockPanel in
                new[] {pnlDockLeft, pnlDockTop, pnlDockRight, pnlDockBottom})
            {
                // A panel wider than the host scales each child down proportionally; for example a
                // 1000 pixel panel in an 800 pixel host gives scale 0.8, so a 500 pixel child
                // becomes 400. Heights are handled the same way.
                if (dockPanel.Width > maxWidth)
                {
                    double scale = 1.0*maxWidth/dockPanel.Width;
                    foreach (Control control in dockPanel.Controls)
                        control.Width = (int) (scale*control.Width);
                }

                if (dockPanel.Height > maxHeight)
                {
                    double scale = 1.0*maxHeight/dockPanel.Height;
                    foreach (Control control in dockPanel.Controls)
                        control.Height = (int) (scale*control.Height);
                }
            }
        }

        /// <summary>
        /// Every plugin reaches the host through this callback. The two checks reject requests that
        /// would change plugins while they are being loaded, released or hidden; LParam and HParam
        /// are then cast to the type each message expects.
        /// </summary>
        private void ProcessMessage(Plugin sender, ref PluginMessage msg)
        {
            if (loadReleasePlugins && IsForbiddenOnLoadRelease(msg.Message))
                throw new InvalidOperationException(Internals.Strings[InvalidOperation]);
            if (hidePlugin && IsForbiddenOnHide(msg.Message))
                throw new InvalidOperationException(Internals.Strings[InvalidOperation]);

            switch (msg.Message)
            {
                case PluginMessages.BannerBackColor:
                    banner.BackColor = (Color) msg.LParam;
                    break;

                case PluginMessages.BroadcastContext:
                    // LParam carries the context name and HParam the context itself.
                    BroadcastContext(msg.HParam, (string) msg.LParam, sender.GetType().FullName);
                    break;

                case PluginMessages.ToolBarRenderer:
                    toolBar.Renderer = (ToolStripRenderer) msg.LParam;
                    break;

                case PluginMessages.CreateSnapshot:
                    // An unknown plugin name makes FindPlugin or CreateSnapshot throw back into
                    // the calling plugin.
                    msg.Result = CreateSnapshot((string) msg.LParam);
                    break;

                case PluginMessages.Exit:
                    // The host only raises ExitRequested; closing is left to its handlers.
                    OnExitRequested(EventArgs.Empty);
                    break;

                case PluginMessages.FindPlugin:
                    msg.Result = FindPlugin((string) msg.LParam);
                    break;

                case PluginMessages.FindPlugins:
                    msg.Result = FindPlugins((Type) msg.LParam);
                    break;

                case PluginMessages.GiveFeedback:
                    GiveFeedback((Feedback) msg.LParam);
                    break;

                case PluginMessages.Homepages:
                    // A shallow copy is handed out so plugins cannot change the host's homepage
                    // array.
                    if (homepages != null)
                        msg.Result = homepages.Clone();
                    else
                        msg.Result = null;
                    break;

                case PluginMessages.ProcessCmdKey:
                    msg.Result = ProcessCmdKey((Keys) msg.LParam);
                    break;

                case PluginMessages.ShowNotification:
                    ShowNotification((Notification) msg.LParam);
                    break;

                case PluginMessages.ShowPlugin:
                    msg.Result = ShowPlugin((string) msg.LParam, msg.HParam);
                    break;

                case PluginMessages.TextChanged:
                    // Only the active plugin may change the displayed text; text changes from
                    // other plugins are ignored.
                    if (plugin == sender)
                        SetText((string) msg.LParam);
                    break;
            }
        }

        private object TrySendMessage(
            Plugin plugin,
            PluginMessages message,
            object lparam,
            object hparam)
        {
            Accessory.EnsureNotNull("plugin", plugin);

            var msg = new PluginMessage(message, lparam, hparam);

            try
            {
                // The message is passed by reference so the plugin can write its answer into
                // Result.
                plugin.ProcessMessage(ref msg);
            }
            catch (Exception exc)
            {
                // A plugin's exception is shown to the user instead of propagating, and null is
                // returned, so every caller must accept a null result.
                UnhandledExceptionDialog.ShowDialogShortcut(exc);
                return null;
            }

            return msg.Result;
        }

        private void SetBannerImage(Image bannerImage)
        {
            banner.Image = bannerImage;
            // A hidden docked banner takes no layout space, so the edge panels move up when there
            // is no image.
            banner.Visible = bannerImage != null;
        }

        private void SetConfigurations(PluginConfigurationCollection configurations)
        {
            Accessory.EnsureNotNull("Configurations", configurations);
            this.configurations = configurations;
        }

        private void SetText(string text)
        {
            // TextChanged is raised on every call, even when the text is unchanged.
            this.text = text;
            OnTextChanged(EventArgs.Empty);
        }

        #endregion

        #region Fields

        /// <summary>
        /// Key into the shared string table for the message used when ProcessMessage rejects a
        /// callback.
        /// </summary>
        private const string InvalidOperation = "ProgramControl.InvalidOperation";
        private ProgramToolBar toolBar;
        private PanelEx pnlDockBottom;
        private PanelEx pnlDockRight;
        private PanelEx pnlDockLeft;
        private PanelEx pnlDockTop;
        private PanelEx pnlClient;
        private Banner banner;
        private PluginConfigurationCollection configurations;
        private string text;
        /// <summary>
        /// Sorted homepages from the last load, or null when no plugins are loaded.
        /// </summary>
        private HomepageInfo[] homepages;
        /// <summary>
        /// Loaded plugins in load order with their full type names, or null when none are loaded.
        /// </summary>
        private PluginInfo[] plugins;
        /// <summary>
        /// The plugin whose control is currently shown, or null.
        /// </summary>
        private Plugin plugin;
        /// <summary>
        /// Set while plugins are loaded or released; limits the callbacks accepted in
        /// ProcessMessage.
        /// </summary>
        private bool loadReleasePlugins;
        /// <summary>
        /// Set while the active plugin handles Hide in ShowPlugin.
        /// </summary>
        private bool hidePlugin;

        #endregion
    }
}
