/*
 * Appends a message to a MessageUser list, numbered one past its highest Number; a null list is
 * ignored and exceptions are swallowed.
 */
using SYVIRO.Models.BussinessModels;
using SYVIRO.Models.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYVIRO
{
    public static class MessageUserExtension
    {
        public static void AddLog<TEntity>(this IList<MessageUser<TEntity>> logs, TEntity id = default,
            string message = null, ETypeMessageUser type = ETypeMessageUser.Info)
            where TEntity: struct
        {
            try
            {
                if (logs == null)
                    return;
                // Ordering by Number rather than by position lets entries stored out of order
                // still yield a new highest number; numbers 1, 4 and 2 give 5.
                MessageUser<TEntity> log = logs.OrderByDescending(x => x.Number).FirstOrDefault();
                int newNumber = 1;
                if (log != null)
                {
                    newNumber = log.Number + 1;
                }

                logs.Add(new MessageUser<TEntity>()
                {
                    Number = newNumber,
                    Text = message,
                    Type = type
                }) ;
            }
            catch (Exception)
            {
            }
        }
    }
}
