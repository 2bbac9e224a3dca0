using Xamarin.Forms;

namespace Bradelin.Mobile.Core.UI.Controls
{
    public class EntryMoveNextControl : Entry
    {
        public static readonly BindableProperty IsBorderlessProperty = BindableProperty.Create(nameof(IsBorderless),
            typeof(bool),
            typeof(EntryMoveNextControl),
            false);

        public bool IsBorderless
        {
            get => (bool)GetValue(IsBorderlessProperty);
            set => SetValue(IsBorderlessProperty, value);
        }

        /// <summary>
        /// The entry that gets the focus when this one is completed (return key).
        /// </summary>
        public Entry NextEntry { get; set; }

        public EntryMoveNextControl()
        {
            Completed += (sender, e) => NextEntry?.Focus();
        }
    }
}
