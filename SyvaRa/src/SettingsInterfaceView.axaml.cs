/*
 * Code-behind that builds a settings user control from its AXAML markup.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;


namespace SyvaRa
{
	public partial class SettingsInterfaceView : UserControl
	{
		public SettingsInterfaceView()
		{
			// Must run in the constructor so markup-defined child controls exist.
			InitializeComponent();
		}
	}
}
