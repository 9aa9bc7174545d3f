using System;
using System.Text.RegularExpressions;

namespace Melreno.PL.Mail
{
    /// <summary>
    /// Takes an attachment out of a mail saved as a MIME message (.eml).
    /// </summary>
    public class MailReader
    {
        /// <summary>
        /// Returns the content of the first base64 attachment whose file name ends with extension,
        /// or null when there is none.
        /// </summary>
        public byte[] GetAttachment(string mimeMessage, string extension)
        {
            Match boundary = Regex.Match(mimeMessage, "boundary=\"?([^\";\\r\\n]+)\"?", RegexOptions.IgnoreCase);
            if (!boundary.Success)
                return null;
            foreach (string part in mimeMessage.Split(new string[] { "--" + boundary.Groups[1].Value }, StringSplitOptions.None))
            {
                int bodyStart = part.IndexOf("\r\n\r\n");
                if (bodyStart < 0)
                    bodyStart = part.IndexOf("\n\n");
                if (bodyStart < 0)
                    continue;
                string headers = part.Substring(0, bodyStart);
                Match name = Regex.Match(headers, "(file)?name=\"?([^\";\\r\\n]+)\"?", RegexOptions.IgnoreCase);
                if (name.Success && name.Groups[2].Value.EndsWith(extension, StringComparison.OrdinalIgnoreCase)
                    && Regex.IsMatch(headers, "Content-Transfer-Encoding:\\s*base64", RegexOptions.IgnoreCase))
                    return Convert.FromBase64String(Regex.Replace(part.Substring(bodyStart), "\\s", ""));
            }
            return null;
        }
    }
}
