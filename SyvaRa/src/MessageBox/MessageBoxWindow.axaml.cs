/*
 * Static helpers build a MessageBoxSettings for an error, info, question or caller-supplied panel,
 * and each one routes through Show. Show creates a MessageBoxViewModel, gives it the settings,
 * points its Close at the window's Close, and awaits ShowTaskMainWindow. The panel overloads give
 * a panel whose margin is zero on all sides a default padding. After the dialog closes, they
 * detach the panel from its ContentControl host.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Platform;
using Eremex.AvaloniaUI.Controls.Common;
using SyvaRa.Events;

namespace SyvaRa.MessageBox;

 public partial class MessageBoxWindow : MxWindow {
  /// <summary>
  /// The result of Show is dropped, so the caller only waits for the single Ok button.
  /// </summary>
  public static async Task ShowError(string errorText) {
   await Show(new MessageBoxSettings {
    TypeDialogWindow = TypeMessageBox.Message,
    TypeImage        = TypeImageMessageBox.Error,
    Message          = errorText,
    TypeButtons      = TypeButtonsMessageBox.Ok
   });
  }

  /// <summary>
  /// Returns true only for Ok or Yes; the default button set is Ok and Cancel.
  /// </summary>
  public static async Task<bool> ShowInfo(string infoText, TypeButtonsMessageBox typeButtons = TypeButtonsMessageBox.OkCancel) {
   return await Show(new MessageBoxSettings {
    TypeDialogWindow = TypeMessageBox.Message,
    TypeImage        = TypeImageMessageBox.Info,
    Message          = infoText,
    TypeButtons      = typeButtons
   });
  }

  /// <summary>
  /// Yes gives true; No or closing the window gives false.
  /// </summary>
  public static async Task<bool> ShowQuestion(string questionText, string title = "") {
   return await Show(new MessageBoxSettings {
    TypeDialogWindow = TypeMessageBox.Message,
    TypeImage        = TypeImageMessageBox.Question,
    Message          = questionText,
    Title            = title,
    TypeButtons      = TypeButtonsMessageBox.YesNo
   });
  }

  public static async Task ShowEditInfo(MessageEditViewModel viewModel, string title,
    List<ButtonMessageBoxViewModel>     buttonsMessageBox
  ) {
   // The view is created here around the caller's view model, so the caller never holds the
   // control itself.
   var panel = new MessageEditView { DataContext = viewModel };

   //задаем отступы по умолчанию
   if (panel.Margin.Left == 0 && panel.Margin.Top == 0 && panel.Margin.Right == 0 && panel.Margin.Bottom == 0) {
    // The margin is replaced only when all four sides are zero; for example, Thickness(0, 0, 0, 5)
    // is kept as it is.
    panel.Margin = new Thickness(20, 16, 20, 10);
   }

   await Show(new MessageBoxSettings {
    TypeDialogWindow = TypeMessageBox.Panel,
    Panel            = panel,
    Title            = title,
    TypeButtons      = TypeButtonsMessageBox.Custom,
    Buttons          = buttonsMessageBox,
    CanResize        = false
   });

   // An Avalonia control can have only one parent, so clearing the host's Content frees the panel;
   // nothing happens if the parent is not a ContentControl.
   if (panel.Parent is ContentControl parent) {
    parent.Content = null;
   }
  }

  /// <summary>
  /// With Custom buttons the Boolean from Show is discarded here.
  /// </summary>
  public static async Task ShowPanel(Control panel, string title, List<ButtonMessageBoxViewModel> buttonsMessageBox, double? width = null, double? height = null, bool canReSize = true) {
   //задаем отступы по умолчанию
   if (panel.Margin.Left == 0 && panel.Margin.Top == 0 && panel.Margin.Right == 0 && panel.Margin.Bottom == 0) {
    panel.Margin = new Thickness(20, 16, 20, 10);
   }

   await Show(new MessageBoxSettings {
    TypeDialogWindow = TypeMessageBox.Panel,
    Panel            = panel,
    Title            = title,
    TypeButtons      = TypeButtonsMessageBox.Custom,
    Buttons          = buttonsMessageBox,
    PanelWidth       = width,
    PanelHeight      = height,
    CanResize        = canReSize
   });

   if (panel.Parent is ContentControl parent) {
    parent.Content = null;
   }
  }
  
  /// <summary>
  /// The same steps as the custom-button overload, but with a standard button set, and the result
  /// is returned after the panel is detached.
  /// </summary>
  public static async Task<bool> ShowPanel(Control panel, string title, TypeButtonsMessageBox typeButtonsMessageBox = TypeButtonsMessageBox.Ok, double? width = null, double? height = null, bool canReSize = true) {
   //задаем отступы по умолчанию
   if (panel.Margin.Left == 0 && panel.Margin.Top == 0 && panel.Margin.Right == 0 && panel.Margin.Bottom == 0) {
    panel.Margin = new Thickness(20, 16, 20, 10);
   }
   var result = await Show(new MessageBoxSettings {
    TypeDialogWindow = TypeMessageBox.Panel,
    Panel            = panel,
    Title            = title,
    TypeButtons      = typeButtonsMessageBox,
    PanelWidth       = width,
    PanelHeight      = height,
    CanResize        = canReSize
   });

   if (panel.Parent is ContentControl parent) {
    parent.Content = null;
   }

   return result;
  }

  public static async Task<bool> Show(MessageBoxSettings dialogWindowSettings) {
   // A new view model on each call, so separate dialogs share no state.
   var viewModel = new MessageBoxViewModel();
   viewModel.SetSetting(dialogWindowSettings);

   var messageBoxWindow = new MessageBoxWindow { DataContext = viewModel, CanResize = viewModel.CanResizeBox == true };
   // Assigned before showing so the view model can close this window when a button sets its
   // result.
   viewModel.Close = messageBoxWindow.Close;

   // Execution continues only after the window has closed, by which time Result holds the chosen
   // button.
   await messageBoxWindow.ShowTaskMainWindow();

   // Ok and Yes count as confirmation. Cancel, No and closing without a button give false.
   return viewModel.Result == TypeResultMessageBox.Ok || viewModel.Result == TypeResultMessageBox.Yes;
  }

  /// <summary>
  /// Defaults for a window built directly; the view model's bindings set resizing and sizing.
  /// </summary>
  public MessageBoxWindow() {
   // Runs first, so the values set below are applied on top of the loaded markup.
   InitializeComponent();
   WindowStartupLocation       = WindowStartupLocation.CenterOwner;
   CanResize                   = false;
  }
 }
