using System;
using System.Collections.Generic;

namespace GarlaRel;

public static class ChartSpectrum
{
    /// <summary>
    /// Span is the visible X span; Data holds the samples, sample i lying at OffsetX + i·Period.
    /// </summary>
    public record NoiseMarkerArgs(double Position, double Period, double OffsetX, double Span, IList<double> Data);

    /// <summary>
    /// The mean of the samples within 1 % of the visible span on either side of the position (the
    /// marker hit tolerance of SpectrumChartView); the nearest sample when none lies that close.
    /// </summary>
    public static double GetValueNoiseMarker(NoiseMarkerArgs args)
    {
        var tolerance = args.Span * 0.01;
        var first = Math.Max(0, (int)Math.Ceiling((args.Position - tolerance - args.OffsetX) / args.Period));
        var last = Math.Min(args.Data.Count - 1, (int)Math.Floor((args.Position + tolerance - args.OffsetX) / args.Period));
        if (first > last)
        {
            first = last = Math.Clamp((int)Math.Round((args.Position - args.OffsetX) / args.Period), 0, args.Data.Count - 1);
        }

        double sum = 0;
        for (int index = first; index <= last; index++) sum += args.Data[index];
        return sum / (last - first + 1);
    }
}
