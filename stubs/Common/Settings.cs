// Small working replacement for the settings root reader that SEERootSettingsRetriever calls: only
// those members, reading plain XML files under the root.
//   <root>/Groups.xml           <Groups ADSynchronization=".." EMSLicenseServerAddress=".." EMSLicenseServerPort=".."><Group Name=".." Members="user,user"/></Groups>
//   <root>/Groups/<group>.xml   <Settings><Setting ID=".." Value=".."/></Settings>
//   <root>/Users/<user>.xml     the same format, the user's own values
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Zentevik.GALNENIA.SpeechExec.Common.Enums;
using Zentevik.GALNENIA.SpeechExec.Common.SystemSettings.SettingItems;
using Zentevik.GALNENIA.SpeechExec.Shared;

namespace Zentevik.GALNENIA.SpeechExec.Shared
{
    /// <summary>
    /// Nothing here names a role, so callers use the default.
    /// </summary>
    public enum enWorklistUserRoleEnum
    {
    }
}

namespace Zentevik.GALNENIA.SpeechExec.Common.Enums
{
    public enum WorklistAppType
    {
        WorklistNormal
    }

    public enum ManagerAppType
    {
        NONMANGER
    }
}

namespace Zentevik.GALNENIA.SpeechExec.Common.Constants
{
    public static class SettingIDs
    {
        public const string Enterprise_IsSpeechServiceEnabled = "Enterprise_IsSpeechServiceEnabled";
        public const string Enterprise_SpeechServiceUrl = "Enterprise_SpeechServiceUrl";
        public const string Enterprise_IsSpeechServiceTSEnabled = "Enterprise_IsSpeechServiceTSEnabled";
        public const string Enterprise_IsSpeechServiceMultiSpeakerTSEnabled = "Enterprise_IsSpeechServiceMultiSpeakerTSEnabled";
        public const string Enterprise_IsSpeechServiceSREnabled = "Enterprise_IsSpeechServiceSREnabled";
        public const string Enterprise_SpeechServiceAllowedSRLanguageCodes = "Enterprise_SpeechServiceAllowedSRLanguageCodes";
        public const string SR_Master_AllowSpeechKit = "SR_Master_AllowSpeechKit";
        public const string SR_SpeechKit_EnableBackgroundSR = "SR_SpeechKit_EnableBackgroundSR";
        public const string SR_SpeechKit_LanguageAndTopicsList = "SR_SpeechKit_LanguageAndTopicsList";
        public const string SR_SpeechKit_BackgroundSRUseCustomFolder = "SR_SpeechKit_BackgroundSRUseCustomFolder";
        public const string SR_SpeechKit_BackgroundSROutputFolderPath = "SR_SpeechKit_BackgroundSROutputFolderPath";
    }
}

namespace Zentevik.GALNENIA.SpeechExec.Common.SystemSettings
{
    // AppType and CommonRegistrySettings stand in for set-up in the Windows registry, which these
    // machines lack. Nothing here reads what they are given, so they keep nothing.
    public class AppType
    {
        public static readonly AppType I = new AppType();

        public void SetAppTypeAndRoleForCommon(WorklistAppType appType, bool arg1, bool arg2, bool arg3)
        {
        }
    }

    public static class CommonRegistrySettings
    {
        public static void initialize(bool arg1, WorklistAppType appType, enWorklistUserRoleEnum role, bool arg2, ManagerAppType managerAppType)
        {
        }
    }

    public static class SysSettingsController
    {
        public static SysSettings CreateNewSystemSettings(string path, bool arg)
        {
            return new SysSettings();
        }
    }

    public class SysSettings
    {
        private Dictionary<string, SettingItem> _items = new Dictionary<string, SettingItem>();

        public void initFromFile(string path, enWorklistUserRoleEnum role)
        {
            _items = ReadItems(path);
        }

        /// <summary>
        /// Null where the file has no item of that ID.
        /// </summary>
        public SettingItem getItem(string id, int role)
        {
            SettingItem item;
            return _items.TryGetValue(id, out item) ? item : null;
        }

        internal static Dictionary<string, SettingItem> ReadItems(string path)
        {
            return XElement.Load(path).Elements("Setting").ToDictionary(
                s => (string)s.Attribute("ID"),
                s => SettingItem.Create((string)s.Attribute("Value")));
        }
    }
}

namespace Zentevik.GALNENIA.SpeechExec.Common.SystemSettings.SettingItems
{
    public class SettingItem
    {
        public string Value { get; private set; }

        /// <summary>
        /// A true or false value gives a BoolSettingItem, any other a plain item.
        /// </summary>
        internal static SettingItem Create(string value)
        {
            bool boolValue;
            SettingItem item = bool.TryParse(value, out boolValue) ? new BoolSettingItem { BoolValue = boolValue } : new SettingItem();
            item.Value = value;
            return item;
        }
    }

    public class BoolSettingItem : SettingItem
    {
        public bool BoolValue { get; internal set; }
    }
}

namespace Zentevik.GALNENIA.SpeechExec.Common.UserSettings
{
    using Zentevik.GALNENIA.SpeechExec.Common.SystemSettings;

    /// <summary>
    /// The user's own items over the system settings' items.
    /// </summary>
    public class UserSettings
    {
        private readonly SysSettings _systemSettings;
        private Dictionary<string, SettingItem> _userItems = new Dictionary<string, SettingItem>();

        public UserSettings(SysSettings systemSettings, enWorklistUserRoleEnum role, bool arg)
        {
            _systemSettings = systemSettings;
        }

        /// <summary>
        /// A missing file means the user has no values of his own.
        /// </summary>
        public void initFromFile(string path, bool arg1, bool arg2, SysSettings systemSettings, bool arg3)
        {
            _userItems = File.Exists(path) ? SysSettings.ReadItems(path) : new Dictionary<string, SettingItem>();
        }

        public SettingItem getItem(string id, int role)
        {
            SettingItem item;
            return _userItems.TryGetValue(id, out item) ? item : _systemSettings.getItem(id, role);
        }
    }
}

namespace Zentevik.GALNENIA.SpeechExec.Common.GroupSettings
{
    public class LoginSettings
    {
    }

    public class GroupSettingsManager
    {
        private const string DefaultGroupName = "DEFAULT_GROUP_3957284_3105403";

        private readonly string _root;
        private readonly XElement _groups;

        public GroupSettingsManager(string root, string userName, enWorklistUserRoleEnum role, bool arg1, bool arg2)
        {
            _root = root;
            _groups = XElement.Load(Path.Combine(root, "Groups.xml"));
            GroupName = GetGroupName(userName);
            IsADSynchronizationEnabled = (bool?)_groups.Attribute("ADSynchronization") ?? false;
            EMSLicenseServerAddress = (string)_groups.Attribute("EMSLicenseServerAddress");
            EMSLicenseServerPort = (int?)_groups.Attribute("EMSLicenseServerPort") ?? 0;
            LoginSettings = new LoginSettings();
        }

        public string GroupName { get; private set; }
        public bool IsADSynchronizationEnabled { get; private set; }
        public string EMSLicenseServerAddress { get; private set; }
        public int EMSLicenseServerPort { get; private set; }
        public LoginSettings LoginSettings { get; private set; }
        public string SystemDefaultSettingsFile { get; private set; }

        /// <summary>
        /// Sets SystemDefaultSettingsFile to the settings file of that user's group.
        /// </summary>
        public void GetSystemDefaultSettingsFile(string userName, enWorklistUserRoleEnum role)
        {
            SystemDefaultSettingsFile = Path.Combine(_root, "Groups", GetGroupName(userName) + ".xml");
        }

        /// <summary>
        /// The group that lists the user, else the default group.
        /// </summary>
        private string GetGroupName(string userName)
        {
            XElement group = _groups.Elements("Group").FirstOrDefault(g => ((string)g.Attribute("Members") ?? "").Split(',')
                .Any(m => string.Equals(m.Trim(), userName, StringComparison.OrdinalIgnoreCase)));
            return group == null ? DefaultGroupName : (string)group.Attribute("Name");
        }
    }
}

namespace Zentevik.GALNENIA.SpeechExec.Common.Utility
{
    using Zentevik.GALNENIA.SpeechExec.Common.Data;

    public static class SEERootDirHelper
    {
        public static string GetUserSettingsFilePath(string root, string userName)
        {
            return Path.Combine(root, "Users", userName + ".xml");
        }
    }

    public class SpeechKitLanguageAndTopicCombinedItem
    {
        public string ID { get; set; }
        public string LanguageDisplayedName { get; set; }
        public string TopicName { get; set; }
    }

    public static class SpeechKitProfileHelper
    {
        /// <summary>
        /// Reads "code|Displayed name|topic,topic;code|..."; null where the value is empty or malformed.
        /// </summary>
        public static DSSKLanguageAndTopics LoadSpeechKitLanguageAndTopics(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            var languageAndTopics = new DSSKLanguageAndTopics();
            foreach (string language in value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = language.Split('|');
                if (parts.Length != 3 || string.IsNullOrWhiteSpace(parts[0]))
                {
                    return null;
                }
                languageAndTopics.Languages.Add(new DSSKLanguageAndTopics.Language
                {
                    Code = parts[0].Trim(),
                    DisplayedName = parts[1].Trim(),
                    Topics = parts[2].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(t => t.Trim()).ToList()
                });
            }
            return languageAndTopics;
        }

        /// <summary>
        /// One item, with the ID "code|topic", for each language and topic.
        /// </summary>
        public static List<SpeechKitLanguageAndTopicCombinedItem> GetSpeechKitLanguageAndTopicsAsCombinedList(DSSKLanguageAndTopics languageAndTopics)
        {
            return languageAndTopics.Languages.SelectMany(l => l.Topics.Select(t => new SpeechKitLanguageAndTopicCombinedItem
            {
                ID = l.Code + "|" + t,
                LanguageDisplayedName = l.DisplayedName,
                TopicName = t
            })).ToList();
        }
    }
}

namespace Zentevik.GALNENIA.SpeechExec.Common.Data
{
    public class DSSKLanguageAndTopics
    {
        internal readonly List<Language> Languages = new List<Language>();

        internal class Language
        {
            public string Code;
            public string DisplayedName;
            public List<string> Topics;
        }
    }
}
