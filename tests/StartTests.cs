/*
 * Checks start-up through the test host: that the intro reaches the title and Start opens the
 * player setup, and that the game's storage writes a config file that deserializes as Gamedata.
 * The storage test points XDG_DATA_HOME at a fresh temporary folder for the run and puts it back
 * afterwards.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Xunit;
using TheGame = global::OI2.OI2;

namespace OilMagnate.Tests
{
    public class StartTests
    {
        [Fact]
        public void IntroRunsToTheTitleAndStartOpensThePlayerSetup()
        {
            Host.Run(() => { });
            Assert.True(Host.TitleReached);
            Assert.True(Host.PlayerSetupAfterStart);
        }

        [Fact]
        public void TheStorageSavesTheConfigurationAsTheGamedataItLoads()
        {
            string folder = Path.Combine(Path.GetTempPath(), "oilmagnate-" + Guid.NewGuid().ToString("N"));
            string home = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            // The config file is expected under this folder, so a unique folder keeps the run
            // apart from other data; the earlier value, possibly null, is restored in finally.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            try
            {
                Host.Run(() =>
                {
                    TheGame.OpenStorage();
                    Host.Frames(1);
                    global::OI2.Storage storage = (global::OI2.Storage)Host.Field(typeof(TheGame), "storage");
                    Assert.Equal(global::OI2.Storage.State.Valid, storage.Status);
                    storage.SaveGameData();
                    using (Stream config = File.OpenRead(Path.Combine(folder, "OilMagnate", "4D Ping-Pong", "config")))
                    {
                        Assert.IsType<global::OI2.Gamedata>(new XmlSerializer(typeof(global::OI2.Gamedata)).Deserialize(config));
                    }
                });
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
                Directory.Delete(folder, true);
            }
        }
    }
}
