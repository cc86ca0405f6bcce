/*
 * Looks up a user by Id in a short-lived, non-tracking context of its own, and returns the
 * formatted name, or an empty string when no user matches.
 */
using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using SYVIRO.Models;

namespace MVL.Helpers
{
    public static class UserHelper
    {
        /// <summary>
        /// ФИО и логин пользователя для журналов
        /// </summary>
        public static string GetUserFullName(Guid userId)
        {
            using (var db = new MVLContext())
            {
                return db.Users.AsNoTracking().FirstOrDefault(x => x.Id == userId)?.GetUserName() ?? "";
            }
        }
    }
}
