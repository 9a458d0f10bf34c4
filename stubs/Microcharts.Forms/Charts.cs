// Stand-in for the Microcharts package: the charts and entries the app builds, with their settings. A
// chart holds its entries and settings; nothing draws it.
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;

namespace Microcharts
{
    public enum LineMode
    {
        None,
        Spline,
        Straight,
    }

    public enum PointMode
    {
        None,
        Circle,
        Square,
    }

    public enum Orientation
    {
        Horizontal,
        Vertical,
    }

    public enum LabelMode
    {
        None,
        LeftAndRight,
        RightOnly,
    }

    public enum GraphPosition
    {
        AutoFill,
        Center,
    }

    /// <summary>
    /// One value of a chart, with its label and colours.
    /// </summary>
    public class ChartEntry
    {
        public ChartEntry(float value)
        {
            Value = value;
        }

        public float Value { get; }

        public string Label { get; set; }

        public string ValueLabel { get; set; }

        public SKColor Color { get; set; } = SKColors.Black;

        public SKColor TextColor { get; set; } = SKColors.Gray;

        public SKColor ValueLabelColor { get; set; } = SKColors.Black;
    }

    public abstract class Chart
    {
        private IEnumerable<ChartEntry> _entries = Enumerable.Empty<ChartEntry>();

        public IEnumerable<ChartEntry> Entries
        {
            get => _entries;
            set => _entries = value ?? Enumerable.Empty<ChartEntry>();
        }

        public bool IsAnimated { get; set; } = true;

        public float LabelTextSize { get; set; } = 16;

        public SKColor LabelColor { get; set; } = SKColors.Gray;
    }

    public class LineChart : Chart
    {
        public LineMode LineMode { get; set; } = LineMode.Spline;

        public float LineSize { get; set; } = 3;

        public PointMode PointMode { get; set; } = PointMode.Circle;

        public Orientation LabelOrientation { get; set; } = Orientation.Vertical;

        public Orientation ValueLabelOrientation { get; set; } = Orientation.Vertical;
    }

    public class PieChart : Chart
    {
        public LabelMode LabelMode { get; set; } = LabelMode.LeftAndRight;

        public GraphPosition GraphPosition { get; set; } = GraphPosition.AutoFill;
    }
}
