// Stand-in for Syncfusion.Buttons.XForms (ToggleButton, SfCheckBox): shows its Text in a Label and toggles
// IsChecked when tapped.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public enum LineBreakMode
    {
        NoWrap,
        WordWrap
    }

    public class StateChangedEventArgs : EventArgs
    {
        public bool? IsChecked { get; internal set; }
    }

    public class ToggleButton : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text), typeof(string), typeof(ToggleButton),
            propertyChanged: (b, o, n) => ((ToggleButton)b).label.Text = (string)n);

        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(
            nameof(IsChecked), typeof(bool?), typeof(ToggleButton), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((ToggleButton)b).StateChanged?.Invoke(b, new StateChangedEventArgs { IsChecked = (bool?)n }));

        public static readonly BindableProperty LineBreakModeProperty = BindableProperty.Create(
            nameof(LineBreakMode), typeof(LineBreakMode), typeof(ToggleButton), LineBreakMode.NoWrap,
            propertyChanged: (b, o, n) => ((ToggleButton)b).label.LineBreakMode = (Xamarin.Forms.LineBreakMode)(int)(LineBreakMode)n);

        readonly Label label = new Label { LineBreakMode = Xamarin.Forms.LineBreakMode.NoWrap };

        public ToggleButton()
        {
            Content = label;
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => IsChecked = IsChecked != true;
            GestureRecognizers.Add(tap);
        }

        public event EventHandler<StateChangedEventArgs> StateChanged;

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public bool? IsChecked
        {
            get => (bool?)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public LineBreakMode LineBreakMode
        {
            get => (LineBreakMode)GetValue(LineBreakModeProperty);
            set => SetValue(LineBreakModeProperty, value);
        }
    }

    /// <summary>
    /// Adds nothing to ToggleButton in this stub, whereas Syncfusion's SfCheckBox has properties of
    /// its own, such as IsThreeState.
    /// </summary>
    public class SfCheckBox : ToggleButton { }
}
