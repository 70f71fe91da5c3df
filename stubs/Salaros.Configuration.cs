// Stand-in for the Salaros.Configuration package (ConfigParser), which is not served here.
// Only the members that ConfigFile, MainConfig and SectionMainConfig call; the INI file itself is
// read and written by the ini-parser-netstandard package.
using System.Globalization;
using System.Text;
using IniParser;
using IniParser.Model;

namespace Salaros.Configuration;

[Flags]
public enum MultiLineValues
{
    NotAllowed = 0,
    Simple = 1,
    AllowValuelessKeys = 2
}

public class ConfigParserSettings
{
    public MultiLineValues MultiLineValues { get; set; }
    public CultureInfo Culture { get; set; } = CultureInfo.InvariantCulture;
}

public class ConfigParser
{
    private readonly string path;
    private readonly ConfigParserSettings settings;
    private readonly FileIniDataParser parser = new();
    private readonly IniData data;

    public ConfigParser(string path, ConfigParserSettings settings)
    {
        this.path = path;
        this.settings = settings;
        parser.Parser.Configuration.SkipInvalidLines = settings.MultiLineValues.HasFlag(MultiLineValues.AllowValuelessKeys);
        data = File.Exists(path) ? parser.ReadFile(path, Encoding.UTF8) : new IniData();
    }

    public bool SetValue(string sectionName, string keyName, bool value) => SetValue(sectionName, keyName, value.ToString(settings.Culture));

    public bool SetValue(string sectionName, string keyName, double value) => SetValue(sectionName, keyName, value.ToString(settings.Culture));

    public bool SetValue(string sectionName, string keyName, string value)
    {
        if (!data.Sections.ContainsSection(sectionName)) data.Sections.AddSection(sectionName);
        data[sectionName][keyName] = value;
        return true;
    }

    /// <summary>
    /// Null when the section or the key is missing.
    /// </summary>
    public string GetValue(string sectionName, string keyName) => data.Sections.ContainsSection(sectionName) ? data[sectionName][keyName] : null;

    /// <summary>
    /// The lines of a value, or null when it is missing.
    /// </summary>
    public string[] GetArrayValue(string sectionName, string keyName) => GetValue(sectionName, keyName)?.Split('\n', StringSplitOptions.TrimEntries);

    public void Save() => parser.WriteFile(path, data, Encoding.UTF8);
}
