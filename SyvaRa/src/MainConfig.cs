/*
 * Opens the shared config.ini in the Configs folder under the application base directory, creating
 * it if missing, and parses it with en-US culture. AddSection hands out SectionMainConfig wrappers
 * that read and write one named section of this single parser.
 */
using Salaros.Configuration;
using System.Globalization;

namespace SyvaRa;

public class MainConfig
{
    private const string FolderNameConfigs = "Configs";

    public static string BaseDirectory
    {
        get
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }
    }

    public static string ConfigsDirectory
    {
        get
        {
            return  Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FolderNameConfigs);
        }
    }

    internal ConfigParser configFile;
    internal List<SectionMainConfig> sections;

    public MainConfig()
    {
        sections=new List<SectionMainConfig>();

        // открытие файла с конфигурациями
        // конфигурационный файл
        var configFilePath = Path.Combine(ConfigsDirectory, "config.ini");
        FileTools.CheckExistsFile(configFilePath);

        configFile = new(configFilePath, new ConfigParserSettings
        {
            MultiLineValues = MultiLineValues.Simple | MultiLineValues.AllowValuelessKeys,
            Culture = new CultureInfo("en-US")
        });
    }

    public SectionMainConfig AddSection(string name)
    {
        // Each call builds a new wrapper that shares this parser, and the wrapper is not added to
        // sections.
        return new SectionMainConfig(name, this);
    }
}
