using PdfSharpCore.Fonts;
using System;
using System.IO;

namespace Scada.Web.Plugins.ElasticReport
{
    /// <summary>
    /// Serves a font's TrueType files from /usr/share/fonts/truetype/ to the PDF rendering on Linux,
    /// the files that ElasticRepPdfBuilder checks; other fonts are left to the base resolver.
    /// <para>Предоставляет файлы шрифта для формирования PDF в Linux.</para>
    /// </summary>
    internal class PdfFontResolver : PdfSharpCore.Utils.FontResolver
    {
        private readonly string fontName;

        private PdfFontResolver(string fontName)
        {
            this.fontName = fontName;
        }

        /// <summary>
        /// Gets the file of the face: name.ttf, namebd.ttf, namebi.ttf or namei.ttf.
        /// </summary>
        private string GetFileName(bool isBold, bool isItalic)
        {
            return "/usr/share/fonts/truetype/" + fontName.ToLowerInvariant() +
                (isBold ? "b" : "") + (isBold && !isItalic ? "d" : "") + (isItalic ? "i" : "") + ".ttf";
        }

        public override FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            return familyName.Equals(fontName, StringComparison.OrdinalIgnoreCase) ?
                new FontResolverInfo(GetFileName(isBold, isItalic)) :
                base.ResolveTypeface(familyName, isBold, isItalic);
        }

        public override byte[] GetFont(string faceFileName)
        {
            return faceFileName.StartsWith("/usr/share/fonts/truetype/" + fontName.ToLowerInvariant(), StringComparison.Ordinal) ?
                File.ReadAllBytes(faceFileName) : base.GetFont(faceFileName);
        }

        /// <summary>
        /// Sets the resolver of the font for PDF rendering on Linux, once.
        /// </summary>
        public static void Register(string fontName)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix && !(GlobalFontSettings.FontResolver is PdfFontResolver))
                GlobalFontSettings.FontResolver = new PdfFontResolver(fontName);
        }
    }
}
