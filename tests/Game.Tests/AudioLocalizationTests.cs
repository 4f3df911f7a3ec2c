/*
 * Tests the audio manager, the stage audio and the localization service, and checks the language
 * CSV itself. Each test starts with StandIn.Engine reset, a new persistent-data folder and an
 * empty ServiceLocator, so services registered by one test are not seen by the next. Time moves
 * only through Run, which ticks the engine in 0.1 s steps, and Context builds an AudioContext by
 * setting its clips and options fields through Wire.Set. The localization tests read
 * assets/Localization.csv from the repository root, found by walking up to README.md; the last
 * test scans every source file under src for keys and requires English and Dutch text for each.
 */
using Host;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.Localization.UI;
using Pelsara.Galaga.Audio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class AudioLocalizationTests
    {
        /// <summary>
        /// Computed once for the test class, when the static field is initialized.
        /// </summary>
        private static readonly string RepoRoot = FindRepoRoot();

        public AudioLocalizationTests()
        {
            StandIn.Engine.Reset();
            StandIn.Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            ServiceLocator.Instance.RemoveAll();
        }

        private static string FindRepoRoot()
        {
            var folder = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the test binaries' folder until one holds README.md. If no ancestor
            // has it, Parent returns null at the root and the next FullName access throws.
            while (!File.Exists(Path.Combine(folder.FullName, "README.md")))
            {
                folder = folder.Parent;
            }
            return folder.FullName;
        }

        /// <summary>
        /// Gives the context a single clip of the given length; the default options of 0 set no
        /// flags.
        /// </summary>
        private static AudioContext Context(float clipLength, AudioOption options = 0)
        {
            var context = ScriptableObject.CreateInstance<AudioContext>();
            Wire.Set(context, "clips", new[] { new AudioClip { length = clipLength } });
            return Wire.Set(context, "options", options);
        }

        private static void Run(float seconds)
        {
            // Ticks 0.1 s at a time while t is below seconds minus 0.001, so Run(1f) makes ten
            // ticks; the small margin absorbs float drift in the running sum of t.
            for (float t = 0; t < seconds - 0.001f; t += 0.1f)
            {
                StandIn.Engine.Tick(0.1f);
            }
        }

        private static LocalizationService NewLocalizationService()
        {
            // Every call makes a new service from the same CSV and registers it as
            // ILocalizationService; calling it a second time acts like a restart of the game.
            var service = new GameObject("Localization").AddComponent<LocalizationService>();
            Wire.Set(service, "localizationFile", new TextAsset(File.ReadAllText(Path.Combine(RepoRoot, "assets", "Localization.csv"))));
            ServiceLocator.Instance.RegisterInstance<ILocalizationService>(service);
            return service;
        }

        [Fact]
        public void StageAudioMenuMusicStartsAfterItsDelayLoopsAndIsReplacedWhenRestarted()
        {
            var manager = new GameObject("Audio").AddComponent<AudioManager>();
            // The manager is registered as IAudioService before StageAudio plays anything.
            ServiceLocator.Instance.RegisterInstance<IAudioService>(manager);
            var holder = new GameObject("StageAudio");
            // The holder is never activated, so Unity does not run the component's Awake or
            // OnEnable; the test drives it only through PlayMenuMusic.
            holder.SetActive(false);
            StageAudio stageAudio = Wire.Set(holder.AddComponent<StageAudio>(), "menuMusic", Context(2f, AudioOption.Looping));

            stageAudio.PlayMenuMusic();
            AudioSource source = manager.GetComponentInChildren<AudioSource>();
            // After one second the source counts as playing, yet its time is still 0, so playback
            // is being held back by the delay. Four seconds later the time has moved, and since
            // the clip is only 2 s long, looping is what keeps it playing.
            Run(1f);
            Assert.True(source.isPlaying);
            Assert.Equal(0f, source.time);
            Assert.False(source.playOnAwake);
            Run(4f);
            Assert.True(source.time > 0f);
            // Reads the non-public menuMusicPlayer field through reflection to get the handle of
            // the first playback.
            var first = (AudioPlayer)typeof(StageAudio).GetField("menuMusicPlayer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(stageAudio);
            Assert.True(first.IsPlaying);

            // Playing the menu music again stops the first player, leaves exactly one source
            // playing and brings the observed source back to time 0.
            stageAudio.PlayMenuMusic();
            Assert.False(first.IsPlaying);
            Assert.Single(manager.GetComponentsInChildren<AudioSource>(), playing => playing.isPlaying);
            Assert.Equal(0f, source.time);
        }

        [Fact]
        public void SingleInstanceLoopsUntilStoppedAndAnOldHandleNeverStopsTheSoundReusingItsSource()
        {
            var manager = new GameObject("Audio").AddComponent<AudioManager>();
            AudioContext music = Context(1f, AudioOption.SingleInstance | AudioOption.Looping);

            AudioPlayer first = manager.PlaySound(music);
            // With SingleInstance, a second request for the same context returns the same player.
            Assert.Same(first, manager.PlaySound(music));
            Run(3f);
            Assert.True(first.IsPlaying);
            // Stopping twice in a row is allowed and leaves the player stopped.
            first.Stop();
            first.Stop();
            Assert.False(first.IsPlaying);

            AudioPlayer next = manager.PlaySound(Context(1f));
            // The new sound uses the only AudioSource there is, the one the first sound had.
            Assert.Single(manager.GetComponentsInChildren<AudioSource>());
            // The old handle's Stop must not reach the source that now belongs to the new sound.
            first.Stop();
            Assert.True(next.IsPlaying);
        }

        [Fact]
        public void StopAllSoundsKeepsPersistentSoundsUnlessTheyAreIncluded()
        {
            var manager = new GameObject("Audio").AddComponent<AudioManager>();
            AudioPlayer persistent = manager.PlaySound(Context(5f, AudioOption.Persistent));
            AudioPlayer plain = manager.PlaySound(Context(5f));

            // false spares sounds with the Persistent option; true stops them as well.
            manager.StopAllSounds(false);
            Assert.False(plain.IsPlaying);
            Assert.True(persistent.IsPlaying);
            manager.StopAllSounds(true);
            Assert.False(persistent.IsPlaying);
        }

        [Fact]
        public void LanguageChangeIsAnnouncedKeptForTheNextStartAndTranslatesTexts()
        {
            LocalizationService service = NewLocalizationService();
            ILocalizationService announced = null;
            service.OnLanguageChangeEvent += changed => announced = changed;
            // Before any language is set, the service uses english.
            Assert.Equal("english", service.GetLanguage());
            Assert.Equal("WAVE CLEARED", service.GetString("WaveClearedText"));

            service.SetLanguage("dutch");

            // The change event passes the service itself to its listeners.
            Assert.Same(service, announced);
            Assert.Equal("GOLF VERSLAGEN", service.GetString("WaveClearedText"));
            // A second service created afterwards reports dutch, so the choice outlives the first
            // instance.
            LocalizationService restarted = NewLocalizationService();
            Assert.Equal("dutch", restarted.GetLanguage());
            Assert.True(restarted.IsCurrentLanguageValid());
            // An unknown key comes back as the key itself.
            Assert.Equal("NoSuchKey", restarted.GetString("NoSuchKey"));
        }

        [Fact]
        public void TextLocalizationFormatsItsKeyWithTheHandlerValuesAndFollowsTheLanguage()
        {
            LocalizationService service = NewLocalizationService();
            var textObject = new GameObject("Label");
            Text text = textObject.AddComponent<Text>();
            // The object is made inactive before TextLocalization is added, so the key field is
            // set before Unity runs the component's Awake and OnEnable on activation.
            textObject.SetActive(false);
            var localization = Wire.Set(textObject.AddComponent<TextLocalization>(), "key", "NextUpgrade");
            textObject.SetActive(true);

            // Setting the handler updates the text at once; the key's text holds a slot that is
            // filled with the handler's "X".
            localization.SetParametersHandler(() => new[] { "X" });
            Assert.Equal("NEXT: X", text.text);
            // Changing the language rewrites the text with the same parameters.
            service.SetLanguage("dutch");
            Assert.Equal("VOLGENDE: X", text.text);
        }

        [Fact]
        public void QuotedValuesKeepTheirSeparatorsAndQuotes()
        {
            // The header names the languages. Row A's English value is quoted because it holds a
            // comma, doubled quotes and a CRLF; the blank line is skipped; row B's Dutch value is
            // an empty quoted string; the last line ends with a bare LF.
            var data = new LanguageData("key,english,dutch\r\nA,\"one, \"\"two\"\"\r\nthree\",een\r\n\r\nB,b,\"\"\n");

            Assert.Equal("one, \"two\"\r\nthree", data.GetString("english", "A"));
            Assert.Equal("een", data.GetString("dutch", "A"));
            // An empty quoted value reads back as an empty string, while a key with no row (C)
            // gives null.
            Assert.Equal("", data.GetString("dutch", "B"));
            Assert.Null(data.GetString("english", "C"));
        }

        [Fact]
        public void EveryKeyNamedInTheSourceHasEnglishAndDutchText()
        {
            var data = new LanguageData(File.ReadAllText(Path.Combine(RepoRoot, "assets", "Localization.csv")));
            var keys = Directory.GetFiles(Path.Combine(RepoRoot, "src"), "*.cs", SearchOption.AllDirectories).SelectMany(path =>
            {
                string code = File.ReadAllText(path);
                // Matches GetString( that is not preceded by "PlayerPrefs.", and
                // OverlayPopupScreen.Show...( calls, taking their first argument as either a
                // string literal or an identifier. An identifier is resolved through a "const
                // string" in the same file, so GetString(Key) with const string Key = "Title"
                // yields Title; an identifier with no such const yields "" and is dropped.
                return Regex.Matches(code, @"(?:(?<!PlayerPrefs\.)GetString|OverlayPopupScreen\.Show\w*)\(\s*(""[^""]*""|\w+)")
                    .Select(match => match.Groups[1].Value)
                    .Select(argument => argument.StartsWith("\"")
                        ? argument.Trim('"')
                        : Regex.Match(code, @"const string " + argument + @"\s*=\s*""([^""]*)""").Groups[1].Value)
                    .Where(key => key.Length > 0);
            }).Distinct().ToList();

            // A floor of 19 keys makes the test fail if the scan finds almost nothing; the failure
            // message lists the keys it did find.
            Assert.True(keys.Count >= 19, string.Join(", ", keys));
            Assert.All(keys, key =>
            {
                // Unlike the asset test, an empty text counts as missing here.
                Assert.False(string.IsNullOrEmpty(data.GetString("english", key)), key);
                Assert.False(string.IsNullOrEmpty(data.GetString("dutch", key)), key);
            });
        }
    }
}
