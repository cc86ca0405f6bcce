/*
 * Contracts for sending email to one or several addresses and for sending SMS to a number.
 */
using System.Threading.Tasks;

namespace SYVIRO.Services
{
    public interface IEmailSender
    {
        Task SendEmailAsync(string[] emails, string subject, string message);
        Task SendEmailAsync(string email, string subject, string message);
    }
    public interface ISmsSender
    {
        Task SendSmsAsync(string number, string message);
    }
}
