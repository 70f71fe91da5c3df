/*
 * Opens or creates the INI file named name.ini under Configs/folder in the application base
 * directory and wraps it in a ConfigParser. Each typed setter writes one key and saves the file at
 * once. The getters read from the parsed contents.
 */
using System.Globalization;
using Salaros.Configuration;

namespace SyvaRa;
public class ConfigFile
{
    static public string PathMainFolderConfigs = "Configs";
    private string pathFolder;
    private string pathFile;
    private ConfigParser configFile;
    private const string MainFolderConfigs = "Configs";


    public static string BaseDirectory
    {
        get
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }
    }

    private bool isExists=true;
    public ConfigFile(string folder, string name)
    {
        // The shared static path is rewritten on every construction, so after any instance exists
        // it holds the base directory plus Configs.
        PathMainFolderConfigs  = Path.Combine(BaseDirectory,MainFolderConfigs);

        pathFolder = Path.Combine(PathMainFolderConfigs, folder);
        pathFile = Path.Combine(pathFolder, name + ".ini");

        if (!Directory.Exists(pathFolder))
        {
            Directory.CreateDirectory(pathFolder);
            // isExists is cleared whenever the folder or the file had to be created.
            isExists = false;
        }
        if (!System.IO.File.Exists(pathFile))
        {
            // Close releases the handle opened by File.Create so the parser can read the new empty
            // file.
            File.Create(pathFile).Close();
            isExists = false;
        }

        // The en-US culture fixes number formatting, so a double 1.5 is stored as 1.5 even on
        // systems that write decimal commas.
        configFile = new(pathFile, new ConfigParserSettings
        {
            MultiLineValues = MultiLineValues.Simple | MultiLineValues.AllowValuelessKeys,
            Culture = new CultureInfo("en-US")
        });
    }

    public void SetValue(string sectionName, string keyName, bool value)
    {
        configFile.SetValue(sectionName, keyName, value);
        // Each setter saves the whole file, so every call writes to disk.
        configFile.Save();
    }
    public void SetValue(string sectionName, string keyName, double value)
    {
        configFile.SetValue(sectionName, keyName, value);
        configFile.Save();
    }
    public void SetValue(string sectionName, string keyName, string value)
    {
        configFile.SetValue(sectionName, keyName, value);
        configFile.Save();
    }
    public string GetValue(string sectionName, string keyName)
    {
        return configFile.GetValue(sectionName, keyName);
    }
    public string[] GetArrayValue(string sectionName, string keyName)
    {
        return configFile.GetArrayValue(sectionName, keyName);
    }

}
