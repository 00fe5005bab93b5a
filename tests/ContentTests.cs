/*
 * Checks the game's assets and drawing by running the game through Host. The asset test scans
 * every .cs file under the src directory with regular expressions, collects the names passed to
 * texture, sound and font loads, and loads each through the game's ContentManager. The other tests
 * drive Blender fades, a sound and hidden screens. They judge the picture with Brightness, which
 * draws one more frame and sums the back buffer, so each reading reflects state set before the
 * call.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using TheGame = global::OI2.OI2;

namespace OilMagnate.Tests
{
    public class ContentTests
    {
        /// <summary>
        /// Walks up from the test binary's directory to the first ancestor that holds src; if there
        /// is none, GetDirectoryName reaches null at the root and Path.Combine throws.
        /// </summary>
        private static string Sources()
        {
            string dir = System.AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "src")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return Path.Combine(dir, "src");
        }

        [Fact]
        public void EveryAssetTheCodeNamesLoadsThroughTheGamesContentManager()
        {
            string[] code = Directory.GetFiles(Sources(), "*.cs", SearchOption.AllDirectories).Select(File.ReadAllText).ToArray();
            // Only literal names inside Load<Texture2D>("...") calls match, so continent_0 to
            // continent_8 are appended explicitly before duplicates are dropped.
            string[] textures = code.SelectMany(c => Regex.Matches(c, "Load<Texture2D>\\(\\s*\"([^\"]+)\"\\s*\\)").Select(m => m.Groups[1].Value))
                .Concat(Enumerable.Range(0, 9).Select(i => "images/worldmap/continents/continent_" + i)).Distinct().ToArray();
            string[] sounds = code.SelectMany(c => Regex.Matches(c, "AddSound\\(\"[^\"]+\", @\"([^\"]+)\"").Select(m => m.Groups[1].Value)).Distinct().ToArray();
            string[] fonts = code.SelectMany(c => Regex.Matches(c, "Load<SpriteFont>\\(\\s*\"([^\"]+)\"").Select(m => m.Groups[1].Value)).Distinct().ToArray();
            // The counts guard the scan itself: if a pattern stopped matching, the loops below
            // would pass over an empty or short list.
            Assert.True(textures.Length > 150 && sounds.Length == 35 && fonts.Length == 8);

            Host.Run(() =>
            {
                foreach (string name in textures)
                {
                    Assert.NotNull(Host.Game.Content.Load<Texture2D>(name));
                }
                foreach (string name in sounds)
                {
                    Assert.NotNull(Host.Game.Content.Load<SoundEffect>(name));
                }
                foreach (string name in fonts)
                {
                    SpriteFont font = Host.Game.Content.Load<SpriteFont>(name);
                    // MeasureString runs each font over a sample of digits, letters and
                    // punctuation, and throws if a glyph is missing and the font has no default
                    // character.
                    font.MeasureString("$ 1'234 (50 %) #3 + . : - / ABCXYZ 0123456789 !");
                }
                Effect effect = Host.Game.Content.Load<Effect>("effects\\BlendingEffects");
                Assert.NotNull(effect.Parameters["Intensity"]);
                Assert.NotNull(effect.Parameters["Saturation"]);
                Assert.NotNull(effect.Parameters["Brightness"]);
            });
        }

        [Fact]
        public void AFadeDarkensTheDrawnFrameThroughTheBlendingEffect()
        {
            Host.Run(() =>
            {
                Host.NewGame();
                int bright = Brightness();
                TheGame.Blender.DoubleBlend(global::OI2.DoubleBlendingType.Brightness, null, null, 0.025f);
                Host.Frames(30);
                // After 30 frames the frame must be darker than at the start yet not black, and
                // once Blender.Brightness is below 0.05 every pixel must be black.
                int dim = Brightness();
                Host.Until(() => TheGame.Blender.Brightness < 0.05f, 100);
                int dark = Brightness();
                // Blending is static, so the test waits for the fade to end before it returns.
                Host.Until(() => !global::OI2.Blender.Blending, 100);
                Assert.True(bright > 0);
                Assert.InRange(dim, 1, bright - 1);
                Assert.Equal(0, dark);
            });
        }

        [Fact]
        public void ASaturationFadeDrainsTheColourForItsOutCallbackAndRestoresItForItsIn()
        {
            Host.Run(() =>
            {
                Host.NewGame();
                global::OI2.Blender blender = TheGame.Blender;
                List<float> saturation = new List<float>();
                blender.DoubleBlend(global::OI2.DoubleBlendingType.Saturation, () => saturation.Add(blender.Saturation), () => saturation.Add(blender.Saturation), 0.025f);
                Host.Until(() => !global::OI2.Blender.Blending, 200);
                // Each callback records Saturation when it runs: 0 while the colour is drained for
                // the out callback, 1 once it is restored for the in callback.
                Assert.Equal(new[] { 0f, 1f }, saturation);
                Assert.Equal(1f, blender.Brightness);
            });
        }

        [Fact]
        public void ASoundPlayedOnceAfterItLoopedStopsAtItsEnd()
        {
            Host.Run(() =>
            {
                global::OI2.Sound sound = global::OI2.Soundbox.CreateSound("coin");
                sound.Play(true, 1f, 0, 0);
                Thread.Sleep(200);
                Assert.True(sound.Playing);
                sound.Stop();
                sound.Play(false, 1f, 0, 0);
                // Polls every 10 ms, at most 300 times (about three seconds), and leaves early
                // once the one-shot play ends.
                for (int i = 0; i < 300 && sound.Playing; i++)
                {
                    Thread.Sleep(10);
                }
                Assert.False(sound.Playing);
                sound.Remove();
            });
        }

        [Fact]
        public void EachFrameStartsBlackSoAHiddenScreenLeavesNothingBehind()
        {
            Host.Run(() =>
            {
                Host.NewGame();
                Assert.True(Brightness() > 0);
                Host.HideScreens();
                Assert.Equal(0, Brightness());
            });
        }

        // the sum of all colour in the frame the game draws next
        private static int Brightness()
        {
            // A frame is drawn first so the back buffer holds the current state; the sum of R, G
            // and B is 0 only when every pixel is black.
            Host.Frames(1);
            GraphicsDevice device = Host.Game.GraphicsDevice;
            Color[] pixels = new Color[device.PresentationParameters.BackBufferWidth * device.PresentationParameters.BackBufferHeight];
            device.GetBackBufferData(pixels);
            return pixels.Sum(p => p.R + p.G + p.B);
        }
    }
}
