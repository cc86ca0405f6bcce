/*
 * Wraps the ApplicationUser passed to the constructor and exposes its Id and the name returned by
 * its GetUserName method, read anew on every access.
 */
using System;
using SYVIRO.Models;

namespace SYVIRO.Data.Models
{
    /// <summary>
    /// Сведения о текущем пользователе
    /// </summary>
    public class ApplicationUserProvider
    {
        private readonly ApplicationUser _user;

        public ApplicationUserProvider(ApplicationUser user)
        {
            _user = user;
        }

        public Guid GetUserID => _user.Id;

        public string GetUserName => _user.GetUserName();
    }
}
