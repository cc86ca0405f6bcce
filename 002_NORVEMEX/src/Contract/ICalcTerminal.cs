using System.Collections.Generic;

namespace SYVIRO.Calculate.Contract
{
	public interface ICalcTerminal
    {
        string Name { get; set; }

        string From { get; set; }

        string To { get; set; }

        int Count { get; set; }

        /// <summary>
        /// This is an IList, so rows can be added. Count is a separate property that is not tied to
        /// the list's size.
        /// </summary>
        IList<IIdtnRow> Terminals { get; set; }
    }
}
