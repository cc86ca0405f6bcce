/*
 * Sends one HTML message to a set of addresses through an SmtpClient built from the Smtp
 * configuration section; the single-address overload forwards to the array version. Send failures
 * are written to the log and not rethrown to the caller.
 */
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;

namespace SYVIRO.Services
{
    /// <summary>
    /// Отправка писем через SMTP-сервер из настроек (раздел Smtp: Host, Port, From)
    /// </summary>
    public class EmailSender : IEmailSender
    {
        private readonly IConfigurationSection _settings;

        public EmailSender(IConfiguration configuration)
        {
            _settings = configuration.GetSection("Smtp");
        }

        public async Task SendEmailAsync(string[] emails, string subject, string message)
        {
            // Null, empty and whitespace entries are dropped; when nothing is left, no message is
            // built and no connection is made.
            var recipients = (emails ?? new string[0]).Where(x => !string.IsNullOrWhiteSpace(x)).ToArray();
            if (recipients.Length == 0)
            {
                return;
            }
            // All recipients go into the To list of a single message; the port falls back to 25
            // when the setting is absent.
            using (var mail = new MailMessage { From = new MailAddress(_settings["From"]), Subject = subject, Body = message, IsBodyHtml = true })
            using (var client = new SmtpClient(_settings["Host"], int.Parse(_settings["Port"] ?? "25")))
            {
                foreach (var email in recipients)
                {
                    mail.To.Add(email);
                }
                try
                {
                    await client.SendMailAsync(mail);
                }
                catch (System.Exception ex)
                {
                    await Logger.AddLogAsync(ex);
                }
            }
        }

        public Task SendEmailAsync(string email, string subject, string message)
        {
            return SendEmailAsync(new[] { email }, subject, message);
        }
    }
}
