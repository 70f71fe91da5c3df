/*
 * Saves and restores dock layouts and exports on-screen controls as image files, plus a chart's
 * data table as an Excel workbook. Each save method asks the main desktop window for a save-file
 * picker and returns quietly when there is no window or the user cancels. It then renders the
 * control through ExportControlImageBasic and encodes the result: SkiaSharp handles PNG and JPEG,
 * and Encode handles BMP and GIF. During rendering, the control's background is swapped for the
 * first visible background found among its ancestors, then put back.
 */
using System;
using System.Data;
using System.IO;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform.Storage;
using Eremex.AvaloniaUI.Controls.Docking;
using NPOI.XSSF.UserModel;
using SyvaRa.Extensions;
using SkiaSharp;
using SixLabors.ImageSharp.Formats.Bmp;
using SixLabors.ImageSharp.Formats.Gif;

namespace SyvaRa;

public static class SaveTools
{
    /// <summary>
    /// Shared picker choices for the image-only save dialogs; SaveChart builds its own list, which
    /// adds an xlsx entry.
    /// </summary>
    private static readonly FilePickerFileType[] ImageFileTypes =
    [
        new("Формат PNG (*.png)") { Patterns = ["*.png"] },
        new("Формат JPEG (*.jpg,*.jpeg)") { Patterns = ["*.jpg", "*.jpeg"] },
        new("Формат BMP (*.bmp)") { Patterns = ["*.bmp"] },
        new("Формат GIF (*.gif)") { Patterns = ["*.gif"] }
    ];

    /// <summary>
    /// FileMode.Create truncates any existing layout file before the dock manager writes to it.
    /// </summary>
    public static void SaveDock(DockManager dockManager, string path)
    {
        using var fs = new FileStream(path, FileMode.Create, FileAccess.Write);
        dockManager.SaveLayout(fs);
    }

    /// <summary>
    /// A missing file or an empty file leaves the current layout as it is, instead of passing
    /// nothing to RestoreLayout.
    /// </summary>
    public static void LoadDock(DockManager dockManager, string path)
    {
        if (!File.Exists(path))
        {
            return;
        }

        using var fs = File.OpenRead(path);
        if (fs.Length == 0)
        {
            return;
        }

        dockManager.RestoreLayout(fs);
    }

    public static async Task SaveChart(Control control, DataTable dataTable,
        int quality = 500)
    {
        // Only a classic desktop lifetime has a main window; under any other lifetime, topLevel
        // stays null and the method returns.
        var mainWindow = Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop
            ? desktop.MainWindow
            : null;
        TopLevel? topLevel = null;
        if (mainWindow is not null)
        {
            topLevel = TopLevel.GetTopLevel(mainWindow);
        }

        if (topLevel is null)
        {
            return;
        }

        var file = await topLevel.StorageProvider.SaveFilePickerAsync(
            new FilePickerSaveOptions
            {
                Title = "Сохранить",
                FileTypeChoices = new[]
                {
                    new FilePickerFileType("Формат PNG (*.png)")
                    {
                        Patterns = new[] { "*.png" }
                    },
                    new FilePickerFileType("Формат JPEG (*.jpg,*.jpeg)")
                    {
                        Patterns = new[] { "*.jpg", "*.jpeg" }
                    },
                    new FilePickerFileType("Формат BMP (*.bmp)")
                    {
                        Patterns = new[] { "*.bmp" }
                    },
                    new FilePickerFileType("Формат GIF (*.gif)")
                    {
                        Patterns = new[] { "*.gif" }
                    },
                    new FilePickerFileType("Таблица Excel (*.xlsx)")
                    {
                        Patterns = new[] { "*.xlsx" }
                    }
                }
            });
        if (file is null)
        {
            return;
        }

        var path = file.Path.LocalPath;
        // Lower-cased, so ".PNG" matches the same branch as ".png".
        var extension = Path.GetExtension(path).ToLowerInvariant();
        // The file is created and truncated before the format is known, so an extension matching
        // no branch below leaves an empty file.
        await using var fs = new FileStream(path, FileMode.Create);
        // Any extension containing "xlsx" takes the workbook path; everything else is treated as
        // an image.
        if (!extension.Contains("xlsx"))
        {
            using var bitm = SaveTools.ExportControlImageBasic(control);
            using var image = SKImage.FromBitmap(bitm);
            SKData? data = null;
            if (extension.Contains("png"))
            {
                data = image.Encode(SKEncodedImageFormat.Png, quality);
            }
            else if (extension.Contains("jpg") || extension.Contains("jpeg"))
            {
                data = image.Encode(SKEncodedImageFormat.Jpeg, quality);
            }
            else if (extension.Contains("bmp"))
            {
                data = Encode(image, SKEncodedImageFormat.Bmp, quality);
            }
            else if (extension.Contains("gif"))
            {
                data = Encode(image, SKEncodedImageFormat.Gif, quality);
            }

            // data is null when no branch matched, in which case nothing is written.
            data?.SaveTo(fs);
            data?.Dispose();
        }
        else
        {
            // A fresh workbook with one default sheet; ToSheet fills that sheet from the table,
            // and the workbook is written to the already-open stream.
            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet();
            dataTable.ToSheet(ref sheet);
            workbook.Write(fs, false);
        }
    }


    /// <summary>
    /// Works like the image half of SaveChart, but offers the shared image types and no suggested
    /// file name; the control is rendered before the file is opened.
    /// </summary>
    public static async Task SaveControl(Control control, string nameFile,
        int quality = 500)
    {
        var mainWindow = Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop
            ? desktop.MainWindow
            : null;
        TopLevel? topLevel = null;
        if (mainWindow is not null)
        {
            topLevel = TopLevel.GetTopLevel(mainWindow);
        }

        if (topLevel is null)
        {
            return;
        }

        var file = await topLevel.StorageProvider.SaveFilePickerAsync(
            new FilePickerSaveOptions
            {
                Title = "Сохранить",
                FileTypeChoices = ImageFileTypes
            });
        if (file is null)
        {
            return;
        }

        var path = file.Path.LocalPath;
        var extension = Path.GetExtension(path).ToLowerInvariant();
        // Rendering happens here, after the user has picked a file; cancelling the picker means
        // the control is never re-arranged.
        using var bit = ExportControlImageBasic(control);
        using var image = SKImage.FromBitmap(bit);
        await using (var fs = new FileStream(path, FileMode.Create))
        {
            SKData? data = null;
            if (extension.Contains("png"))
            {
                data = image.Encode(SKEncodedImageFormat.Png, quality);
            }
            else if (extension.Contains("jpg") || extension.Contains("jpeg"))
            {
                data = image.Encode(SKEncodedImageFormat.Jpeg, quality);
            }
            else if (extension.Contains("bmp"))
            {
                data = Encode(image, SKEncodedImageFormat.Bmp, quality);
            }
            else if (extension.Contains("gif"))
            {
                data = Encode(image, SKEncodedImageFormat.Gif, quality);
            }

            data?.SaveTo(fs);
            data?.Dispose();
        }
    }

    /// <summary>
    /// Does nothing for a null control. The format is found by searching the whole returned path,
    /// in any letter case, for ".png", ".jpg"/".jpeg", ".bmp" and ".gif", in that order, with the
    /// first hit winning.
    /// </summary>
    public static async Task ShowSaveControlDialogWindow(Control? control, string nameFile,
        int quality = 500)
    {
        if (control is not null)
        {
            var mainWindow = Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop
                ? desktop.MainWindow
                : null;
            // Both a missing window and a window with no top level lead to the early return below.
            var storageProvider = mainWindow is null ? null : TopLevel.GetTopLevel(mainWindow)?.StorageProvider;
            if (storageProvider is null)
            {
                return;
            }

            var file = await storageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
            {
                FileTypeChoices = ImageFileTypes,
                Title = "Сохранение",
                SuggestedFileName = nameFile
            });
            // A cancelled picker gives a null path, and the method then does nothing.
            var result = file is null ? null : file.Path.LocalPath;
            if (result is not null)
            {
                using var bit = ExportControlImageBasic(control);
                using var image = SKImage.FromBitmap(bit);

                await using var fs = new FileStream(result, FileMode.Create);

                // Unlike the other save methods, this one matches against the whole path, so a
                // folder named "x.png" makes a ".gif" file save as PNG.
                var lower = result.ToLowerInvariant();
                SKData? data = null;
                if (lower.Contains(".png"))
                {
                    data = image.Encode(SKEncodedImageFormat.Png, quality);
                }
                else if (lower.Contains(".jpg") || lower.Contains(".jpeg"))
                {
                    data = image.Encode(SKEncodedImageFormat.Jpeg, quality);
                }
                else if (lower.Contains(".bmp"))
                {
                    data = Encode(image, SKEncodedImageFormat.Bmp, quality);
                }
                else if (lower.Contains(".gif"))
                {
                    data = Encode(image, SKEncodedImageFormat.Gif, quality);
                }

                data?.SaveTo(fs);
                data?.Dispose();
            }
        }
    }

    /// <summary>
    /// SkiaSharp encodes PNG and JPEG only; BMP and GIF are encoded by ImageSharp from the PNG.
    /// </summary>
    private static SKData Encode(SKImage image, SKEncodedImageFormat format, int quality)
    {
        // PNG is used as the lossless hand-off format between SkiaSharp and ImageSharp.
        using var png = image.Encode(SKEncodedImageFormat.Png, quality);
        using var decoded = SixLabors.ImageSharp.Image.Load(png.ToArray());
        using var stream = new MemoryStream();
        // Any format other than GIF falls through to the BMP encoder.
        decoded.Save(stream, format == SKEncodedImageFormat.Gif ? new GifEncoder() : new BmpEncoder());
        // The encoded bytes are copied into SKData, so the memory stream can be disposed with the
        // method.
        return SKData.CreateCopy(stream.ToArray());
    }

    /// <summary>
    /// Renders the control at its desired size at 96 DPI, one pixel per device-independent unit,
    /// over its effective background, and returns a SkiaSharp bitmap. The control must be non-null
    /// and already measured, or the size is zero.
    /// </summary>
    public static SKBitmap ExportControlImageBasic(Control? control)
    {
        // Kept so the control can be arranged back where it was after rendering.
        var previousBounds = LayoutInformation.GetPreviousArrangeBounds(control) ?? new Rect(control.DesiredSize);
        // The original brush, which may be null, is saved so it can be put back after rendering.
        var background = control.GetBackground();
        // Gives transparent areas the colour actually visible behind the control. For any element
        // that is neither a Panel nor a TemplatedControl, SetBackground throws here, before
        // anything is rendered.
        control.SetBackground(control.GetBackgroundEffective());
        // Arranges the control at its desired size from the origin, so the bitmap is not offset by
        // its position in the parent.
        control.Arrange(new Rect(control.DesiredSize));
        // Fractional sizes are truncated; a width of 120.7 gives 120 pixels.
        var w = (int)control.Bounds.Width;
        var h = (int)control.Bounds.Height;


        var printSize = new PixelSize(w, h);
        var printDpi = new Vector(96, 96);
        using var rt = new RenderTargetBitmap(printSize, printDpi);
        rt.Render(control);
        // The saved brush goes back before re-arranging, so the swapped background is only seen by
        // the render target.
        control.SetBackground(background);
        // Restores the rectangle the control had before.
        control.Arrange(previousBounds);
        using var ms = new MemoryStream();
        // Avalonia saves as PNG, and SkiaSharp decodes that data back into a bitmap. This round
        // trip is how the pixels cross between the two libraries; the bitmap is a copy, so the
        // decoded image is released here.
        rt.Save(ms);
        using var image = SKImage.FromEncodedData(ms.ToArray());
        return SKBitmap.FromImage(image);
    }

    /// <summary>
    /// Only Panel and TemplatedControl expose a Background here; any other element reports null,
    /// which the lookup below treats as unset.
    /// </summary>
    private static IBrush? GetBackground(this StyledElement element)
    {
        if (element is Panel panel)
        {
            return panel.Background;
        }

        if (element is TemplatedControl templatedControl)
        {
            return templatedControl.Background;
        }

        return null;
    }

    /// <summary>
    /// Walks up the Parent chain to the first element with a set, visible background, and falls
    /// back to black at the root. An unset background, a fully transparent solid colour brush and
    /// an unsupported type all move on to the parent.
    /// </summary>
    private static IBrush GetBackgroundEffective(this StyledElement? element)
    {
        // Reached past the root of the Parent chain, so black is the last fallback.
        if (element is null)
        {
            return new SolidColorBrush(Colors.Black);
        }

        var background = element.GetBackground();
        // Example: for a transparent Grid inside a UserControl with a white brush, the Grid's
        // zero-alpha colour is skipped and the white brush is returned. Gradient and image brushes
        // are returned as found, even if they are transparent.
        return background is null or ISolidColorBrush { Color.A: 0 } ? GetBackgroundEffective(element.Parent) : background;
    }

    /// <summary>
    /// The counterpart to GetBackground, covering the same two element kinds.
    /// </summary>
    private static void SetBackground(this StyledElement element, IBrush background)
    {
        if (element is Panel panel)
        {
            panel.Background = background;
            return;
        }

        if (element is TemplatedControl templatedControl)
        {
            templatedControl.Background = background;
            return;
        }

        // Reached for any element type that GetBackground also cannot read.
        throw new NotSupportedException();
    }
}
