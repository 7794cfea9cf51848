/*
 * Tests for several library parts: command-line parsing in Arguments, encrypted registry storage,
 * ObjectBrain values, hash and random-string helpers in Crypt, the Async.Run worker, and the
 * WinForms progress window. Each test works alone; RegistryStorage writes under the current user's
 * registry key, and the window test opens real forms and closes them in a finally block.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using TORVIRIA.IO;
using TORVIRIA.Modules.CommandLine;
using Xunit;

namespace Tests
{
    public class ArgumentsTests
    {
        [Fact]
        public void ReadsBothSwitchFormsWithAndWithoutValues()
        {
            // Switches start with - or /, and the following argument is taken as the value unless
            // it is itself a switch; lookups work with either prefix or none.
            var arguments = new Arguments(new[] { "-DirectMode", "-Caption", "Kunden Liste", "/url", "http://127.0.0.1/x", "/yes" });

            Assert.True(arguments.IsSet("/DirectMode"));
            Assert.True(arguments.IsSet("DirectMode"));
            // A switch without a value gives "" while an absent one gives null, so presence and
            // value stay distinguishable.
            Assert.Equal("", arguments["-DirectMode"]);
            Assert.Equal("Kunden Liste", arguments["Caption"]);
            Assert.Equal("http://127.0.0.1/x", arguments["/url"]);
            Assert.True(arguments.IsSet("-yes"));
            Assert.Equal("", arguments["yes"]);
            Assert.False(arguments.IsSet("BrowserOpen"));
            Assert.Null(arguments["BrowserOpen"]);
        }
    }

    public class CryptTests
    {
        [Fact]
        public void RegistryStorageKeepsValuesEncrypted()
        {
            const string path = @"SOFTWARE\DALVALIA\Tests\RegistryStorage";
            var storage = new RegistryStorage(RegistryStorage.RegistryTarget.User, path, "salt");

            storage["Name"] = "Geheimer Wert";

            string raw = (string)Registry.CurrentUser.OpenSubKey(path).GetValue("Name");
            // The raw registry string must not contain the plain text.
            Assert.DoesNotContain("Geheim", raw);
            Assert.Equal("Geheimer Wert", storage["Name"]);
            // A new instance with the same path and salt reads the value back, so decryption
            // depends only on what is stored.
            Assert.Equal("Geheimer Wert", new RegistryStorage(RegistryStorage.RegistryTarget.User, path, "salt")["Name"]);
            // Decrypting with another password either throws, leaving the text as it was, or gives
            // something else; neither may equal the plain text.
            Assert.NotEqual("Geheimer Wert", Decrypt(raw, "other"));

            storage["Name"] = null;
            // Assigning null makes the value read back as null.
            Assert.Null(storage["Name"]);
        }

        static string Decrypt(string text, string password)
        {
            try { new Crypt(password).DeCrypt(ref text); } catch (System.Security.Cryptography.CryptographicException) { }
            return text;
        }

        [Fact]
        public void ObjectBrainReadsTypedValuesBackAndDefaultsWhenMissing()
        {
            var brain = new ObjectBrain("CryptTests");

            brain["Count"] = 42;
            ObjectBrain.SetValue("CryptTests", "Margin", 2.5);

            Assert.Equal(42, brain.Value<int>("Count"));
            Assert.Equal(2.5, ObjectBrain.GetValue<double>("CryptTests", "Margin", 0));
            // A missing key returns the supplied default, here true.
            Assert.True(ObjectBrain.GetValue("CryptTests", "Missing", true));
        }

        [Fact]
        public void HashesAreHexPairsAndRandomStringsUseTheAllowedCharacters()
        {
            // Hashes are uppercase hex pairs joined by hyphens.
            Assert.Equal("A9-99-3E-36-47-06-81-6A-BA-3E-25-71-78-50-C2-6C-9C-D0-D8-9D", Crypt.GetSHA1Hash("abc"));
            Assert.StartsWith("DD-AF-35-A1-93-61-7A-BA", Crypt.GetSHA512Hash("abc"));
            // SHA-512 yields 64 bytes: 64 pairs of two digits plus 63 hyphens make 191 characters.
            Assert.Equal(64 * 3 - 1, Crypt.GetSHA512Hash("abc").Length);
            // Empty input gives an empty string, not the hash of empty input.
            Assert.Equal("", Crypt.GetSHA512Hash(""));

            string random = Crypt.RandomString(50, "ab");
            Assert.Equal(50, random.Length);
            // The result has the requested length and uses only the given characters.
            Assert.Matches("^[ab]+$", random);
        }
    }

    public class AsyncTests
    {
        [Fact]
        public void RunHandsTheArgumentInAndTheResultOut()
        {
            object result = null;
            var done = new ManualResetEventSlim();
            // The work delegate gets 21 as e.Argument and sets e.Result to 42, which the
            // completion delegate receives as e.Result.
            TORVIRIA.Threading.Async.Run(
                (s, e) => e.Result = (int)e.Argument * 2,
                (s, e) => { result = e.Result; done.Set(); },
                21);

            Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(42, result);
        }
    }

    public class ProcessActivityWindowTests
    {
        [Fact]
        public void WindowOpensShowingTheTextAndItsBar()
        {
            // Text alone gives a marquee bar; with bounds 1 and 10 the bar shows blocks over that
            // range.
            var running = TORVIRIA.GUI.WinForms.Helper.NewProcessWindow("Daten werden geladen");
            var counting = TORVIRIA.GUI.WinForms.Helper.NewProcessWindow("Seite 1 von 10", 1, 10);
            try
            {
                Assert.True(running.Visible);
                Assert.Contains(running.Controls.OfType<Label>(), label => label.Text == "Daten werden geladen");
                Assert.Equal(ProgressBarStyle.Marquee, running.Controls.OfType<ProgressBar>().Single().Style);

                var bar = counting.Controls.OfType<ProgressBar>().Single();
                Assert.Equal(ProgressBarStyle.Blocks, bar.Style);
                Assert.Equal(new[] { 1, 10 }, new[] { bar.Minimum, bar.Maximum });
            }
            finally
            {
                // Closing in finally shuts both windows even when an assertion fails.
                running.Close();
                counting.Close();
            }
        }
    }
}
