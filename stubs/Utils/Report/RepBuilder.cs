// Stand-in for the SCADA web station's report builder base: parameters, writing the report to a
// stream, a file or the HTTP response as an attachment.
using System.IO;
using System.Web;

namespace Utils.Report
{
    /// <summary>
    /// Generate sets the parameters, clears the response and sends the report as an attachment
    /// whose MIME type comes from fileName. Make with a file name creates or overwrites that file.
    /// </summary>
    public abstract class RepBuilder
    {
        public virtual string RepName
        {
            get
            {
                return "";
            }
        }

        public virtual string RepFormat
        {
            get
            {
                return "";
            }
        }

        public virtual string TemplateFileName
        {
            get
            {
                return "";
            }
        }

        public abstract void SetParams(params object[] repParams);

        public abstract void Make(Stream outStream, string templateDir);

        public void Make(string fileName, string templateDir)
        {
            using (FileStream outStream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                Make(outStream, templateDir);
            }
        }

        public void Generate(object[] repParams, string templateDir, string fileName, HttpResponse response)
        {
            SetParams(repParams);
            response.ClearContent();
            response.ContentType = MimeMapping.GetMimeMapping(fileName);
            response.AppendHeader("Content-Disposition", "attachment; filename=\"" + fileName + "\"");
            Make(response.OutputStream, templateDir);
        }
    }
}
