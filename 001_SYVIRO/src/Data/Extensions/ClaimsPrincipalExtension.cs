/*
 * Reads the NameIdentifier claim value from a ClaimsPrincipal, giving null when the principal is
 * null or has no such claim.
 */
using System.Security.Claims;

namespace SYVIRO.Data.Extensions
{
    public static class ClaimsPrincipalExtension
    {
        /// <summary>
        /// Идентификатор пользователя из его утверждений
        /// </summary>
        public static string GetUserId(this ClaimsPrincipal principal)
        {
            return principal?.FindFirst(ClaimTypes.NameIdentifier)?.Value;
        }
    }
}
