// Stand-in for Syncfusion.SfChart.XForms: the chart types and the bindable properties the app's XAML
// sets. Nothing draws a chart here; the text-mode platform prints each series' points.
using System.Collections;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public class ChartDataPoint
    {
        public ChartDataPoint(object xValue, double yValue)
        {
            XValue = xValue;
            YValue = yValue;
        }

        public object XValue { get; }

        public double YValue { get; }
    }

    public class ChartAxis : Element
    {
    }

    public class CategoryAxis : ChartAxis
    {
    }

    public class NumericalAxis : ChartAxis
    {
    }

    public abstract class ChartSeries : Element
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ChartSeries));

        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(ChartSeries), Color.Default);

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public string Label { get; set; }

        public bool IsVisibleOnLegend { get; set; } = true;

        public bool EnableAnimation { get; set; }

        public double CornerRadius { get; set; }
    }

    public class ColumnSeries : ChartSeries
    {
    }

    public class StackingColumnSeries : ChartSeries
    {
    }

    public enum LegendPlacement
    {
        Top,
        Bottom,
        Left,
        Right
    }

    public class ChartLegendLabelStyle : Element
    {
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(ChartLegendLabelStyle), Color.Default);

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public Thickness Margin { get; set; }

        public Font Font { get; set; }
    }

    public class ChartLegend : Element
    {
        ChartLegendLabelStyle _labelStyle;

        public LegendPlacement DockPosition { get; set; }

        public ChartLegendLabelStyle LabelStyle
        {
            get => _labelStyle;
            set
            {
                _labelStyle = value;
                value.Parent = this;
            }
        }
    }

    public class SfChart : View
    {
        ChartAxis _primaryAxis;
        ChartAxis _secondaryAxis;
        ChartLegend _legend;

        public SfChart()
        {
            Series.CollectionChanged += (s, e) =>
            {
                foreach (Element series in e.NewItems ?? new ArrayList())
                {
                    series.Parent = this;
                }
            };
        }

        public ObservableCollection<ChartSeries> Series { get; } = new ObservableCollection<ChartSeries>();

        public bool SideBySideSeriesPlacement { get; set; } = true;

        public ChartAxis PrimaryAxis
        {
            get => _primaryAxis;
            set => _primaryAxis = Adopt(value);
        }

        public ChartAxis SecondaryAxis
        {
            get => _secondaryAxis;
            set => _secondaryAxis = Adopt(value);
        }

        public ChartLegend Legend
        {
            get => _legend;
            set => _legend = Adopt(value);
        }

        T Adopt<T>(T element) where T : Element
        {
            element.Parent = this;
            return element;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var series in Series)
            {
                SetInheritedBindingContext(series, BindingContext);
            }
        }
    }
}
