/*
 * Maps language codes to a replacement font and a size factor, set in the Inspector.
 * GetCurrentLanguageSettings scans the list for the first entry whose code exactly equals Locale's
 * current language, and returns null when none matches.
 */
using System;
using EvbeDex;
using UnityEngine;

namespace EvbeDex
{
    // Control which font is used for the given language.
    public class LocaleFonts : SingleInstanceBehavior<LocaleFonts>
    {
        [Serializable]
        public class Settings
        {
            [Tooltip("Language code")]
            public string language;
            [Tooltip("The font to use for text in this language")]
            public Font font;
            /// <summary>
            /// Multiplies the component's original font size. 1.0 keeps the size unchanged.
            /// </summary>
            [Tooltip("The size of the text relative to the original font")]
            public float scale = 1.0f;
        }

        [Tooltip("Languages that should use a specific font")]
        [SerializeField] private Settings[] languageSettings = null;

        public Settings GetCurrentLanguageSettings()
        {
            string language = Locale.Instance.GetLanguage();

            for( int i = 0, n = languageSettings.Length; i < n; ++i )
            {
                if( languageSettings[i].language == language )
                    return languageSettings[i];
            }

            return null;
        }
    }
}
