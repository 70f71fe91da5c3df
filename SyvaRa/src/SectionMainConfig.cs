/*
 * Reads and writes keys of one named section in the parser borrowed from a MainConfig; each
 * SetValue saves the whole file immediately.
 */
using Salaros.Configuration;

namespace SyvaRa;

public class SectionMainConfig
{
    string name = "";
    ConfigParser configFile = null;

    public SectionMainConfig(string name, MainConfig configFile)
    {
        this.name = name;
        this.configFile = configFile.configFile;
    }


    public void SetValue(string key, string value)
    {
        configFile.SetValue(name, key, value);
        configFile.Save();
    }

    public string GetValue(string key)
    {
        return configFile.GetValue(name, key);
    }
}
