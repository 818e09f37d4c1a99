// Stand-in for Microcharts and Microcharts.Forms: chart data and the view that holds it (nothing is drawn).
using System.Collections.Generic;
using SkiaSharp;
using Xamarin.Forms;

namespace Microcharts
{
    /// <summary>
    /// Here Chart has no drawing members, and ChartView derives from View; in Microcharts.Forms,
    /// ChartView is an SKCanvasView that paints the chart.
    /// </summary>
    public abstract class Chart
    {
        public float Margin { get; set; }
        public float LabelTextSize { get; set; }
        public IEnumerable<ChartEntry> Entries { get; set; }
    }

    public class PieChart : Chart
    {
    }

    public class ChartEntry
    {
        public ChartEntry(float value) { Value = value; }
        public float Value { get; }
        public string Label { get; set; }
        public string ValueLabel { get; set; }
        public SKColor Color { get; set; }
        public SKColor TextColor { get; set; }
        public SKColor ValueLabelColor { get; set; }
    }
}

namespace Microcharts.Forms
{
    public class ChartView : View
    {
        public static readonly BindableProperty ChartProperty =
            BindableProperty.Create(nameof(Chart), typeof(Chart), typeof(ChartView), null);

        public Chart Chart
        {
            get => (Chart)GetValue(ChartProperty);
            set => SetValue(ChartProperty, value);
        }
    }
}
