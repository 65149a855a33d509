/*
 * Stand-in for sharpPDF: a document of pages, each holding JPEG images, written as a real PDF
 * (one DCTDecode image XObject per image, drawn at its place and size, in points).
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace sharpPDF
{
    public class pdfDocument
    {
        readonly string _title;
        readonly string _author;
        readonly List<pdfPage> _pages = new List<pdfPage>();

        public pdfDocument(string title, string author)
        {
            _title = title;
            _author = author;
        }

        public pdfPage addPage(int height, int width)
        {
            var page = new pdfPage(height, width);
            _pages.Add(page);
            return page;
        }

        public void createPDF(string outputFile)
        {
            using (var stream = new FileStream(outputFile, FileMode.Create))
                Write(stream);
        }

        void Write(Stream output)
        {
            var offsets = new List<long>();
            var body = new MemoryStream();
            int next = 3;
            var pageIds = new List<int>();
            var objects = new List<KeyValuePair<int, byte[]>>();

            foreach (pdfPage page in _pages)
            {
                int pageId = next++;
                int contentId = next++;
                pageIds.Add(pageId);
                var resources = new StringBuilder();
                var content = new StringBuilder();
                for (int i = 0; i < page.Images.Count; i++)
                {
                    pdfPage.Image image = page.Images[i];
                    int imageId = next++;
                    resources.Append("/Im" + i + " " + imageId + " 0 R ");
                    content.Append(string.Format(CultureInfo.InvariantCulture, "q {0} 0 0 {1} {2} {3} cm /Im{4} Do Q\n", image.Width, image.Height, image.X, image.Y, i));
                    var header = Encoding.ASCII.GetBytes(string.Format("<< /Type /XObject /Subtype /Image /Width {0} /Height {1} /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /DCTDecode /Length {2} >>\nstream\n", image.PixelWidth, image.PixelHeight, image.Jpeg.Length));
                    objects.Add(new KeyValuePair<int, byte[]>(imageId, Concat(header, image.Jpeg, Encoding.ASCII.GetBytes("\nendstream"))));
                }
                objects.Add(new KeyValuePair<int, byte[]>(pageId, Encoding.ASCII.GetBytes(string.Format(
                    "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {0} {1}] /Resources << /XObject << {2}>> >> /Contents {3} 0 R >>", page.width, page.height, resources, contentId))));
                byte[] stream = Encoding.ASCII.GetBytes(content.ToString());
                objects.Add(new KeyValuePair<int, byte[]>(contentId, Concat(Encoding.ASCII.GetBytes("<< /Length " + stream.Length + " >>\nstream\n"), stream, Encoding.ASCII.GetBytes("\nendstream"))));
            }
            var kids = new StringBuilder();
            foreach (int id in pageIds) kids.Append(id + " 0 R ");
            objects.Add(new KeyValuePair<int, byte[]>(1, Encoding.ASCII.GetBytes("<< /Type /Catalog /Pages 2 0 R >>")));
            objects.Add(new KeyValuePair<int, byte[]>(2, Encoding.ASCII.GetBytes("<< /Type /Pages /Kids [" + kids + "] /Count " + pageIds.Count + " >>")));
            int infoId = next++;
            objects.Add(new KeyValuePair<int, byte[]>(infoId, Encoding.ASCII.GetBytes("<< /Title (" + Escape(_title) + ") /Author (" + Escape(_author) + ") >>")));
            objects.Sort((a, b) => a.Key.CompareTo(b.Key));

            var writer = new BinaryWriter(output, Encoding.ASCII);
            writer.Write(Encoding.ASCII.GetBytes("%PDF-1.4\n"));
            var xref = new long[next];
            foreach (var obj in objects)
            {
                writer.Flush();
                xref[obj.Key] = output.Position;
                writer.Write(Encoding.ASCII.GetBytes(obj.Key + " 0 obj\n"));
                writer.Write(obj.Value);
                writer.Write(Encoding.ASCII.GetBytes("\nendobj\n"));
            }
            writer.Flush();
            long xrefStart = output.Position;
            var table = new StringBuilder("xref\n0 " + next + "\n0000000000 65535 f \n");
            for (int i = 1; i < next; i++) table.Append(xref[i].ToString("D10") + " 00000 n \n");
            table.Append("trailer\n<< /Size " + next + " /Root 1 0 R /Info " + infoId + " 0 R >>\nstartxref\n" + xrefStart + "\n%%EOF\n");
            writer.Write(Encoding.ASCII.GetBytes(table.ToString()));
            writer.Flush();
        }

        static string Escape(string s) => (s ?? "").Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");

        static byte[] Concat(params byte[][] parts)
        {
            var all = new MemoryStream();
            foreach (byte[] p in parts) all.Write(p, 0, p.Length);
            return all.ToArray();
        }
    }

    public class pdfPage
    {
        internal sealed class Image
        {
            public byte[] Jpeg;
            public int X, Y, Width, Height, PixelWidth, PixelHeight;
        }

        internal readonly List<Image> Images = new List<Image>();

        internal pdfPage(int height, int width)
        {
            this.height = height;
            this.width = width;
        }

        public int height { get; }
        public int width { get; }

        /// <summary>Places a JPEG with its lower-left corner at (X, Y) and the given size.</summary>
        public void addImage(byte[] newImgObject, int X, int Y, int height, int width)
        {
            int pixelWidth, pixelHeight;
            JpegSize(newImgObject, out pixelWidth, out pixelHeight);
            Images.Add(new Image { Jpeg = newImgObject, X = X, Y = Y, Width = width, Height = height, PixelWidth = pixelWidth, PixelHeight = pixelHeight });
        }

        /// <summary>Reads the size from the JPEG's start-of-frame marker.</summary>
        static void JpegSize(byte[] jpeg, out int width, out int height)
        {
            width = height = 0;
            int i = 2;
            while (i + 9 < jpeg.Length)
            {
                if (jpeg[i] != 0xFF) { i++; continue; }
                byte marker = jpeg[i + 1];
                int length = (jpeg[i + 2] << 8) | jpeg[i + 3];
                if (marker >= 0xC0 && marker <= 0xC3)
                {
                    height = (jpeg[i + 5] << 8) | jpeg[i + 6];
                    width = (jpeg[i + 7] << 8) | jpeg[i + 8];
                    return;
                }
                i += 2 + length;
            }
        }
    }
}
