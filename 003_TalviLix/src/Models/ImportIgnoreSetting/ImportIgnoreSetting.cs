/*
 * Stores a value with an ignore type and an optional parent id, with the add, update and
 * change-check methods its interfaces require.
 */
using SYVIRO.Models.Base;
using System;

namespace SYVIRO.Models
{
    public class ImportIgnoreSetting: IIdEntity<Guid>, IUpdatedEntity<ImportIgnoreSetting>
    {
        public Guid Id { get; set; }
        public string Value { get; set; }
        public ETypeIgnore TypeIgnore { get; set; }
        public Guid? ParentID { get; set; }
        /// <summary>
        /// Id is copied along with the other fields, so the target takes on the source's identity.
        /// </summary>
        public void Update(ImportIgnoreSetting entity, bool isImport = false)
        {
            ParentID = entity.ParentID;
            Value = entity.Value;
            TypeIgnore = entity.TypeIgnore;
            Id = entity.Id;
        }

        public bool IsApplyDelete()
        {
            return true;
        }

        public bool IsApplyAdd()
        {
            return true;
        }

        /// <summary>
        /// Id is left out, so only ParentID, Value and TypeIgnore decide a change; Value uses
        /// ordinal string equality.
        /// </summary>
        public bool IsChange(ImportIgnoreSetting oldEntity, bool isImport = false)
        {
            return ParentID != oldEntity.ParentID || Value != oldEntity.Value || TypeIgnore != oldEntity.TypeIgnore;
        }
    }
}
