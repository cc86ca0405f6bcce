/*
 * Plain pairing of an ID and a name that implements ITypeTerminalEquipment.
 */
using SYVIRO.Calculate.Contract;
using System;

namespace SYVIRO.Calculate.ContractModel
{
    public class TypeTerminalContract : ITypeTerminalEquipment
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
    }
}
