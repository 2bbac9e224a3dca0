/*
 * Single-method contract for showing a given EntryPopup instance.
 */
namespace Bradelin.Mobile.Core.UI.Controls.ModalBox
{
    public interface IEntryPopupLoader
    {
        void ShowPopup(EntryPopup reference);
    }
}
