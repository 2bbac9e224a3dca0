// Stand-in for Syncfusion.ListView.XForms.SfListView: one row per item of ItemsSource, made by ItemTemplate
// (a BindableLayout), so each row is a real child on the screen. A Grid with a row per item, since callers
// set Grid properties such as RowSpacing on it.
using System.Collections;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum SelectionMode
    {
        None,
        Single,
        Multiple
    }

    public class SfListView : Grid
    {
        /// <summary>
        /// A child view goes in the row equal to its index among the children, so the first item
        /// lands in row 0 and the third in row 2.
        /// </summary>
        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            if (child is View view)
                SetRow(view, Children.IndexOf(view));
        }

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView),
            propertyChanged: (b, o, n) => BindableLayout.SetItemsSource(b, (IEnumerable)n));

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
            nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView),
            propertyChanged: (b, o, n) => BindableLayout.SetItemTemplate(b, (DataTemplate)n));

        /// <summary>
        /// ItemSize and the selection, scrolling and scroll bar settings below are only stored and
        /// nothing here reads them, whereas SfListView sizes, selects and scrolls its rows.
        /// </summary>
        public static readonly BindableProperty ItemSizeProperty = BindableProperty.Create(
            nameof(ItemSize), typeof(double), typeof(SfListView), 40d);

        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(
            nameof(SelectionMode), typeof(SelectionMode), typeof(SfListView), SelectionMode.Single);

        public static readonly BindableProperty IsScrollingEnabledProperty = BindableProperty.Create(
            nameof(IsScrollingEnabled), typeof(bool), typeof(SfListView), true);

        public static readonly BindableProperty IsScrollBarVisibleProperty = BindableProperty.Create(
            nameof(IsScrollBarVisible), typeof(bool), typeof(SfListView), true);

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public double ItemSize
        {
            get => (double)GetValue(ItemSizeProperty);
            set => SetValue(ItemSizeProperty, value);
        }

        public SelectionMode SelectionMode
        {
            get => (SelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        public bool IsScrollingEnabled
        {
            get => (bool)GetValue(IsScrollingEnabledProperty);
            set => SetValue(IsScrollingEnabledProperty, value);
        }

        public bool IsScrollBarVisible
        {
            get => (bool)GetValue(IsScrollBarVisibleProperty);
            set => SetValue(IsScrollBarVisibleProperty, value);
        }
    }
}
