using Xamarin.Forms;

namespace Bradelin.Mobile.Core.UI.Controls.ModalBox
{
    /// <summary>
    /// A popup that asks for one value.
    /// </summary>
    public class EntryPopup : ContentView
    {
        public EntryPopup()
        {
            Content = ValueEntry;
        }

        public Entry ValueEntry { get; } = new Entry();
    }
}
