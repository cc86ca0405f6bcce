/*
 * Binds the Entity Framework user store from ASP.NET Core Identity to ApplicationUser,
 * ApplicationRole, MVLContext and Guid keys, and converts ids between Guid and string.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using System;

namespace SYVIRO.Models
{
    public class ApplicationUserStore : UserStore<ApplicationUser, ApplicationRole, MVLContext, Guid>
    {
        public ApplicationUserStore(MVLContext context, IdentityErrorDescriber describer = null) : base(context, describer)
        {
        }

        /// <summary>
        /// A null or malformed string makes new Guid throw.
        /// </summary>
        public override Guid ConvertIdFromString(string id)
        {
            return new Guid(id);
        }

        public override string ConvertIdToString(Guid id)
        {
            return id.ToString();
        }
    }
}
