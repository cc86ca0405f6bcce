/*
 * Extends the Identity role with a Guid key, a display name and a collection of user-role links.
 * Both constructors create Users as an empty list, so it is not null after construction.
 */
using Microsoft.AspNetCore.Identity;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace SYVIRO.Models
{
    public class ApplicationRole : IdentityRole<Guid>
    {
        #region -- Constructors --
        public ApplicationRole() : base() 
        {
            this.Users = new List<IdentityUserRole<Guid>>();
        }
        /// <summary>
        /// name becomes the Identity role name through the base constructor, and displayName is
        /// kept separately for showing to users.
        /// </summary>
        public ApplicationRole(string name, string displayName) : base(name)
        {
            this.Users = new List<IdentityUserRole<Guid>>();
            this.DisplayName = displayName;
        }
        #endregion

        // Override Id to map with 'Id' field
        [Column("Id")]
        public override Guid Id { get => base.Id; set => base.Id = value; }

        // Add new property
        public string DisplayName { get; set; }

        // Navigation property
        public virtual ICollection<IdentityUserRole<Guid>> Users { get; set; }
    }
}
