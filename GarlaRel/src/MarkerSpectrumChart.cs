/*
 * Holds the observable state of one marker on a spectrum chart, such as its name, position,
 * reading, colour and marker type. The toolkit generates a change-notifying property from each
 * attributed field, and Title is recomputed whenever Value, Name or ValueX changes.
 */
using Avalonia.Media;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using SolriTra;
using SyvaRa;
using System.Diagnostics.CodeAnalysis;

namespace GarlaRel
{
    public partial class MarkerSpectrumChart : ObservableObject
    {

        [ObservableProperty]
        bool isVisible = true;

        /// <summary>
        /// Value also decides Title's form: with Name "M1", ValueX "100" and Value "-20", Title is
        /// "M1: 100 -20"; with Value empty it is just "M1".
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(Title))]
        string value = "";

        [ObservableProperty]
        bool isTrackingMaximum = false;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(Title))]
        string name = "";

        [ObservableProperty]
        double position;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(Title))]
        string valueX = "";

        /// <summary>
        /// Shown on the marker line: the name, then the reading when there is one.
        /// </summary>
        public string Title => Value == "" ? Name : $"{Name}: {ValueX} {Value}";

        [ObservableProperty]
        int selectedIndexUnitFrequency;

        [ObservableProperty]
        double positionMaximumLeft;

        [ObservableProperty]
        double positionMaximumRight;

        [ObservableProperty]
        double label = 0;

        [ObservableProperty]
        Color color;

        /// <summary>
        /// A plain public field, so writes to it raise no change notification, unlike the generated
        /// properties.
        /// </summary>
        public double ValueDouble = 0;

        [ObservableProperty]
        TypeSpectrumMarker typeMarker = TypeSpectrumMarker.Normal;

        [ObservableProperty]
        bool allowMoved = false;

        [ObservableProperty]
        MarkerSpectrumChart? parentForDelta = null;
        public MarkerSpectrumChart() 
        {
            // Each new marker takes its colour from RandomColors.GetNextColor when it is
            // constructed.
            Color = RandomColors.GetNextColor();
        }
    }
}
