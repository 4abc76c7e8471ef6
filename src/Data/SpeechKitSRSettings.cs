/*
 * Plain data holders: a per-user enable flag and the allowed language and topic items, each with
 * an ID, displayed language name and topic name.
 */
namespace Enterprise.ServiceCommon.Data
{
    public class SpeechKitSRSettings
    {
        public bool IsSpeechKitSREnabledForUser { get; set; }
        public SpeechKitSRAllowedLanguageAndTopicItem[] SpeechKitSRAllowedLanguageAndTopicItems { get; set; }
    }

    public class SpeechKitSRAllowedLanguageAndTopicItem
    {
        public string ID { get; set; }
        public string LanguageDisplayedName { get; set; } // "English (US)"
        public string TopicName { get; set; } // "IL"
    }
}
