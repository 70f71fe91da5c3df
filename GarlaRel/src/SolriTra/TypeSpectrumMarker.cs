/*
 * Defines two fixed spectrum marker kinds, each pairing an enum value with a bindable display
 * name, shared as static instances and an observable list.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;

namespace SolriTra;


public partial class TypeSpectrumMarker : ObservableObject
{
    public enum Types
    {
        Normal,
        Noise
    }

    public Types Type;
    [ObservableProperty]
    string _name;

    public static TypeSpectrumMarker Normal = new(Types.Normal, "Нормальный");
    public static TypeSpectrumMarker Noise = new(Types.Noise, "Шумовой");

    public static ObservableCollection<TypeSpectrumMarker> All = new(){Normal,Noise };
    
    /// <summary>
    /// Private, so the two static instances are the only markers that can be created.
    /// </summary>
    TypeSpectrumMarker(Types type,string name)
    {
        Type = type;
        Name = name;
    }
}
