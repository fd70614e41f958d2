// Stand-in for the Code7248.word_reader package, which the NuGet registry here does not serve:
// only TextExtractor(filePath) and ExtractText(), as MainWindow.ReadFileContentForUrls calls them.
// For .docx and .docm it hands on to DocumentFormat.OpenXml. No served package reads the binary
// Word 97 format (.doc), so for other files it is a plain stand-in: the runs of readable
// characters in the file's bytes, decoded as 8-bit and as UTF-16 text.
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Code7248.word_reader
{
    public class TextExtractor
    {
        private readonly string filePath;

        public TextExtractor(string filePath)
        {
            this.filePath = filePath;
        }

        public string ExtractText()
        {
            string extension = Path.GetExtension(filePath).ToLowerInvariant();
            if (extension == ".docx" || extension == ".docm")
            {
                using (WordprocessingDocument document = WordprocessingDocument.Open(filePath, false))
                {
                    Body body = document.MainDocumentPart?.Document?.Body;
                    if (body == null) { return ""; }
                    return String.Join(Environment.NewLine, body.Descendants<Paragraph>().Select(p => p.InnerText));
                }
            }

            byte[] bytes = File.ReadAllBytes(filePath);
            List<string> runs = new List<string>();
            runs.AddRange(ReadableRuns(Encoding.GetEncoding("ISO-8859-1").GetString(bytes)));
            runs.AddRange(ReadableRuns(Encoding.Unicode.GetString(bytes)));
            return String.Join(Environment.NewLine, runs);
        }

        /// <summary>
        /// Splits the text at unprintable characters and keeps the runs of four or more.
        /// </summary>
        private static IEnumerable<string> ReadableRuns(string text)
        {
            StringBuilder run = new StringBuilder();
            foreach (char c in text)
            {
                if (!Char.IsControl(c) && c != '\uFFFD')
                {
                    run.Append(c);
                    continue;
                }
                if (run.Length >= 4) { yield return run.ToString(); }
                run.Clear();
            }
            if (run.Length >= 4) { yield return run.ToString(); }
        }
    }
}
