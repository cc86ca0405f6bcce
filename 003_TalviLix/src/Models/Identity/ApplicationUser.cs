/*
 * Extends the Identity user with a creation time, three name parts and a required Dc link, and
 * follows the update and compare pattern of the other entities. Update copies profile fields, the
 * lockout flag, the email and DcId, but not roles or credentials. IsChange also reports
 * differences in role membership by RoleId. Two helpers build a full and a short display name.
 */
using Microsoft.AspNetCore.Identity;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace SYVIRO.Models
{
    public class ApplicationUser : IdentityUser<Guid>, Base.IUpdatedEntity<ApplicationUser>
    {
        public override Guid Id { get => base.Id; set => base.Id = value; }
        public DateTime DateCreate { get; set; }
        public string  Name { get; set; }
        public string  LastName { get; set; }
        public string  MiddleName { get; set; }
        public Guid DcId { get; set; }
        public Dc Dc { get; set; }
        // Navigation property
        public virtual ICollection<IdentityUserRole<Guid>> Roles { get; set; }

        public ApplicationUser()
        {
            // Set in UTC when the object is built; Update does not copy it.
            DateCreate = DateTime.UtcNow;
            Roles = new List<IdentityUserRole<Guid>>();
        }

        public void Update(ApplicationUser entity, bool isImport = false)
        {
            Name = entity.Name;
            LastName = entity.LastName;
            MiddleName = entity.MiddleName;
            LockoutEnabled = entity.LockoutEnabled;
            Email = entity.Email;
            DcId = entity.DcId;
            var userRoles = this.Roles.FirstOrDefault();
            var newRoles = entity.Roles.FirstOrDefault();
        }

        public bool IsApplyDelete()
        {
            return true;
        }

        public bool IsApplyAdd()
        {
            return true;
        }

        public bool IsChange(ApplicationUser oldEntity, bool isImport = false)
        {
            // Differences in the plain fields return at once, before any role checks.
            var isChange = Name != oldEntity.Name
                || LastName != oldEntity.LastName
                || MiddleName != oldEntity.MiddleName
                || Email != oldEntity.Email
                || DcId != oldEntity.DcId
                || 
                 LockoutEnabled != oldEntity.LockoutEnabled;
            if (isChange) return isChange;
            // A different number of role links is enough to count as changed.
            if (Roles.Count != oldEntity.Roles.Count)
                return true;
            // When the counts are equal, for example new {A,B} and old {A,C}, B is missing from
            // the old set, so the result is true.
            foreach (var role in Roles)
            {
                if (!oldEntity.Roles.Any(x => x.RoleId == role.RoleId))
                    return true;
            }
            // The reverse pass handles duplicates: new {A,A} and old {A,B} pass the first loop,
            // but B is missing from the new set.
            foreach (var role in oldEntity.Roles)
            {
                if (!Roles.Any(x => x.RoleId == role.RoleId))
                    return true;
            }
            return isChange;
        }
        public string GetUserName()
        {
            // For example "Doe Jane Ann (jdoe)"; a null part becomes empty text and leaves a
            // double space.
            return $"{LastName} {Name} {MiddleName} ({UserName})";
        }
        public string GetUserShortName()
        {
            // Writes empty strings back onto the user for null parts, so calling this changes the
            // object.
            Name = Name ?? "";
            MiddleName = MiddleName ?? "";
            LastName = LastName ?? "";
            // "Doe", "Jane", "Ann" gives "Doe J.A."; if all three are empty the result is a single
            // space, which trims to nothing, so UserName is returned.
            var name = $"{LastName} {(Name.Length > 0 ? Name.Substring(0, 1) + "." : "")}{(MiddleName.Length > 0 ? MiddleName.Substring(0, 1) + "." : "").Trim()}";
            if (name.Trim().Length > 0)
                return name;
            return UserName;
        }
    }
}
