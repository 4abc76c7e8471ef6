/*
 * Reads group, login, licensing and speech settings for one settings root through a group settings
 * manager that is built once in the constructor and shared by all getters. The speech getters
 * reload system settings from the group definition file on every call. Some of them then load
 * per-user settings on top of those system settings. Each speech getter catches any exception,
 * logs it and returns a default object or null instead of throwing.
 */
using Enterprise.ServiceCommon.Data;

using Zentevik.GALNENIA.SpeechExec;

using System;
using System.Collections.Generic;

using PSPSEShared = Zentevik.GALNENIA.SpeechExec.Shared;
using PSPSEGroupSettings = Zentevik.GALNENIA.SpeechExec.Common.GroupSettings;
using PSPSELoginSettings = Zentevik.GALNENIA.SpeechExec.Common.GroupSettings.LoginSettings;
using PSPSECommonSystemSettings = Zentevik.GALNENIA.SpeechExec.Common.SystemSettings;
using PSPSECommonUtility = Zentevik.GALNENIA.SpeechExec.Common.Utility;
using PSPSECommonConstants = Zentevik.GALNENIA.SpeechExec.Common.Constants;
using PSPSECommonUserSettings = Zentevik.GALNENIA.SpeechExec.Common.UserSettings;
using PSPSECommonData = Zentevik.GALNENIA.SpeechExec.Common.Data;

namespace Enterprise.ServiceCommon
{
    public class SEERootSettingsRetriever
    {
        /// <summary>
        /// Kept so that per-user settings files can be found under the same root that was used to
        /// build the manager.
        /// </summary>
        private string _SEERoot;

        /// <summary>
        /// Shared by all getters. GetGroupDefinitionFilePath also asks it for a default settings
        /// file for a given user and role.
        /// </summary>
        private PSPSEGroupSettings.GroupSettingsManager _groupSettingsManager;
        
        /// <summary>
        /// The order matters: the app type and common registry settings are set up before the group
        /// settings manager is built, as its construction otherwise fails for TT apps.
        /// </summary>
        public SEERootSettingsRetriever(string seeRoot, string userName = "", PSPSEShared.enWorklistUserRoleEnum userRole = default(PSPSEShared.enWorklistUserRoleEnum))
        {
            Trace.LogEnter("SEERootSettingsRetriever", "SEERootSettingsRetriever", "seeRoot: {0}", seeRoot); 
            _SEERoot = seeRoot;

            //Forcing AppType for ServiceCommon (used by MacroFailoverService) to worklist, otherwise initializing groupSettingsManager will fail for TT apps
            PSPSECommonSystemSettings.AppType.I.SetAppTypeAndRoleForCommon(Zentevik.GALNENIA.SpeechExec.Common.Enums.WorklistAppType.WorklistNormal, true, true, false);

            //Calling CommonRegistrySettings.initialize to initialize system directory settings
            PSPSECommonSystemSettings.CommonRegistrySettings.initialize(false, 
                                                                        Zentevik.GALNENIA.SpeechExec.Common.Enums.WorklistAppType.WorklistNormal, 
                                                                        userRole, 
                                                                        true,
                                                                        Zentevik.GALNENIA.SpeechExec.Common.Enums.ManagerAppType.NONMANGER); 

            // The user name defaults to empty and the role defaults to the enum default. Login
            // settings, group name and licensing values are read from the manager built for this
            // user and role.
            _groupSettingsManager = new PSPSEGroupSettings.GroupSettingsManager(_SEERoot, userName, userRole, false, false);
        }

        public PSPSELoginSettings GetLoginSettings()
        {
            Trace.LogEnter("SEERootSettingsRetriever", "GetLoginSettings"); 
            return _groupSettingsManager.LoginSettings;
        }

        public string GetGroupDefinitionFilePath(string userName, PSPSEShared.enWorklistUserRoleEnum userRole)
        {
            Trace.LogEnter("SEERootSettingsRetriever", "GetGroupDefinitionFilePath", "userName: {0}, userRole: {1}", userName, userRole); 
            // The call's return value is ignored, and the path is read afterwards from the
            // manager's SystemDefaultSettingsFile property. The code therefore relies on this call
            // setting that shared property, and the two steps must stay in this order.
            _groupSettingsManager.GetSystemDefaultSettingsFile(userName, userRole);
            return _groupSettingsManager.SystemDefaultSettingsFile;
        }

        public bool GetIsADSynchronizationEnabled()
        {
            Trace.LogEnter("SEERootSettingsRetriever", "GetIsADSynchronizationEnabled"); 
            return _groupSettingsManager.IsADSynchronizationEnabled;
        }

        public string GetEMSLicenseServerAddress()
        {
            Trace.LogEnter("SEERootSettingsRetriever", "GetEMSLicenseServerAddress"); 
            return _groupSettingsManager.EMSLicenseServerAddress;
        }

        public int GetEMSLicenseServerPort()
        {
            Trace.LogEnter("SEERootSettingsRetriever", "GetEMSLicenseServerPort"); 
            return _groupSettingsManager.EMSLicenseServerPort;
        }

        public string GetInitializedUsersEnterpriseGroupName()
        {
            Trace.LogEnter("SEERootSettingsRetriever", "GetInitializedUsersEnterpriseGroupName"); 
            // One fixed group name is reported as "[UNASSIGNED]". Any other name is returned
            // unchanged, and a null name becomes an empty string.
            if (_groupSettingsManager != null && _groupSettingsManager.GroupName != null && _groupSettingsManager.GroupName == "DEFAULT_GROUP_3957284_3105403")
            {
                return "[UNASSIGNED]";
            }

            return _groupSettingsManager.GroupName ?? "";
        }

        public SpeechServiceSettings GetSpeechServiceSettings(string userName, PSPSEShared.enWorklistUserRoleEnum role)
        {
            Trace.LogEnter("SEERootSettingsRetriever", "GetSpeechServiceSettings", "userName: {0}, role: {1}", userName, role); 
            // Any failure is logged and yields a default-constructed SpeechServiceSettings instead
            // of an exception. This includes a setting that is not a BoolSettingItem, where the
            // as-cast gives null and reading BoolValue throws.
            try
            {
                // A new system settings object is loaded from the group definition file on every
                // call, and nothing is cached between calls.
                PSPSECommonSystemSettings.SysSettings systemSettings = GetSystemSettingsForUserAndRole(userName, role);

                SpeechServiceSettings speechServiceSettings = new SpeechServiceSettings();

                // The role, cast to int, selects the per-role value of each setting.
                speechServiceSettings.IsSpeechServiceEnabled = (systemSettings.getItem(PSPSECommonConstants.SettingIDs.Enterprise_IsSpeechServiceEnabled, (int)role) as PSPSECommonSystemSettings.SettingItems.BoolSettingItem).BoolValue;
                speechServiceSettings.SpeechServiceUrl = systemSettings.getItem(PSPSECommonConstants.SettingIDs.Enterprise_SpeechServiceUrl, (int)role).Value;
                speechServiceSettings.IsTSEnabled = (systemSettings.getItem(PSPSECommonConstants.SettingIDs.Enterprise_IsSpeechServiceTSEnabled, (int)role) as PSPSECommonSystemSettings.SettingItems.BoolSettingItem).BoolValue;
                speechServiceSettings.IsMultiSpeakerTSEnabled = (systemSettings.getItem(PSPSECommonConstants.SettingIDs.Enterprise_IsSpeechServiceMultiSpeakerTSEnabled, (int)role) as PSPSECommonSystemSettings.SettingItems.BoolSettingItem).BoolValue;
                speechServiceSettings.IsSREnabled = (systemSettings.getItem(PSPSECommonConstants.SettingIDs.Enterprise_IsSpeechServiceSREnabled, (int)role) as PSPSECommonSystemSettings.SettingItems.BoolSettingItem).BoolValue;
                // The value is split on semicolons, so "en-US;de-DE" gives two codes. An empty
                // value gives an array with one empty string, because Split keeps empty entries.
                speechServiceSettings.AllowedSRLanguageCodes = systemSettings.getItem(PSPSECommonConstants.SettingIDs.Enterprise_SpeechServiceAllowedSRLanguageCodes, (int)role).Value.Split(';');

                return speechServiceSettings;
            }
            catch (Exception ex)
            {
                Trace.LogError(ex);
                return new SpeechServiceSettings();
            }
        }

        public SpeechKitSRSettings GetSpeechKitSRSettings(string userName, PSPSEShared.enWorklistUserRoleEnum role)
        {
            Trace.LogEnter("SEERootSettingsRetriever", "GetSpeechKitSRSettings", "userName: {0}, role: {1}", userName, role); 
            try
            {
                PSPSECommonSystemSettings.SysSettings systemSettings = GetSystemSettingsForUserAndRole(userName, role);

                // User settings are layered over the system settings just loaded, so they must be
                // built after them.
                PSPSECommonUserSettings.UserSettings userSettings = GetUserSettingsForUserAndRole(systemSettings, userName, role);

                // SpeechKit recognition counts as enabled only when the user settings allow
                // SpeechKit and also enable background recognition. If either flag is off, the
                // result is false.
                bool isSpeechKitSREnabledForUser = (userSettings.getItem(PSPSECommonConstants.SettingIDs.SR_Master_AllowSpeechKit, (int)role) as PSPSECommonSystemSettings.SettingItems.BoolSettingItem).BoolValue
                                                   && (userSettings.getItem(PSPSECommonConstants.SettingIDs.SR_SpeechKit_EnableBackgroundSR, (int)role) as PSPSECommonSystemSettings.SettingItems.BoolSettingItem).BoolValue;

                // Stays empty when recognition is disabled or the language list loads as null.
                // Callers then get an empty array rather than null.
                List<SpeechKitSRAllowedLanguageAndTopicItem> speechKitSRAllowedLanguageAndTopicItems = new List<SpeechKitSRAllowedLanguageAndTopicItem>();
                if (isSpeechKitSREnabledForUser)
                {
                    // The allowed languages and topics come from the system settings, not the user
                    // settings, so every user of the group sees the same list.
                    PSPSECommonData.DSSKLanguageAndTopics speechKitLanguageAndTopics = PSPSECommonUtility.SpeechKitProfileHelper.LoadSpeechKitLanguageAndTopics(systemSettings.getItem(PSPSECommonConstants.SettingIDs.SR_SpeechKit_LanguageAndTopicsList, (int)role).Value);

                    if (speechKitLanguageAndTopics != null)
                    {
                        List<PSPSECommonUtility.SpeechKitLanguageAndTopicCombinedItem> speechKitLanguageAndTopicCombinedItems = PSPSECommonUtility.SpeechKitProfileHelper.GetSpeechKitLanguageAndTopicsAsCombinedList(speechKitLanguageAndTopics);

                        // Each combined item is copied into a DTO holding its ID, displayed
                        // language name and topic name.
                        speechKitLanguageAndTopicCombinedItems.ForEach(item =>
                        {
                            speechKitSRAllowedLanguageAndTopicItems.Add(new SpeechKitSRAllowedLanguageAndTopicItem()
                            {
                                ID = item.ID,
                                LanguageDisplayedName = item.LanguageDisplayedName,
                                TopicName = item.TopicName
                            });
                        });
                    }
                }

                return new SpeechKitSRSettings()
                {
                    IsSpeechKitSREnabledForUser = isSpeechKitSREnabledForUser,
                    SpeechKitSRAllowedLanguageAndTopicItems = speechKitSRAllowedLanguageAndTopicItems.ToArray()
                };
            }
            catch (Exception ex)
            {
                Trace.LogError(ex);
                // On failure the caller gets a default-constructed object, which holds whatever
                // values its constructor gives.
                return new SpeechKitSRSettings();
            }
        }

        public string GetSpeechKitBackgroundSROutputFolderPath(string userName, PSPSEShared.enWorklistUserRoleEnum role)
        {
            Trace.LogEnter("SEERootSettingsRetriever", "GetSpeechKitBackgroundSROutputFolderPath", "userName: {0}, role: {1}", userName, role); 
            try
            {
                PSPSECommonSystemSettings.SysSettings systemSettings = GetSystemSettingsForUserAndRole(userName, role);

                PSPSECommonUserSettings.UserSettings userSettings = GetUserSettingsForUserAndRole(systemSettings, userName, role);

                // All three values are read before the check. A setting of the wrong type throws
                // here and is caught below, which gives null.
                bool isSpeechKitBackgroundSREnabledForUser = (userSettings.getItem(PSPSECommonConstants.SettingIDs.SR_SpeechKit_EnableBackgroundSR, (int)role) as PSPSECommonSystemSettings.SettingItems.BoolSettingItem).BoolValue;
                bool useCustomSpeechKitBackgroundSROutputFolderPath = (userSettings.getItem(PSPSECommonConstants.SettingIDs.SR_SpeechKit_BackgroundSRUseCustomFolder, (int)role) as PSPSECommonSystemSettings.SettingItems.BoolSettingItem).BoolValue;
                string speechKitBackgroundSROutputFolderPath = userSettings.getItem(PSPSECommonConstants.SettingIDs.SR_SpeechKit_BackgroundSROutputFolderPath, (int)role).Value;

                // A folder is returned only when background recognition and the custom-folder flag
                // are both on. The path is lowercased, so "D:\Out\SR" becomes "d:\out\sr". Null
                // means there is no custom folder, and it is also returned on any failure.
                if (isSpeechKitBackgroundSREnabledForUser && useCustomSpeechKitBackgroundSROutputFolderPath)
                {
                    return speechKitBackgroundSROutputFolderPath?.ToLower();
                }

                return null;
            }
            catch (Exception ex)
            {
                Trace.LogError(ex);
                return null;
            }
        }

        private PSPSECommonSystemSettings.SysSettings GetSystemSettingsForUserAndRole(string userName, PSPSEShared.enWorklistUserRoleEnum role)
        {
            Trace.LogEnter("SEERootSettingsRetriever", "GetSystemSettingsForUserAndRole", "userName: {0}, role: {1}", userName, role); 
            // Going through GetGroupDefinitionFilePath updates the shared manager for this user
            // and role before the path is used.
            string groupDefinitionFilePath = GetGroupDefinitionFilePath(userName, role);

            // The settings object is created for the file and then initialized from that same file
            // for the given role. Both steps are needed before getItem returns values.
            PSPSECommonSystemSettings.SysSettings systemSettings = PSPSECommonSystemSettings.SysSettingsController.CreateNewSystemSettings(groupDefinitionFilePath, true);
            systemSettings.initFromFile(groupDefinitionFilePath, role);

            return systemSettings;
        }

        private PSPSECommonUserSettings.UserSettings GetUserSettingsForUserAndRole(PSPSECommonSystemSettings.SysSettings systemSettings, string userName, PSPSEShared.enWorklistUserRoleEnum role)
        {
            Trace.LogEnter("SEERootSettingsRetriever", "GetUserSettingsForUserAndRole", "userName: {0}, role: {1}", userName, role); 
            // The file is located under the root given at construction and the user name. The
            // group settings manager is not involved.
            string userSettingsFilePath = PSPSECommonUtility.SEERootDirHelper.GetUserSettingsFilePath(_SEERoot, userName);

            // The loaded system settings are passed both to the constructor and to initFromFile,
            // so the result depends on the caller loading system settings first.
            PSPSECommonUserSettings.UserSettings userSettings = new PSPSECommonUserSettings.UserSettings(systemSettings, role, false);
            userSettings.initFromFile(userSettingsFilePath, false, false, systemSettings, false);

            return userSettings;
        }
    }
}
