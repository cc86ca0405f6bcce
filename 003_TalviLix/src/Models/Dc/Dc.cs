/*
 * Represents a node in a tree of Dc records, each with an optional parent, its line links and its
 * users. The constructor starts all three collections empty so the delete and change checks can
 * count and compare them without null checks.
 */
using SYVIRO.Models.Enums;
using System;
using System.Collections.Generic;
using GlobalLibrary;
using SYVIRO.Models.Base;

namespace SYVIRO.Models
{
    public class Dc: IIdEntity<Guid>, IUpdatedEntity<Dc>
    {
        public Guid Id { get; set; }
        public Guid? ParentID { get; set; }
        public string Name { get; set; }
        public Dc Parent { get; set; }
        public virtual ICollection<DcLine> Lines { get; set; }
        public virtual ICollection<ApplicationUser> Users { get; set; }
        public virtual ICollection<Dc> ChildDcs { get; set; }
        public Dc()
        {
            Lines = new HashSet<DcLine>();
            Users = new HashSet<ApplicationUser>();
            ChildDcs = new HashSet<Dc>();
        }
        /// <summary>
        /// Outside import, Users and Lines are replaced by the incoming collections, not merged; an
        /// import touches only the name and parent.
        /// </summary>
        public void Update(Dc entity, bool isImport = false)
        {
            Name = entity.Name;
            ParentID = entity.ParentID;
            if (!isImport)
            {
                Users = entity.Users;
                Lines = entity.Lines;
            }
        }

        /// <summary>
        /// Deletion is allowed only for a node with no users, no line links and no child nodes.
        /// </summary>
        public bool IsApplyDelete()
        {
            return Users.Count == 0 && Lines.Count == 0 && ChildDcs.Count == 0;
        }

        public bool IsApplyAdd()
        {
            return true;
        }

        /// <summary>
        /// Name and parent are compared first. During import, or once they differ, the collections
        /// are not examined; otherwise line links and then users go through
        /// IsNotEqualEntityCollection.
        /// </summary>
        public bool IsChange(Dc oldEntity, bool isImport = false)
        {
            bool isChange = Name != oldEntity.Name || ParentID != oldEntity.ParentID;
            if (isChange || isImport)
            {
                return isChange;
            }
            isChange = oldEntity.Lines.IsNotEqualEntityCollection(Lines, x => x.LineId, p => p.DcID);
            if (isChange)
            {
                return isChange;
            }
            isChange = oldEntity.Users.IsNotEqualEntityCollection(Users, x => x.Id);
            return isChange;
        }
    }
}
