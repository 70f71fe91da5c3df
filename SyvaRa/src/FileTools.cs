/*
 * Static helpers around Avalonia storage pickers and file streams. The dialogs attach to the main
 * window of a classic desktop lifetime. They return null when there is no such window or when the
 * user cancels. File-type filters are built from the extension list with readable labels.
 * OpenFileAsync chains the open dialog into OpenFileStream, which creates missing folders for
 * creating modes and reports a locked file to the user.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform.Storage;

namespace SyvaRa;

public static class FileTools
{
    /// <summary>
    /// These are matched as substrings of the given extensions to choose filter labels.
    /// </summary>
    public const string EXTENSION_FILE_TXT = "txt";
    public const string EXTENSION_FILE_XML = "xml";
    public const string EXTENSION_FILE_WORD = "docx";
    public const string EXTENSION_FILE_EXCEL = "xlsx";

    /// <summary>
    /// Creates the folder and an empty file only when they are missing. An existing file is left
    /// untouched; a bare file name has no folder to create.
    /// </summary>
    public static void CheckExistsFile(string pathFile)
    {
        var directoryFile = Path.GetDirectoryName(pathFile);
        if (!string.IsNullOrEmpty(directoryFile) && !Directory.Exists(directoryFile))
        {
            Directory.CreateDirectory(directoryFile);
        }
        if (!File.Exists(pathFile))
        {
            File.Create(pathFile).Close();
        }
    }

    /// <summary>
    /// Сохранить в файл 
    /// </summary>
    /// <param name="fileName">Имя файла</param>
    /// <param name="extensionFile">Расширение файла</param>
    /// <returns>Возвращает путь к выбранному файлу или null</returns>
    public static async Task<string?> ShowSaveDialogWindow(string fileName,params string[] extensionFile)
    {
        // Only a classic desktop lifetime exposes MainWindow; otherwise topLevel stays null and
        // the method returns null.
        var mainWindow = (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
        TopLevel? topLevel = null;

        if (mainWindow is not null)
        {
            topLevel = TopLevel.GetTopLevel(mainWindow);
        }

        if (topLevel == null)
        {
            return null;
        }

        // One filter is built per extension, in order. For example, ("xlsx", "csv") gives "Таблица
        // Excel (*.xlsx)" and "CSV - данные (*.csv)".
        FilePickerFileType[] types = new FilePickerFileType[extensionFile.Length];
        for (int t = 0; t < extensionFile.Length; t++)
        {
            var name = "";
            // Contains is used rather than equality, so any entry containing "xlsx" gets the Excel
            // label, and Excel wins over Word.
            if (extensionFile[t].Contains(EXTENSION_FILE_EXCEL))
            {
                name = $"Таблица Excel (*.xlsx)";
            }
            else if (extensionFile[t].Contains(EXTENSION_FILE_WORD))
            {
                name = $"Документ Word (*.docx)";
            }
            else
            {
                name = $"{extensionFile[t].ToUpper()} - данные (*.{extensionFile[t]})";
            }

            types[t] = new FilePickerFileType(name)
            {
                Patterns = new[] { $"*.{extensionFile[t]}" }
            };
        }

        // The picker returns null when the user cancels.
        var file = await topLevel.StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions()
        {
            Title = "Сохранить",
            FileTypeChoices = types,
            SuggestedFileName = fileName,
        });

        if (file is null)
        {
            return null;
        }

        // Turns the picker's URI into a plain file-system path.
        return file.Path.LocalPath;
    }

    public static async Task<FileStream?> OpenFileAsync(FileMode fileMode,string? fileName,params string[] extensionFile)
    {
        // A cancelled dialog returns null before the file system is touched.
        var filePath = await ShowOpenFileDialogWindow("", extensionFile);
        if (filePath == null) return null;

        return OpenFileStream(filePath, fileMode);
    }

    public static FileStream? OpenFileStream(string path, FileMode fileMode)
    {
        // Only Create and CreateNew make missing folders; other modes expect the folder to exist.
        if (fileMode == FileMode.Create || fileMode == FileMode.CreateNew)
        {
            var pathFolder = Path.GetDirectoryName(path);
            // GetDirectoryName gives null for a root path, which returns null here. A bare file
            // name gives "" and needs no folder.
            if (pathFolder == null) return null;
            if (pathFolder != "" && !Directory.Exists(pathFolder))
            {
                Directory.CreateDirectory(pathFolder);
            }
        }



        FileStream? fs = null;
        try
        {
            fs = new FileStream(path, fileMode);
        }
        catch (Exception ex)
        {
            // Only a message about the file being in use is shown to the user. Every failure
            // leaves fs null.
            if(ex.Message.Contains("The process cannot access"))
            {
                BaseMessages.ShowErrorFileFileNotAvailable(Path.GetFileName(path));
            }
        }

        return fs;
    }

    #region Определения функций
#pragma warning disable CS8620
    #region Открытие файлов - DialogWindowOpenFiles
    public static Task<string[]> ShowOpenFilesDialogWindow(params string[] extensionFile)
    {
        // The public overload always allows multiple selection.
        return ShowOpenFilesDialogWindow(true, extensionFile);
    }

    private static async Task<string[]?> ShowOpenFilesDialogWindow(bool AllowMultiple, params string[] extensionFile)
    {
        var mainWindow = (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
        TopLevel? topLevel = null;

        if (mainWindow is not null)
        {
            topLevel = TopLevel.GetTopLevel(mainWindow);
        }

        if (topLevel == null)
        {
            return null;
        }

        FilePickerFileType[] types = new FilePickerFileType[extensionFile.Length];
        for (int t = 0; t < extensionFile.Length; t++)
        {
            var name = "";
            // "*" produces the pattern "*.*" under the label "Все файлы".
            if (extensionFile[t] == "*")
            {
                name = "Все файлы";
            }
            else
            {
                name = GetNameExtension(extensionFile[t]);
            }

            types[t] = new FilePickerFileType(name)
            {
                Patterns = new[] { $"*.{extensionFile[t]}" }
            };
        }

        var file = await topLevel.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions()
        {
            Title = "Открыть",
            FileTypeFilter = types,
            AllowMultiple = AllowMultiple,
        });


        // A cancelled picker or an empty selection returns null.
        if (file is null || file.Count == 0)
        {
            return null;
        }

        string[] paths = new string[file.Count];
        for (int t = 0; t < file.Count; t++)
        {
            paths[t] = file[t].Path.LocalPath;
        }

        return paths;
    }
    #endregion

    /// <summary>
    /// Получить имя расширения
    /// </summary>
    /// <param name="extension">Расширение файла</param>
    /// <returns>Имя расширения</returns>
    private static string GetNameExtension(string extension)
    {
        // Checks run in the order Excel, Word, text. Unlike the save dialog, txt gets its own
        // label here.
        if (extension.Contains(EXTENSION_FILE_EXCEL))
        {
            return $"Таблица Excel (*.xlsx)";
        }
        else if (extension.Contains(EXTENSION_FILE_WORD))
        {
            return $"Документ Word (*.docx)";
        }
        else if (extension.Contains(EXTENSION_FILE_TXT))
        {
            return $"Текстовый файл (*.txt)";
        }

        return $"{extension.ToUpper()} - данные (*.{extension})";
    }

    /// <summary>
    /// Окно выбора файла для открытия
    /// </summary>
    /// <param name="fileName">Полное имя файла</param>
    /// <param name="extensionFile">Список расширений файла</param>
    /// <returns>Путь к выбранному файлу или null</returns>
    public static async Task<string?> ShowOpenFileDialogWindow(string fileName,params string[] extensionFile)
    {
        // Multiple selection stays enabled, but only the first chosen path is returned.
        var files=await ShowOpenFilesDialogWindow(true,extensionFile);

        if (files == null || files.Length==0) { return null; }

        return files[0];
    }


#pragma warning restore CS8620
    #endregion
}
