using System;
using System.ComponentModel.DataAnnotations.Schema;
using SYVIRO.Models.Base;

namespace SYVIRO.Models
{
    /// <summary>
    /// Нормативный Документ
    /// </summary>
    public class NormativeDocument : IIdEntity<Guid>, IReference<string>, IDeleted
    {
        /// <summary>
        /// Идентификатор нормативного документа
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Название
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Полное название
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// Признак того, является ли запись удаленной
        /// </summary>
        public bool IsDel { get; set; }
        
        /// <summary>
        /// Идентификатор объекта файла
        /// </summary>
        public Guid? DocumentID { get; set; }

        /// <summary>
        /// Объект файла
        /// </summary>
        [ForeignKey("DocumentID")]
        public virtual ApplicationFile Document { get; set; }

        /// <summary>
        /// Copies only Name and FullName; Id, IsDel and the file link keep their current values.
        /// </summary>
        public void Update(NormativeDocument entity)
        {
            Name = entity.Name;
            FullName = entity.FullName;
        }

        /// <summary>
        /// Deletion and addition are always allowed for this reference.
        /// </summary>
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
