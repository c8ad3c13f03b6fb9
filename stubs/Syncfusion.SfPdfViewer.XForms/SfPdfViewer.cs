// Stand-in for Syncfusion's Xamarin PDF viewer, which no registry here serves: a renderer is not
// rebuilt, so it reads the document, counts its pages and holds the zoom it is given.
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Syncfusion.SfPdfViewer.XForms
{
    public class SfPdfViewer : View
    {
        public bool IsToolbarVisible { get; set; } = true;

        public double ZoomPercentage { get; set; } = 100;

        public double MaximumZoomPercentage { get; } = 400;

        public int PageCount { get; private set; }

        /// <summary>
        /// Counts the page objects ("/Type /Page", not "/Type /Pages") of the document read from
        /// the stream.
        /// </summary>
        public void LoadDocument(Stream stream)
        {
            using (var reader = new StreamReader(stream, Encoding.GetEncoding("ISO-8859-1")))
            {
                PageCount = Regex.Matches(reader.ReadToEnd(), @"/Type\s*/Page(?!s)").Count;
            }
        }
    }
}
