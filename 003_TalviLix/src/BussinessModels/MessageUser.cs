/*
 * Carries one numbered user message with its text, its ETypeMessageUser kind and an identifier of
 * any type.
 */
using System;
using SYVIRO.Models.Enums;

namespace SYVIRO.Models.BussinessModels
{
    public class MessageUser<TEntity>
    {
        public TEntity Id { get; set; }

        public int Number { get; set; }

        public string Text { get; set; }

        public ETypeMessageUser Type { get; set; }

    }
}
