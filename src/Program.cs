/*
 * Converts the web page whose URL is the first command-line argument into a Letter-size portrait
 * PDF with the HiQPdf converter, and saves it under a Doctos_Digitales folder in the user profile.
 * Each failure is printed to the console and appended to PDFdll.log. The inner handler covers
 * folder creation, deleting the old file, reading the argument and the conversion, while the outer
 * one covers converter setup.
 */
using System;
using System.IO;
using HiQPdf;   // libreria para conversion de URL->Pdf

namespace PDFdll
{
    class Program
    {
        static void Main(string[] args)
        {
            string fileLog;
            // Starts empty so that a failure before the argument is read logs a blank URL.
            string vUrl = "";
            // The log goes in the current working directory, not next to the executable, and paths
            // are joined with Windows backslashes.
            fileLog = Directory.GetCurrentDirectory() + "\\"+"PDFdll.log";

            try
            {
                // GENERACION DE PDF

                Console.WriteLine("Start working.");

                HtmlToPdf htmlToPdfConverter = new HtmlToPdf();

                // Ajustes de la conversion

                htmlToPdfConverter.SerialNumber = "YOUR-HIQPDF-SERIAL-NUMBER";

                htmlToPdfConverter.BrowserZoom = 80;
                htmlToPdfConverter.BrowserWidth = 600;
                htmlToPdfConverter.HtmlLoadedTimeout = 120;
                htmlToPdfConverter.WaitBeforeConvert = 2;

                htmlToPdfConverter.Document.PageSize = PdfPageSize.Letter;
                htmlToPdfConverter.Document.PageOrientation = PdfPageOrientation.Portrait;
                htmlToPdfConverter.Document.ImagesCompression = 60;
                htmlToPdfConverter.Document.Margins = new PdfMargins(50, 50, 17, 17);
                htmlToPdfConverter.Document.DestX = 0;
                htmlToPdfConverter.Document.DestY = 0;
                htmlToPdfConverter.Document.DestWidth = 0;
                htmlToPdfConverter.Document.DestHeight = 0;
                htmlToPdfConverter.Document.FitPageWidth = false;
                htmlToPdfConverter.Document.ForceFitPageWidth = false;
                htmlToPdfConverter.Document.ResizePageWidth = true;
                htmlToPdfConverter.Document.FitPageHeight = false;
                htmlToPdfConverter.Document.PostCardMode = false;

                string pdfFilePath = null;

                try
                {
                    // Crea el directorio de salida en el caso de que no exista

                    string dir = System.Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)+"\\Doctos_Digitales";
                    // The folder must exist before the delete below, which throws for a missing
                    // directory but not for a missing file.
                    if (!System.IO.Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }                    

                    // Convert the HTML page given by an URL to a PDF file

                    // Every run writes to this same fixed name; an earlier run's file is deleted first, so a
                    // failed conversion, with no argument too, leaves no stale PDF.
                    pdfFilePath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)+"\\Doctos_Digitales\\DocFmtoAmigTemp.pdf";
                    File.Delete(pdfFilePath);
                    // With no arguments this throws IndexOutOfRangeException, which the handler
                    // below catches and logs with an empty URL.
                    vUrl = args[0];

                    htmlToPdfConverter.ConvertUrlToFile(vUrl, pdfFilePath);
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(string.Format("Conversion failed. {0}", ex.Message));

                    // AppendText creates the log on first use and appends after that, so entries
                    // from every run pile up in one file.
                    using (StreamWriter writer = File.AppendText(fileLog))
                    {
                        writer.WriteLine("-> Conversion failed. " + ex.Message + "    |   " + vUrl + Environment.NewLine);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when converter construction or setup fails, or when writing the inner
                // log entry itself throws.
                System.Console.WriteLine("failed: " + ex.Message);

                using (StreamWriter writer = File.AppendText(fileLog))
                {
                    writer.WriteLine("-> failed: " + ex.Message + "    |   " + vUrl + Environment.NewLine);
                }
            }
        }
    }
}
