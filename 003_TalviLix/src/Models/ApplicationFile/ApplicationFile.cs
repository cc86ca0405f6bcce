/*
 * Stores a file's name, type label and raw bytes under a Guid id. Update copies all four values,
 * and adding or deleting is always allowed.
 */
using SYVIRO.Models.Base;
using System;

namespace SYVIRO.Models
{
    public class ApplicationFile : IIdEntity<Guid>
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }
       
        public byte[] Content { get; set; }

        public void Update(ApplicationFile entity)
        {
            Id = entity.Id;
            Name = entity.Name;
            Type = entity.Type;
            // The array is assigned by reference, so both instances share one byte buffer
            // afterwards.
            Content = entity.Content;
        }

        public bool IsApplyDelete()
        {
            return true;
        }

        public bool IsApplyAdd()
        {
            return true;
        }
    }
}
