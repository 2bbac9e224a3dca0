// Stand-in for Syncfusion.SfPdfViewer.XForms.SfPdfViewer: keeps the loaded document's bytes and counts its pages.
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Syncfusion.SfPdfViewer.XForms
{
    public enum PageViewMode
    {
        PageByPage
    }

    public class SfPdfViewer : View
    {
        public static readonly BindableProperty BookmarkNavigationEnabledProperty = BindableProperty.Create(
            nameof(BookmarkNavigationEnabled), typeof(bool), typeof(SfPdfViewer), true);

        public static readonly BindableProperty BookmarkPaneVisibleProperty = BindableProperty.Create(
            nameof(BookmarkPaneVisible), typeof(bool), typeof(SfPdfViewer), false);

        public static readonly BindableProperty IsTextSearchEnabledProperty = BindableProperty.Create(
            nameof(IsTextSearchEnabled), typeof(bool), typeof(SfPdfViewer), true);

        public static readonly BindableProperty PageViewModeProperty = BindableProperty.Create(
            nameof(PageViewMode), typeof(PageViewMode), typeof(SfPdfViewer), PageViewMode.PageByPage);

        // A page object: "/Type /Page", not the page tree's "/Type /Pages".
        static readonly Regex PageObject = new Regex(@"/Type\s*/Page(?![A-Za-z])");

        byte[] document;

        public bool BookmarkNavigationEnabled
        {
            get => (bool)GetValue(BookmarkNavigationEnabledProperty);
            set => SetValue(BookmarkNavigationEnabledProperty, value);
        }

        public bool BookmarkPaneVisible
        {
            get => (bool)GetValue(BookmarkPaneVisibleProperty);
            set => SetValue(BookmarkPaneVisibleProperty, value);
        }

        public bool IsTextSearchEnabled
        {
            get => (bool)GetValue(IsTextSearchEnabledProperty);
            set => SetValue(IsTextSearchEnabledProperty, value);
        }

        public PageViewMode PageViewMode
        {
            get => (PageViewMode)GetValue(PageViewModeProperty);
            set => SetValue(PageViewModeProperty, value);
        }

        public int PageCount { get; private set; }

        /// <summary>
        /// The stub only copies the bytes and counts page objects in the plain text; nothing is
        /// rendered. Pages stored in compressed object streams are not counted, whereas
        /// Syncfusion's viewer reads the real page tree.
        /// </summary>
        public void LoadDocument(Stream stream)
        {
            if (stream.CanSeek)
                stream.Position = 0;
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                document = copy.ToArray();
            }
            // Latin-1 keeps one character per byte, so binary streams do not disturb the search.
            PageCount = PageObject.Matches(Encoding.GetEncoding("ISO-8859-1").GetString(document)).Count;
            OnPropertyChanged(nameof(PageCount));
        }
    }
}
