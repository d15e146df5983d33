// Stand-in for the HiQPdf library (not served here): only what Program.cs calls, printing with
// Debian's Chromium. With no valid serial number every PDF is an evaluation copy.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;

namespace HiQPdf
{
    public enum PdfPageSize { Letter }

    public enum PdfPageOrientation { Portrait }

    public class PdfMargins
    {
        public float Left, Right, Top, Bottom;   // points

        public PdfMargins(float left, float right, float top, float bottom)
        {
            Left = left; Right = right; Top = top; Bottom = bottom;
        }
    }

    public class PdfDocumentSettings
    {
        public PdfPageSize PageSize;
        public PdfPageOrientation PageOrientation;
        public PdfMargins Margins;
        // Kept, not used by Chromium's printing
        public int ImagesCompression;
        public float DestX, DestY, DestWidth, DestHeight;
        public bool FitPageWidth, ForceFitPageWidth, ResizePageWidth, FitPageHeight, PostCardMode;
    }

    public class HtmlToPdf
    {
        /// <summary>
        /// SerialNumber is never read in this stub, so every PDF it writes carries the evaluation
        /// banner, unlike HiQPdf, where a valid serial number removes the evaluation notice.
        /// </summary>
        public string SerialNumber;
        // HtmlLoadedTimeout and WaitBeforeConvert in seconds
        public int BrowserZoom, BrowserWidth, HtmlLoadedTimeout, WaitBeforeConvert;
        public readonly PdfDocumentSettings Document = new PdfDocumentSettings();

        public void ConvertUrlToFile(string url, string pdfFile)
        {
            // Throws on an unreachable URL or an HTTP error
            byte[] page = new WebClient().DownloadData(url);
            string temp = Path.Combine(Path.GetTempPath(), "HiQPdf-" + Guid.NewGuid());
            PdfMargins m = Document.Margins;
            byte[] head = Encoding.UTF8.GetBytes(string.Format("<base href=\"{0}\"><style>@page {{ size: {1} {2}; "
                + "margin: {3}pt {4}pt {5}pt {6}pt }} html {{ zoom: {7}% }}</style><div style=\"position: fixed; "
                + "top: 0; color: red\">Evaluation copy: no valid HiQPdf serial number.</div>", url,
                Document.PageSize, Document.PageOrientation, m.Top, m.Right, m.Bottom, m.Left, BrowserZoom));
            using (FileStream html = File.Create(temp + ".html"))
            {
                html.Write(head, 0, head.Length);
                html.Write(page, 0, page.Length);
            }

            ProcessStartInfo info = new ProcessStartInfo("/usr/bin/chromium", string.Format("--headless --no-sandbox "
                + "--disable-gpu --no-pdf-header-footer --log-level=3 --window-size={0},1000 --virtual-time-budget={1}"
                + " --print-to-pdf=\"{2}.pdf\" \"{2}.html\"", BrowserWidth, WaitBeforeConvert * 1000, temp));
            info.UseShellExecute = false;
            info.RedirectStandardOutput = info.RedirectStandardError = true;
            using (Process chromium = Process.Start(info))
            {
                chromium.BeginOutputReadLine();
                chromium.BeginErrorReadLine();
                if (!chromium.WaitForExit(HtmlLoadedTimeout * 1000))
                {
                    chromium.Kill();
                    throw new Exception("Chromium did not end within " + HtmlLoadedTimeout + " seconds.");
                }
            }
            File.Delete(temp + ".html");
            if (!File.Exists(temp + ".pdf"))
            {
                throw new Exception("Chromium wrote no PDF.");
            }
            File.Copy(temp + ".pdf", pdfFile, true);
            File.Delete(temp + ".pdf");
        }
    }
}
