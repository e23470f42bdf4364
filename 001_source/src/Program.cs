using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using SharpAccessory.Globalization;
using SharpAccessory.GenericBusinessClient.Configuration;
using SharpAccessory.GenericBusinessClient.Resources;
using SharpAccessory.GenericBusinessClient.VisualComponents;
using SharpAccessory.IO;
using SharpAccessory.Resources;
using SharpAccessory.VisualComponents;
using SharpAccessory.VisualComponents.Dialogs;

namespace SharpAccessory.GenericBusinessClient
{
    /// <summary>
    /// Represents the program.
    /// </summary>
    internal static class Program
    {
        #region Constants

        /// <summary>
        /// Specifies the product path.
        /// </summary>
        private const string PRODUCT_PATH = @"\#Accessory\GenericBusinessClient";

        /// <summary>
        /// Specifies the product name.
        /// </summary>
        private const string PRODUCT_NAME = "GenericBusinessClient";

        #endregion

        #region Fields

        /// <summary>
        /// The window title suffix: the configuration file's name when one is given on the command
        /// line, otherwise PRODUCT_NAME.
        /// </summary>
        private static string configurationName;
        private static ProgramControl pc;
        private static Form form;

        #endregion

        #region Methods

        /// <summary>
        /// [Entry Point]
        /// Starts the program.
        /// </summary>
        /// <param name="args">An array that specifies the commandline arguments.</param>
        [STAThread]
        static void Main(string[] args)
        {
            // ProgramControl.GiveFeedback changes its popup from a worker thread; this turns off
            // the check that would otherwise throw on such cross-thread access.
            Control.CheckForIllegalCrossThreadCalls = false;
            // This must run before any window is created, or WinForms throws an
            // InvalidOperationException.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.EnableVisualStyles();
            Application.ThreadException += OnInternalThreadException;
            Accessory.RedirectAssemblyBinding(Application.StartupPath);
            // A provisional icon and title are set before the configuration is read, so any dialog
            // shown until then carries them; both are replaced once the configuration is known.
            Accessory.Icon = Internals.Resources.LoadAsIcon(InternalResource.Icon);
            Accessory.Title = PRODUCT_NAME;
            string filename = GetConfigurationFilename(args, out configurationName);
            ProgramConfiguration configuration;
            bool unreadable = false;
            // A missing file silently falls back to defaults and is written at exit. A file that
            // exists but cannot be read is marked unreadable, so it is not overwritten with
            // defaults.
            try
            {
                configuration = ProgramConfiguration.FromFile(filename);
            }
            catch (Exception)
            {
                configuration = ProgramConfiguration.Default;
                unreadable = File.Exists(filename);
            }
            Accessory.Icon = TryLoadIcon(configuration.Icon);
            Accessory.Language = configuration.Language;
            Accessory.Title = configurationName;
            form = new Form();
            form.StartPosition = FormStartPosition.Manual;
            form.Text = configurationName;
            form.Icon = Accessory.Icon;
            form.Closing += OnFormClosing;
            // The plugin configurations are handed over by reference, so entries created for newly
            // found plugins are saved with the rest of the configuration at exit.
            pc = new ProgramControl();
            pc.Configurations = configuration.Plugins;
            pc.Dock = DockStyle.Fill;
            pc.Parent = form;
            pc.ExitRequested += (c, e) => { form.Close(); };
            pc.TextChanged += (c, e) => { UpdateText(); };
            pc.BackgroundImage = TryLoadImage(configuration.BackgroundImage);
            pc.BannerImage = TryLoadImage(configuration.BannerImage);
            form.Bounds = VisualComponent.EnsureVisible(configuration.WindowBounds);
            form.WindowState = configuration.WindowState;
            // The form is shown before the plugins are loaded, so the first Resize message plugins
            // receive already reflects the restored window size.
            form.Show();
            string[] plugins = FindPluginAssemblies(configuration.PluginFolder);
            pc.LoadPlugins(plugins, args);
            try
            {
                Application.Run(form);
            }
            catch (Exception ex)
            {
                // An exception escaping the message loop ends the program without saving the
                // configuration.
                UnhandledExceptionDialog.ShowDialogShortcut(ex);
                try
                {
                    form.Close();
                }
                catch (Exception) { }
                return;
            }
            // A minimized window is stored as Normal, so the next start is never minimized.
            // RestoreBounds is used for Minimized and Maximized because Bounds then holds the
            // minimized or maximized rectangle rather than the normal one.
            switch (form.WindowState)
            {
                case FormWindowState.Normal:
                    configuration.WindowState = FormWindowState.Normal;
                    configuration.WindowBounds = form.Bounds;
                    break;
                case FormWindowState.Minimized:
                    configuration.WindowState = FormWindowState.Normal;
                    configuration.WindowBounds = form.RestoreBounds;
                    break;
                case FormWindowState.Maximized:
                    configuration.WindowState = FormWindowState.Maximized;
                    configuration.WindowBounds = form.RestoreBounds;
                    break;
            }
            try
            {
                // Failures while saving are ignored, so a write-protected configuration never
                // blocks exit.
                if (!unreadable)
                    configuration.SaveToFile(filename);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Subscribes the <see cref="Form.Closing"/> event.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private static void OnFormClosing(object sender, CancelEventArgs e)
        {
            // Any plugin can veto closing. The control is disposed only when closing goes ahead.
            if (!pc.ReportProgramClosing())
            {
                e.Cancel = true;
                return;
            }
            pc.Dispose();
        }

        /// <summary>
        /// Subscribes the <see cref="Application.ThreadException"/> event.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private static void OnInternalThreadException(object sender, ThreadExceptionEventArgs e)
        {
            UnhandledExceptionDialog.ShowDialogShortcut(e.Exception);
        }

        /// <summary>
        /// Finds all plugin assemblies in the specified folder.
        /// </summary>
        /// <param name="pluginFolder">A string that specifies the plugin folder.</param>
        /// <returns>An array that contains all plugin file paths.</returns>
        private static string[] FindPluginAssemblies(string pluginFolder)
        {
            // A missing or invalid folder yields an empty array, and the program then starts
            // without plugins.
            pluginFolder = Io.ReplaceSpecialFolderNames(pluginFolder);
            try
            {
                return Directory.GetFiles(pluginFolder, "*.dll");
            }
            catch (Exception) { }
            return new string[0];
        }

        /// <summary>
        /// Gets the configuration filename.
        /// </summary>
        /// <param name="args">An array that represents the commandline arguments.</param>
        /// <param name="configurationName">The name of the configuration.</param>
        /// <returns>The configuration filename.</returns>
        private static string GetConfigurationFilename(string[] args, out string configurationName)
        {
            configurationName = PRODUCT_NAME;
            string ext = ProgramConfiguration.FileExtension.ToLower();
            // Only the first argument ending with the configuration extension counts. The
            // comparison ignores case.
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].ToLower().EndsWith(ext))
                {
                    configurationName = Io.GetNameFromFilename(args[i]);
                    return args[i];
                }
            }
            return GetDefaultConfigurationFilename(Environment.UserName);
        }

        /// <summary>
        /// Gets the default configuration file.
        /// </summary>
        /// <param name="user">The user-name of the current user.</param>
        /// <returns>The default configuration file.</returns>
        private static string GetDefaultConfigurationFilename(string user)
        {
            var pathBase = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // Yields
            // <CommonApplicationData>\#Accessory\GenericBusinessClient\Configuration\<user><extension>,
            // one file per Windows user.
            return $@"{pathBase}{PRODUCT_PATH}\Configuration\{user}{ProgramConfiguration.FileExtension}";
        }

        /// <summary>
        /// Loads the icon from the specified file, or the default icon on failure.
        /// </summary>
        /// <param name="filename">The path to the file.</param>
        /// <returns>The icon.</returns>
        private static System.Drawing.Icon TryLoadIcon(string filename)
        {
            filename = Io.ReplaceSpecialFolderNames(filename);
            try
            {
                return new System.Drawing.Icon(filename);
            }
            catch (Exception) { }
            // Any failure, including an empty or invalid path, falls back to the built-in icon.
            return Internals.Resources.LoadAsIcon(InternalResource.Icon);
        }

        /// <summary>
        /// Loads the image from the specified file.
        /// </summary>
        /// <param name="filename">The path to the file.</param>
        /// <returns>The image, or <c>null</c> on failure.</returns>
        private static System.Drawing.Bitmap TryLoadImage(string filename)
        {
            filename = Io.ReplaceSpecialFolderNames(filename);
            try
            {
                return new System.Drawing.Bitmap(filename);
            }
            catch (Exception) { }
            // null hides the banner and leaves the client area without a background image.
            return null;
        }

        /// <summary>
        /// Updates the form text.
        /// </summary>
        private static void UpdateText()
        {
            // With plugin text "Orders" the title becomes "Orders - <configurationName>". With
            // null or empty text it is just the configuration name.
            if (pc.Text != null && pc.Text != "")
            {
                form.Text = pc.Text + " - " + configurationName;
            }
            else
            {
                form.Text = configurationName;
            }
        }

        #endregion
    }
}
