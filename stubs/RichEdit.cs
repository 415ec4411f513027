// Stand-in for the DevExpress rich-text document server (DevExpress.XtraRichEdit); not the vendor's code: loads a .docx and writes its paragraph text as a plain one-page PDF.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace DevExpress.XtraRichEdit
{
	public enum DocumentFormat
	{
		OpenXml
	}

	public class RichEditDocumentServer : IDisposable
	{
		static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
		byte[] document;

		/// <summary>
		/// Only copies the stream and ignores format; DevExpress parses the document on load, while
		/// here a broken .docx fails only at export.
		/// </summary>
		public void LoadDocument(Stream stream, DocumentFormat format)
		{
			using (MemoryStream copy = new MemoryStream())
			{
				stream.CopyTo(copy);
				document = copy.ToArray();
			}
		}

		// One 12pt Helvetica line per w:p paragraph on an A4 page; text beyond the page is cut off.
		public void ExportToPdf(Stream output)
		{
			StringBuilder content = new StringBuilder("BT /F1 12 Tf 14 TL 56 786 Td\n");
			using (ZipArchive zip = new ZipArchive(new MemoryStream(document), ZipArchiveMode.Read))
			using (Stream xml = zip.GetEntry("word/document.xml").Open())
			{
				foreach (XElement paragraph in XDocument.Load(xml).Descendants(W + "p"))
				{
					string text = string.Concat(paragraph.Descendants(W + "t").Select(t => t.Value));
					content.Append('(').Append(Escape(text)).Append(") Tj T*\n");
				}
			}
			content.Append("ET");
			string[] objects =
			{
				"<< /Type /Catalog /Pages 2 0 R >>",
				"<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
				"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
				"<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
				"<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream"
			};
			// Every character is Latin-1, so string positions are byte offsets.
			StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
			List<int> offsets = new List<int>();
			for (int i = 0; i < objects.Length; i++)
			{
				offsets.Add(pdf.Length);
				pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
			}
			int xref = pdf.Length;
			pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
			foreach (int offset in offsets)
			{
				pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
			}
			pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
			byte[] bytes = Encoding.GetEncoding(28591).GetBytes(pdf.ToString());
			output.Write(bytes, 0, bytes.Length);
		}

		static string Escape(string text)
		{
			StringBuilder result = new StringBuilder();
			foreach (char c in text)
			{
				if (c == '\\' || c == '(' || c == ')')
				{
					result.Append('\\');
				}
				result.Append(c > 255 ? '?' : c);
			}
			return result.ToString();
		}

		/// <summary>
		/// Releases nothing, unlike the DevExpress server, which frees its document resources here.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
