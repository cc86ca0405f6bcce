/*
 * Names a terminal equipment type and gives it a Guid identity.
 */
using System;

namespace SYVIRO.Calculate.Contract
{
    public interface ITypeTerminalEquipment
    {
        Guid ID { get; set;}
        string Name { get; set; }
    }
}
