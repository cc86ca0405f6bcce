/*
 * Binds the Entity Framework role store from ASP.NET Core Identity to ApplicationRole, MVLContext
 * and Guid keys, turning role ids into strings and back.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using System;

namespace SYVIRO.Models
{
    public class ApplicationRoleStore : RoleStore<ApplicationRole, MVLContext, Guid>
    {
        public ApplicationRoleStore(MVLContext context, IdentityErrorDescriber describer) : base(context, describer)
        {
        }

        public override string ConvertIdToString(Guid id)
        {
            return id.ToString();
        }

        /// <summary>
        /// new Guid(string) throws on a null or badly formatted id rather than returning a default.
        /// </summary>
        public override Guid ConvertIdFromString(string id)
        {
            return new Guid(id);
        }
    }
}
