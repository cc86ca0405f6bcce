/*
 * Returns the next free sort number for one DcID's lines, creating a context when none is passed
 * in.
 */
using Microsoft.EntityFrameworkCore;
using SYVIRO;
using SYVIRO.Models;
using System;
using System.Linq;

namespace SYVIRO.Models.Helpers
{
    public static class DcLineHelper
    {
        public static int GetMaxNumber(Guid dcId, MVLContext _db)
        {

            try
            {
                if (_db == null)
                    _db = new MVLContext();
                // With no lines, Max over nullable ints gives null, so the result is 0 + 1 = 1; a
                // highest SortNumber of 7 gives 8.
                int maxNumber = (_db.DcLine.AsNoTracking().Where(x => x.DcID == dcId).Max(x => (int?)x.SortNumber) ?? 0) + 1;
                return maxNumber;
            }
            catch (Exception ex)
            {
                SYVIRO.Logger.AddLogAsync(ex);
                // -1 marks failure after logging, since valid results start at 1.
                return -1;
            }
        }
    }
}
