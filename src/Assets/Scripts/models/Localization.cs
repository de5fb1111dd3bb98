/*
 * Stores translated texts for the current locale, read from and saved to a file named by language
 * and app version. When a text is missing, TryGet returns null and Get returns the key prefixed
 * with "#". The argument overloads replace &&name&& placeholders with values given as name/value
 * pairs.
 */
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Assets.scripts.helper;
using drataVio.core;
using UnityEngine;

namespace drataVio.models
{
  public sealed class Localization : ChangeEventSource<Localization>
  {
    /// <summary>
    /// The {0} slot takes the two-letter language code, so "de" gives "i18n_de-" plus the version
    /// plus ".data".
    /// </summary>
    private static readonly string SERIALIZATION_FILE = string.Concat("i18n_{0}-", App.APP_VERSION, ".data");
    private static readonly string ALL_SERIALIZATION_FILES = "i18n*.data";

    public Dictionary<string, string> texts = new Dictionary<string, string>();

    public static Localization TryReadFromFile()
    {
      var fileName = string.Format(SERIALIZATION_FILE, App.Locale.TwoLetterISOLanguageName);
      Localization i18n = new FileSerializer<Localization>().Load(fileName);
      if (i18n == null)
      {
        return new Localization();
      }

      Debug.Log("loaded i18n at version " + i18n.version);
      return i18n;
    }

    public void SaveToFile()
    {
      var fileName = string.Format(SERIALIZATION_FILE, App.Locale.TwoLetterISOLanguageName);
      new FileSerializer<Localization>().SaveOne(fileName, ALL_SERIALIZATION_FILES, this);
    }

    /// <summary>
    /// A missing key comes back as "#" plus the key, so callers always get a displayable string.
    /// </summary>
    public string Get(string key)
    {
      string value = this.TryGet(key);
      if (value == null)
      {
        return "#" + key;
      }
      return value;

    }
    public string Get(string key, params object[] args)
    {
      string value = this.TryGet(key, args);
      if (value == null)
      {
        return "#" + key;
      }
      return value;

    }
    public string TryGet(string key)
    {
      string value;
      if (!this.texts.TryGetValue(key, out value))
      {
        return null;

      }
      return value;

    }

    /// <summary>
    /// args alternate name and value: ("stageNum", "1,000") turns "Reach
    /// &amp;&amp;stageNum&amp;&amp;" into "Reach 1,000". An odd count, a non-string name or a null
    /// value logs an error and returns "#ERROR#" plus the key. A missing key returns null before
    /// args are checked.
    /// </summary>
    public string TryGet(string key, params object[] args)
    {
      string value;
      if (!this.texts.TryGetValue(key, out value))
      {
        return null;

      }
      if ((args.Length & 1) == 1)
      {
        Debug.LogError("Get(" + key + ") w/ invalid args = " + JsonConvert.SerializeObject(args));
        return "#ERROR#" + key;

      }
      StringBuilder builder = new StringBuilder(value);
      for (int i = 0, l = args.Length; i < l; i += 2)
      {
        if (!(args[i] is string) || (args[i + 1] == null))
        {
          Debug.LogError("Get(" + key + ") w/ invalid args = " + JsonConvert.SerializeObject(args));
          return "#ERROR#" + key;

        }
        // Replaces every occurrence of the marker; names that do not appear in the text change
        // nothing.
        builder.Replace("&&" + args[i] + "&&", args[i + 1].ToString());

      }
      return builder.ToString();

    }
  }
}
