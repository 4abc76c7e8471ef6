/*
 * Plain property bag: an enable flag, a service URL, three feature flags and allowed language
 * codes, with no logic.
 */
namespace Enterprise.ServiceCommon.Data
{
    public class SpeechServiceSettings
    {
        public bool IsSpeechServiceEnabled { get; set; }

        public string SpeechServiceUrl { get; set; }

        public bool IsTSEnabled { get; set; }

        public bool IsMultiSpeakerTSEnabled { get; set; }

        public bool IsSREnabled { get; set; }

        public string[] AllowedSRLanguageCodes { get; set; }
    }
}
