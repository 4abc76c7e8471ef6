/*
 * Builds a throwaway settings root in a unique temp folder and checks how SEERootSettingsRetriever
 * reads it. Groups.xml holds global attributes and maps members to groups. Each group has a
 * settings file under Groups, and a user file under Users overrides the group's value for that
 * item. The constructor writes all files before each test and Dispose deletes the folder
 * afterward. The tests cover group lookup, speech-service settings, SpeechKit settings that depend
 * on two switches, and defaults for missing or unparsable items.
 */
using System;
using System.IO;
using Enterprise.ServiceCommon.Data;
using Xunit;
using Role = Zentevik.GALNENIA.SpeechExec.Shared.enWorklistUserRoleEnum;

namespace Enterprise.ServiceCommon.Tests
{
    /// <summary>
    /// A small settings root: alice is in Radiology and turns background recognition on for
    /// herself; erin is in Radiology too; gil is in Broken, whose file lacks or misspells items;
    /// dave is in no group.
    /// </summary>
    public class SettingsRootTests : IDisposable
    {
        /// <summary>
        /// A GUID under the temp folder keeps each test's root apart, so no test sees another's
        /// files.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public SettingsRootTests()
        {
            Directory.CreateDirectory(Path.Combine(_root, "Groups"));
            Directory.CreateDirectory(Path.Combine(_root, "Users"));
            // Members is a comma-separated list with spaces, and erin is still found after the
            // space. The three attributes feed the AD synchronization, license address and port
            // getters.
            File.WriteAllText(Path.Combine(_root, "Groups.xml"),
                "<Groups ADSynchronization='true' EMSLicenseServerAddress='localhost' EMSLicenseServerPort='4711'>" +
                "<Group Name='Radiology' Members='alice, erin' /><Group Name='Broken' Members='gil' /></Groups>");
            // Booleans appear as true, True and false, and all parse. Language codes are split on
            // ;. The topics list uses ; between languages, | between code, display name and
            // topics, and , between topics. The folder path is in mixed case.
            WriteSettings("Groups/Radiology.xml",
                "Enterprise_IsSpeechServiceEnabled", "true", "Enterprise_SpeechServiceUrl", "http://localhost/speech",
                "Enterprise_IsSpeechServiceTSEnabled", "false", "Enterprise_IsSpeechServiceMultiSpeakerTSEnabled", "true",
                "Enterprise_IsSpeechServiceSREnabled", "True", "Enterprise_SpeechServiceAllowedSRLanguageCodes", "en-US;de-DE",
                "SR_Master_AllowSpeechKit", "true", "SR_SpeechKit_EnableBackgroundSR", "false",
                "SR_SpeechKit_LanguageAndTopicsList", "en-US|English (US)|General,IL;de-DE|Deutsch|Radiologie",
                "SR_SpeechKit_BackgroundSRUseCustomFolder", "true", "SR_SpeechKit_BackgroundSROutputFolderPath", "/Data/SR Output");
            // This user file overrides only the background switch; every other item still comes
            // from the group file.
            WriteSettings("Users/alice.xml", "SR_SpeechKit_EnableBackgroundSR", "true");
            // The value maybe is not a boolean, and this file has no language codes, topics list
            // or folder path.
            WriteSettings("Groups/Broken.xml", "Enterprise_IsSpeechServiceEnabled", "maybe", "SR_Master_AllowSpeechKit", "true");
        }

        public void Dispose()
        {
            // The recursive delete also removes every file the constructor wrote.
            Directory.Delete(_root, true);
        }

        private void WriteSettings(string file, params string[] idsAndValues)
        {
            string settings = "";
            // Each ID and value pair becomes one Setting element. For example,
            // WriteSettings("x.xml", "A", "1") writes <Settings><Setting ID='A' Value='1'
            // /></Settings>.
            for (int i = 0; i < idsAndValues.Length; i += 2)
            {
                settings += "<Setting ID='" + idsAndValues[i] + "' Value='" + idsAndValues[i + 1] + "' />";
            }
            File.WriteAllText(Path.Combine(_root, file), "<Settings>" + settings + "</Settings>");
        }

        [Fact]
        public void GroupSettings_OfAUserAndOfOneInNoGroup()
        {
            var alice = new SEERootSettingsRetriever(_root, "alice");

            Assert.Equal("Radiology", alice.GetInitializedUsersEnterpriseGroupName());
            Assert.NotNull(alice.GetLoginSettings());
            Assert.True(alice.GetIsADSynchronizationEnabled());
            Assert.Equal("localhost", alice.GetEMSLicenseServerAddress());
            Assert.Equal(4711, alice.GetEMSLicenseServerPort());
            // The path is the group name with .xml appended, under the Groups folder.
            Assert.Equal(Path.Combine(_root, "Groups", "Radiology.xml"), alice.GetGroupDefinitionFilePath("alice", default(Role)));
            // A user in no group gets the literal [UNASSIGNED] rather than null or an exception.
            Assert.Equal("[UNASSIGNED]", new SEERootSettingsRetriever(_root, "dave").GetInitializedUsersEnterpriseGroupName());
        }

        [Fact]
        public void GetSpeechServiceSettings_ReadsTheGroupFile()
        {
            // This constructor takes no user, so the user is passed with each call instead.
            SpeechServiceSettings settings = new SEERootSettingsRetriever(_root).GetSpeechServiceSettings("erin", default(Role));

            Assert.True(settings.IsSpeechServiceEnabled);
            Assert.Equal("http://localhost/speech", settings.SpeechServiceUrl);
            Assert.False(settings.IsTSEnabled);
            Assert.True(settings.IsMultiSpeakerTSEnabled);
            Assert.True(settings.IsSREnabled);
            // The value en-US;de-DE splits on ; into two codes, kept in file order.
            Assert.Equal(new[] { "en-US", "de-DE" }, settings.AllowedSRLanguageCodes);
        }

        [Fact]
        public void GetSpeechKitSRSettings_LanguagesOnlyWhenBothSwitchesAreOn()
        {
            var retriever = new SEERootSettingsRetriever(_root);

            SpeechKitSRSettings alice = retriever.GetSpeechKitSRSettings("alice", default(Role));
            SpeechKitSRSettings erin = retriever.GetSpeechKitSRSettings("erin", default(Role));

            Assert.True(alice.IsSpeechKitSREnabledForUser);
            // Each topic becomes its own item with the ID code|topic. For example, en-US|English
            // (US)|General,IL yields en-US|General and en-US|IL, both displayed as English (US).
            Assert.Equal(new[] { "en-US|General:English (US):General", "en-US|IL:English (US):IL", "de-DE|Radiologie:Deutsch:Radiologie" },
                Array.ConvertAll(alice.SpeechKitSRAllowedLanguageAndTopicItems, i => i.ID + ":" + i.LanguageDisplayedName + ":" + i.TopicName));
            // For erin, AllowSpeechKit is on but the group turns background recognition off, so
            // the flag is false and the list is empty rather than null.
            Assert.False(erin.IsSpeechKitSREnabledForUser);
            Assert.Empty(erin.SpeechKitSRAllowedLanguageAndTopicItems);
        }

        [Fact]
        public void GetSpeechKitBackgroundSROutputFolderPath_LowerCasedOnlyWhenBothSwitchesAreOn()
        {
            var retriever = new SEERootSettingsRetriever(_root);

            // For alice, both switches and the custom-folder flag are on, so /Data/SR Output comes
            // back as /data/sr output.
            Assert.Equal("/data/sr output", retriever.GetSpeechKitBackgroundSROutputFolderPath("alice", default(Role)));
            // For erin, the background switch is off, so the result is null instead of a path.
            Assert.Null(retriever.GetSpeechKitBackgroundSROutputFolderPath("erin", default(Role)));
        }

        [Fact]
        public void MissingOrNonBoolItems_GiveDefaults()
        {
            var retriever = new SEERootSettingsRetriever(_root);

            SpeechServiceSettings speechService = retriever.GetSpeechServiceSettings("gil", default(Role));
            // The value maybe yields false rather than an exception.
            Assert.False(speechService.IsSpeechServiceEnabled);
            Assert.Null(speechService.AllowedSRLanguageCodes);
            // Here AllowSpeechKit is true but the background switch is missing, and the list is
            // null. For erin, whose switch is explicitly false, it is an empty array instead.
            Assert.Null(retriever.GetSpeechKitSRSettings("gil", default(Role)).SpeechKitSRAllowedLanguageAndTopicItems);
            Assert.Null(retriever.GetSpeechKitBackgroundSROutputFolderPath("gil", default(Role)));
        }
    }
}
