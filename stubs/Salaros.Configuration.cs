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
        data = File.Exists(path) ? Read() : new IniData();
    }

    /// <summary>
    /// With MultiLineValues.Simple an indented line under a key continues its value; ini-parser
    /// reads the other lines.
    /// </summary>
    private IniData Read()
    {
        var lines = new List<string>();
        var further = new List<(string Section, string Key, string Line)>();
        string section = null, key = null;
        foreach (var line in File.ReadAllLines(path, Encoding.UTF8))
        {
            var text = line.Trim();
            if (key != null && text.Length > 0 && char.IsWhiteSpace(line[0]) && settings.MultiLineValues.HasFlag(MultiLineValues.Simple))
            {
                further.Add((section, key, text));
                continue;
            }
            if (text.StartsWith('[')) section = text.Trim('[', ']');
            key = section != null && !text.StartsWith(';') && text.Contains('=') ? text[..text.IndexOf('=')].Trim() : null;
            lines.Add(line);
        }
        var read = parser.Parser.Parse(string.Join("\n", lines));
        foreach (var (sectionName, keyName, text) in further) read[sectionName][keyName] += "\n" + text;
        return read;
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

    /// <summary>
    /// Each further line of a value is written indented on its own line below the key.
    /// </summary>
    public void Save()
    {
        var written = (IniData)data.Clone();
        foreach (var key in written.Sections.SelectMany(section => section.Keys)) key.Value = key.Value?.Replace("\n", "\n    ");
        parser.WriteFile(path, written, Encoding.UTF8);
    }
}
