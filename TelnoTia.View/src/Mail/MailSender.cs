using System;
using System.Net.Mail;

using SOLROTIA.Common;

namespace Melreno.Mail
{
    /// <summary>
    /// Sends a mail with System.Net.Mail. Server, port, sender and credentials come from the
    /// system.net/mailSettings/smtp section of the program's config.
    /// </summary>
    public class MailSender
    {
        public ResponseMessage Send(string to, string subject, string body, string attachFileFullName)
        {
            ResponseMessage result = new ResponseMessage();
            try
            {
                // The parameterless SmtpClient reads host, port and credentials from the
                // mailSettings config section.
                using (SmtpClient client = new SmtpClient())
                using (MailMessage mail = new MailMessage())
                {
                    // A null, empty or badly formed address throws here and is reported as Status
                    // -1.
                    mail.To.Add(to);
                    mail.Subject = subject;
                    mail.Body = body;
                    // Null means no attachment. A missing file throws and is reported the same
                    // way.
                    if (attachFileFullName != null)
                        mail.Attachments.Add(new Attachment(attachFileFullName));
                    client.Send(mail);
                }
                // 0 on success and -1 on failure, matching the Status >= 0 checks of the forms.
                result.Status = 0;
                result.message.Add(string.Format("Richiesta inviata a {0}.", to));
            }
            catch (Exception ex)
            {
                result.Status = -1;
                result.message.Add("Invio eMail non riuscito: " + ex.Message);
            }
            return result;
        }
    }
}
