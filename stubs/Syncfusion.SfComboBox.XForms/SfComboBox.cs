// Stand-in for Syncfusion.SfComboBox.XForms: a combo box whose SelectedIndex and SelectedItem are
// kept in step, both two-way. The text-mode platform lists its choices and picks one by index.
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.ComboBox
{
    public enum MultiSelectMode
    {
        None,
        Token,
        Delimiter
    }

    public class SfComboBox : View
    {
        public static readonly BindableProperty DataSourceProperty =
            BindableProperty.Create(nameof(DataSource), typeof(IEnumerable), typeof(SfComboBox), propertyChanged: OnItemsChanged);

        public static readonly BindableProperty ComboBoxSourceProperty =
            BindableProperty.Create(nameof(ComboBoxSource), typeof(IEnumerable), typeof(SfComboBox), propertyChanged: OnItemsChanged);

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfComboBox), -1, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfComboBox)b).FollowIndex());

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfComboBox), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfComboBox)b).FollowItem());

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfComboBox), Color.Default);

        public IEnumerable DataSource
        {
            get => (IEnumerable)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        public IEnumerable ComboBoxSource
        {
            get => (IEnumerable)GetValue(ComboBoxSourceProperty);
            set => SetValue(ComboBoxSourceProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public string DisplayMemberPath { get; set; }

        public MultiSelectMode MultiSelectMode { get; set; }

        /// <summary>The choices: DataSource, else ComboBoxSource.</summary>
        public object[] Items => (DataSource ?? ComboBoxSource)?.Cast<object>().ToArray() ?? new object[0];

        /// <summary>The text shown for a choice: its DisplayMemberPath property, else the choice itself.</summary>
        public string DisplayText(object item) =>
            string.IsNullOrEmpty(DisplayMemberPath) ? item?.ToString() : item?.GetType().GetProperty(DisplayMemberPath)?.GetValue(item)?.ToString();

        // Index and item follow each other, each set only when it differs: a change that a binding
        // turns back is then not queued again while it is being set.
        void FollowIndex()
        {
            var item = SelectedIndex >= 0 && SelectedIndex < Items.Length ? Items[SelectedIndex] : null;
            if (!Equals(item, SelectedItem))
                SelectedItem = item;
        }

        void FollowItem()
        {
            var index = System.Array.IndexOf(Items, SelectedItem);
            if (index != SelectedIndex)
                SelectedIndex = index;
        }

        static void OnItemsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var comboBox = (SfComboBox)bindable;
            if (comboBox.SelectedItem != null)
                comboBox.FollowItem();
            else
                comboBox.FollowIndex();
        }
    }
}
