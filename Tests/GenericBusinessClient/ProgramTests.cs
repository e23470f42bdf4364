/*
 * Starts GenericBusinessClient.exe under mono as a separate process, with start arguments and an
 * environment variable that tells the ProbePlugin where to write its report. The probe writes what
 * the window shows as "Name=value" lines and exits the program, and Run returns those lines.
 * Helpers write small PNG and ICO files into a per-test temporary folder that Dispose deletes. The
 * tests cover a given configuration file, no file at all and a corrupt file.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using SharpAccessory.GenericBusinessClient.Configuration;
using SharpAccessory.GenericBusinessClient.VisualComponents;
using Xunit;

namespace SharpAccessory.Tests.GenericBusinessClient
{
    /// <summary>
    /// Starts GenericBusinessClient.exe as a program; the <see cref="ProbePlugin"/> reports what
    /// the window shows and exits it.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// A new GUID-named folder for each test instance, so files from different tests never
        /// collide.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public ProgramTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string[] Run(params string[] args)
        {
            string report = Path.Combine(folder, "report.txt");
            // CodeBase is turned into a local path and every argument is wrapped in quotes, so
            // paths with spaces stay single arguments.
            var info = new ProcessStartInfo("mono", "\"" + new Uri(typeof(ProgramControl).Assembly.CodeBase).LocalPath + "\" " +
                                                    string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardError = true,
            };
            // The child process reads this variable; without it the probe does nothing and the
            // program would not exit by itself.
            info.EnvironmentVariables["GBC_PROBE_REPORT"] = report;
            using (Process process = Process.Start(info))
            {
                // A program that does not exit within 60 seconds is killed so the test run cannot
                // hang.
                if (!process.WaitForExit(60000))
                {
                    process.Kill();
                    Assert.Fail("the program did not exit");
                }
                // If no report was written, the program's standard error is shown as the failure
                // message.
                Assert.True(File.Exists(report), process.StandardError.ReadToEnd());
            }
            return File.ReadAllLines(report);
        }

        private string WriteImage(string name, int width, int height)
        {
            string filename = Path.Combine(folder, name);
            using (var bitmap = new Bitmap(width, height))
                bitmap.Save(filename, ImageFormat.Png);
            return filename;
        }

        private string WriteIcon(string name, int size)
        {
            string filename = Path.Combine(folder, name);
            using (var writer = new BinaryWriter(File.Create(filename)))
            {
                // Writes a minimal 32-bit ICO file: a 6-byte header, one 16-byte directory entry
                // pointing at offset 22, then a 40-byte bitmap header whose height is doubled for
                // the colour and mask images. Length counts that header, 4 bytes per pixel and one
                // padded 4-byte mask row per line, so size 16 gives 40 + 1024 + 64 = 1128 bytes,
                // of which the last 1112 are zeros.
                int length = 40 + size * size * 4 + size * 4;
                writer.Write(new short[] { 0, 1, 1 }.SelectMany(BitConverter.GetBytes).ToArray());
                writer.Write(new[] { (byte) size, (byte) size, (byte) 0, (byte) 0 });
                writer.Write((short) 1); writer.Write((short) 32); writer.Write(length); writer.Write(22);
                writer.Write(40); writer.Write(size); writer.Write(2 * size); writer.Write((short) 1); writer.Write((short) 32);
                writer.Write(new byte[length - 16]);
            }
            return filename;
        }

        [Fact]
        public void StartWithConfigurationFile_AppliesItLoadsItsPluginFolderAndSavesAtExit()
        {
            string plugins = Directory.CreateDirectory(Path.Combine(folder, "plugins")).FullName;
            File.Copy(typeof(ProbePlugin).Assembly.Location, Path.Combine(plugins, "Probe.dll"));
            var configuration = new ProgramConfiguration
            {
                WindowState = System.Windows.Forms.FormWindowState.Normal,
                WindowBounds = new Rectangle(10, 20, 640, 480),
                Language = SharpAccessory.Globalization.Language.German,
                PluginFolder = plugins,
                Icon = WriteIcon("icon.ico", 16),
                BackgroundImage = WriteImage("background.png", 8, 6),
                BannerImage = WriteImage("banner.png", 100, 20),
            };
            string filename = Path.Combine(folder, "my.gbcc");
            configuration.SaveToFile(filename);

            string[] report = Run(filename);

            // The title joins the shown plugin's text with the configuration file name without its
            // extension, and the not-found text is German because the configuration sets German.
            Assert.Equal(new[]
            {
                "Title=ProbePlugin - my",
                "Bounds={X=10,Y=20,Width=640,Height=480}",
                "State=Normal",
                "Icon={Width=16, Height=16}",
                "Background={Width=8, Height=6}",
                "Banner={Width=100, Height=20}",
                "NotFound=Das Plugin 'NoSuchPlugin' wurde nicht gefunden.",
            }, report);
            // The program saves the configuration at exit, so the file now holds the probe's
            // "Reported" entry and enabled entries for the other plugins found in the copied
            // assembly.
            var saved = ProgramConfiguration.FromFile(filename);
            Assert.Equal(new Rectangle(10, 20, 640, 480), saved.WindowBounds);
            Assert.Equal(System.Windows.Forms.FormWindowState.Normal, saved.WindowState);
            var probe = saved.Plugins.Single(p => p.Name == typeof(ProbePlugin).FullName);
            Assert.Equal("Reported", probe.ManagedConfiguration[0].Key);
            Assert.Contains(saved.Plugins, p => p.Name == typeof(PluginA).FullName && p.Enabled);
        }

        [Fact]
        public void StartWithAPluginThatOverridesNothing_ShowsItUnderTheConfigurationName()
        {
            string plugins = Directory.CreateDirectory(Path.Combine(folder, "plugins")).FullName;
            File.Copy(typeof(ProbePlugin).Assembly.Location, Path.Combine(plugins, "Probe.dll"));
            var configuration = new ProgramConfiguration { PluginFolder = plugins };
            foreach (Type type in new[] { typeof(PluginA), typeof(PluginB), typeof(PluginC) })
                configuration.Plugins.Add(new PluginConfiguration(type.FullName) { Enabled = false });
            var probe = new PluginConfiguration(typeof(ProbePlugin).FullName);
            // NoHomepage stops the probe from offering a homepage, and the other plugins are
            // disabled, so the title carries only the file name.
            probe.ManagedConfiguration.Add(new SharpAccessory.Collections.KeyValuePair { Key = "NoHomepage", Value = "" });
            configuration.Plugins.Add(probe);
            string filename = Path.Combine(folder, "bare.gbcc");
            configuration.SaveToFile(filename);

            string[] report = Run(filename);

            Assert.Equal("Title=bare", report[0]);
        }

        [Fact]
        public void StartWithoutFile_UsesDefaultConfigurationAndProgramFolder()
        {
            string common = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // The default configuration path built from the common data folder and the user name;
            // it is deleted before and after so the start uses built-in defaults.
            string defaultFile = common + @"\#Accessory\GenericBusinessClient\Configuration\" + Environment.UserName + ".gbcc";
            File.Delete(defaultFile);
            try
            {
                string[] report = Run();

                // Without a file, the title uses the program name and the window gets 1024x768 at
                // the origin.
                Assert.Equal("Title=ProbePlugin - GenericBusinessClient", report[0]);
                Assert.Equal("Bounds={X=0,Y=0,Width=1024,Height=768}", report[1]);
            }
            finally
            {
                File.Delete(defaultFile);
            }
        }

        [Fact]
        public void StartWithCorruptFile_StartsWithDefaultAndKeepsTheFile()
        {
            string filename = Path.Combine(folder, "bad.GBCC");
            File.WriteAllText(filename, "no xml");

            // An unknown option before the file name and an upper-case extension must not stop the
            // file from being found.
            string[] report = Run("-x", filename);

            Assert.Equal("Title=ProbePlugin - bad", report[0]);
            Assert.Equal("Bounds={X=0,Y=0,Width=1024,Height=768}", report[1]);
            // With the default configuration the window gets a 32x32 icon, and the language falls
            // back to English.
            Assert.Equal("Icon={Width=32, Height=32}", report[3]);
            Assert.Equal("NotFound=The plugin 'NoSuchPlugin' has not been found.", report[6]);
            // The corrupt file is left unchanged rather than overwritten at exit.
            Assert.Equal("no xml", File.ReadAllText(filename));
        }
    }
}
