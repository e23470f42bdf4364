/*
 * Round-trips a program configuration through SaveToBuffer and FromBuffer and checks that every
 * element comes back, including plugin entries and their key/value pairs. It also checks that
 * unreadable or incomplete input throws an Exception whose message is in the current Accessory
 * language.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using SharpAccessory.Collections;
using SharpAccessory.GenericBusinessClient.Configuration;
using SharpAccessory.Globalization;
using Xunit;

namespace SharpAccessory.Tests.GenericBusinessClient
{
    public class ProgramConfigurationTests
    {
        [Fact]
        public void SaveToBufferAndFromBuffer_KeepEveryElement()
        {
            var configuration = new ProgramConfiguration
            {
                WindowState = FormWindowState.Minimized,
                WindowBounds = new Rectangle(-5, 7, 300, 200),
                Language = Language.German,
                PluginFolder = "plugins",
                Icon = "a.ico",
                BackgroundImage = "b.png",
                BannerImage = "c.png",
            };
            var plugin = new PluginConfiguration("Some.Plugin") { Enabled = false };
            // The value holds XML special characters, so the round trip proves that they are
            // escaped on save and restored on read.
            plugin.ManagedConfiguration.Add(new KeyValuePair { Key = "Mode", Value = "<fast & \"safe\">" });
            configuration.Plugins.Add(plugin);
            // A plugin configuration created with only a name is enabled and has an empty managed
            // configuration after reading.
            configuration.Plugins.Add(new PluginConfiguration("Other.Plugin"));

            var read = ProgramConfiguration.FromBuffer(configuration.SaveToBuffer());

            Assert.True(read.IsWellKnownVersion);
            Assert.Equal(FormWindowState.Minimized, read.WindowState);
            Assert.Equal(new Rectangle(-5, 7, 300, 200), read.WindowBounds);
            Assert.Equal(Language.German, read.Language);
            Assert.Equal(new[] { "plugins", "a.ico", "b.png", "c.png" },
                         new[] { read.PluginFolder, read.Icon, read.BackgroundImage, read.BannerImage });
            Assert.Equal(2, read.Plugins.Count);
            Assert.Equal("Some.Plugin", read.Plugins[0].Name);
            Assert.False(read.Plugins[0].Enabled);
            Assert.Equal("Mode", read.Plugins[0].ManagedConfiguration[0].Key);
            Assert.Equal("<fast & \"safe\">", read.Plugins[0].ManagedConfiguration[0].Value);
            Assert.True(read.Plugins[1].Enabled);
            Assert.Equal(0, read.Plugins[1].ManagedConfiguration.Count);
        }

        [Fact]
        public void FromBuffer_OfACorruptFile_ThrowsTheFileCorruptTextOfTheLanguage()
        {
            byte[] noXml = Encoding.UTF8.GetBytes("no xml");
            // Well-formed XML that lacks WindowBounds is reported as corrupt in the same way as
            // text that is not XML at all.
            byte[] noBounds = Encoding.UTF8.GetBytes(
                "<GenericBusinessClient.Configuration Version=\"1.0\"><WindowState>Normal</WindowState></GenericBusinessClient.Configuration>");

            Assert.Equal("The program configuration file is corrupt.",
                         Assert.Throws<Exception>(() => ProgramConfiguration.FromBuffer(noXml)).Message);
            // Accessory.Language is global, so it is set back to English in finally to keep other
            // tests unaffected.
            Accessory.Language = Language.German;
            try
            {
                Assert.Equal("Die Programmkonfigurationsdatei ist beschädigt.",
                             Assert.Throws<Exception>(() => ProgramConfiguration.FromBuffer(noBounds)).Message);
            }
            finally
            {
                Accessory.Language = Language.English;
            }
        }
    }
}
