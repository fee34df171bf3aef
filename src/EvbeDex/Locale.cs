/*
 * Resolves which locale to use from the Android device settings, loads that locale's string table
 * from Resources, and answers lookups and template formatting against it. The constructor loads
 * the comma-separated language list, picks a locale with GetLocale, then loads
 * "Text/<locale>_Strings". SetLanguage and Refresh replace the table later. Lookups never throw
 * for a missing key: they return the key itself or report failure. Formatting errors are logged,
 * and the caller gets back the unformatted template.
 */
using System;
using System.Collections.Generic;
using EvbeDex;
using UnityEngine;

namespace EvbeDex
{
	public class Locale : Singleton<Locale>
	{
		/// <summary>
		/// Current locale code. It is also part of the resource path that LoadStrings builds.
		/// </summary>
		private string language;
		/// <summary>
		/// Entries are used exactly as split from the list asset, with no trimming, so they must
		/// match locale codes character for character.
		/// </summary>
		private string[] availableLanguages;
		private string[] stringIDs;
		/// <summary>
		/// Replaced with a new dictionary on every load. A key that appears twice in a table keeps
		/// its last value.
		/// </summary>
		private Dictionary<string, string> strings;

		private const string resourceFolder = "Text";
		private const string resourceSuffix = "_Strings";

		// maps equivalent locales
		private static Dictionary<string, string> countrySpecificLocales = new Dictionary<string, string>
		{
			{ "es-AR", "es-419" },
			{ "es-BO", "es-419" },
			{ "es-CL", "es-419" },
			{ "es-CO", "es-419" },
			{ "es-CR", "es-419" },
			{ "es-DO", "es-419" },
			{ "es-EC", "es-419" },
			{ "es-GT", "es-419" },
			{ "es-HN", "es-419" },
			{ "es-MX", "es-419" },
			{ "es-NI", "es-419" },
			{ "es-PA", "es-419" },
			{ "es-PE", "es-419" },
			{ "es-PR", "es-419" },
			{ "es-PY", "es-419" },
			{ "es-SV", "es-419" },
			{ "es-US", "es-419" },
			{ "es-UY", "es-419" },
			{ "es-VE", "es-419" },
			{ "es-CU", "es-419" },

            { "en-AU", "en-GB" },

            { "zh-SG", "zh-TW" },
            { "zh-MO", "zh-TW" },
            { "zh-HK", "zh-TW" },
            { "zh-CN", "zh-TW" },
        };

		/// <summary>
		/// Order matters: language must be set before LoadStrings, because it names the table asset
		/// to load.
		/// </summary>
		public Locale()
		{
			LoadAvailableLanguages();
			language = GetDefaultLanguage();
			LoadStrings();
		}

		/// <summary>
		/// An empty or unknown key comes back unchanged, so an untranslated ID shows up on screen
		/// as its ID. A null key returns null.
		/// </summary>
		public string GetString(string key)
		{
			string localized;
			if( string.IsNullOrEmpty(key) || !strings.TryGetValue(key, out localized) )
				localized = key;
			return localized;
		}

		public bool TryGetString(string key, out string localized)
		{
			if( string.IsNullOrEmpty(key) || !strings.TryGetValue(key, out localized) )
			{
				localized = null;
				return false;
			}
			else
				return true;
		}

		/// <summary>
		/// Example: template "{0} coins" with argument "5" gives "5 coins". Template "{1}" with one
		/// argument throws FormatException, so "{1}" is logged and returned as is.
		/// </summary>
		public string Format(string key, params object[] templateArguments)
		{
			string localizedFormat = GetString(key);
			try
			{
				return string.Format(localizedFormat, templateArguments);
			}
			catch( FormatException fe )
			{
				Debug.LogErrorFormat("Error in template format for string \"{0}\" for language \"{1}\": \"{2}\": {3} ",
						key, language, localizedFormat, fe);
				return localizedFormat;
			}
		}

		/// <summary>
		/// Returns false both when the key is missing and when the template fails to format. In
		/// either case localized is null.
		/// </summary>
		public bool TryFormat(string key, out string localized, params object[] templateArguments)
		{
			string localizedFormat;
			if( !TryGetString(key, out localizedFormat) )
			{
				localized = null;
				return false;
			}

			try
			{
				localized = string.Format(localizedFormat, templateArguments);
			}
			catch( FormatException fe )
			{
				Debug.LogErrorFormat("Error in template format for string \"{0}\" for language \"{1}\": \"{2}\": {3} ",
						key, language, localizedFormat, fe);
				localized = null;
				return false;
			}
			return true;
		}

		public string GetLanguage()
		{
			return language;
		}

		/// <summary>
		/// The code is not checked against the available list. An unknown code logs "Asset not
		/// found" and leaves an empty table, so GetString then returns keys.
		/// </summary>
		public void SetLanguage(string languageCode)
		{
			language = languageCode;
			LoadStrings();
		}

		public string[] GetAvailableLanguages()
		{
			// In the Editor, reload the list of available languages each time. (Otherwise, since it is loaded
			// into memory as a static object, it does not take into account changes to the file which specifies
			// the list which can happen without having to restart the editor.)
			if( availableLanguages == null || Application.isEditor)
			{
				LoadAvailableLanguages();
			}

			return availableLanguages;
		}

		/// <summary>
		/// Trace: ("es","MX") gives "es-MX" if it is listed. Otherwise the map gives "es-419" if that
		/// is listed. ("fr","CA") gives "fr" if "fr" is listed, and otherwise "en-US".
		/// </summary>
		public string GetLocale(string language, string country)
		{
			string locale = language + "-" + country;
			string[] availableLanguages = GetAvailableLanguages();

			// prefer an exact locale match if available
			for( int i = 0; i < availableLanguages.Length; ++i )
			{
				if( availableLanguages[i].Equals(locale) )
				{
					return locale;
				}
			}

			// then degrade to the country specified locale if supported
			string altLocale;
			// Only locales listed in countrySpecificLocales whose alternate is available reach this step.
			if( countrySpecificLocales.TryGetValue(locale, out altLocale) && Array.IndexOf(availableLanguages, altLocale) >= 0 )
			{
				return altLocale;
			}

			// then degrade to plain language code locale if supported
			for( int i = 0; i < availableLanguages.Length; ++i )
			{
				if( availableLanguages[i].Equals(language) )
				{
					return language;
				}
			}

			// otherwise fail over to the default
			const string defaultLanguageCode = "en-US";
			return defaultLanguageCode;
		}

		/// <summary>
		/// Never returns null. The returned array is the internal one, not a copy.
		/// </summary>
		public string[] GetStringIDs()
		{
			if( stringIDs == null )
			{
				return new string[0];
			}
			else
			{
				return stringIDs;
			}
		}

		public void Refresh()
		{
			LoadAvailableLanguages();
			LoadStrings();
		}

		private void LoadAvailableLanguages()
		{
			string assetPath = "Text/Languages";
			var asset = (TextAsset)Resources.Load(assetPath, typeof(TextAsset));
			if( asset == null )
			{
				Debug.LogErrorFormat("Failed to load asset {0} - no languages available", assetPath);
				availableLanguages = new string[0];
				return;
			}

			// If the asset text has a trailing comma or newline, the last entry carries it too.
			availableLanguages = asset.text.Split(',');
		}

		private void LoadStrings()
		{
			strings = new Dictionary<string, string>();
			// For example, language "en-US" gives "Text/en-US_Strings".
			var assetPath = string.Format("{0}/{1}{2}", resourceFolder, language, resourceSuffix);
			var asset = (TextAsset)Resources.Load(assetPath, typeof(TextAsset));
			if( asset ==  null )
			{
				Debug.LogErrorFormat("Asset not found: {0}", assetPath);
				strings = new Dictionary<string, string>();
				this.stringIDs = new string[0];
				return;
			}

			// Entries are read in pairs, key first and then value, for as long as HasNext reports
			// more.
			var reader = new SeparatedStringReader(asset.bytes, 0);

			var stringIDs = new List<string>();
			while(reader.HasNext())
			{
				string key = reader.GetNext();
				string value = reader.GetNext();
				strings[key] = value;

				// Duplicate keys are added here once per occurrence, even though the dictionary
				// keeps only one value.
				stringIDs.Add(key);
			}
			this.stringIDs = stringIDs.ToArray();
		}

		private string GetDefaultLanguage()
		{
			// Reads the default locale of the Java runtime through JNI, which reflects the
			// device's language and country settings.
			var localeClass = new AndroidJavaClass("java.util.Locale");
			AndroidJavaObject localeDefault = localeClass.CallStatic<AndroidJavaObject>("getDefault");
			string language = localeDefault.Call<string>("getLanguage");
			string country = localeDefault.Call<string>("getCountry");
			string locale = GetLocale(language, country);
			Debug.LogFormat("Locale: language={0} country={1} -> using locale {2}", language, country, locale);
			return locale;
		}
	}
}
