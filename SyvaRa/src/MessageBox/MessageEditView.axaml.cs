/*
 * Code-behind that loads the markup of the panel ShowEditInfo shows.
 */
using Avalonia.Controls;

namespace SyvaRa.MessageBox;

public partial class MessageEditView : UserControl{

 public MessageEditView() {
  InitializeComponent();
 }
}
