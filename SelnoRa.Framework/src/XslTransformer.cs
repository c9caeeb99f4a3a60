using System.IO;
using System.Xml;
using System.Xml.Xsl;

namespace SelnoRa.Framework
{
    public static class XslTransformer
    {
        // Writes doc transformed by the style sheet to outputPath; with no output path given, to a
        // temporary file whose path is handed back.
        public static void Transform(XmlDocument doc, string xslPath, ref string outputPath)
        {
            XslCompiledTransform xslt = new XslCompiledTransform();
            xslt.Load(xslPath);
            if (string.IsNullOrEmpty(outputPath))
                outputPath = Path.GetTempFileName();
            using (XmlWriter writer = XmlWriter.Create(outputPath, xslt.OutputSettings))
                xslt.Transform(doc, writer);
        }
    }
}
