// Stands in for ComponentOne's gauge library (C1.Win.C1Gauge), a commercial WinForms control set no
// package registry serves. Only what Gauges/SensorGaugeTag.cs uses is here: the parts of a radial
// gauge hold their values; nothing is drawn.
using System.Windows.Forms;

namespace C1.Win.C1Gauge
{
    /// <summary>The control that holds the gauges.</summary>
    public class C1Gauge : Control
    {
    }

    /// <summary>A coloured band along a gauge's scale.</summary>
    public class C1GaugeRange
    {
    }

    /// <summary>A round gauge with a pointer at Value.</summary>
    public class C1RadialGauge
    {
        public string Name { get; set; } = "";
        public double Value { get; set; }
    }

    /// <summary>A text placed along the scale (Location) and off it (OrthogonalOffset).</summary>
    public class C1GaugeSingleLabel
    {
        public double Location { get; set; }
        public double OrthogonalOffset { get; set; }
    }

    /// <summary>A box on the gauge face, placed by its centre as a fraction of the face.</summary>
    public class C1GaugeRectangle
    {
        public double CenterPointX { get; set; }
        public double CenterPointY { get; set; }
    }
}
