/*
 * Declares a filtered search of external event log entries by server, type, date range, source and
 * text fields, plus adding entries.
 */
using EW.Enums;
using Models;
using System;
using System.Collections.Generic;

namespace DAL.Interfaces
{
    public interface IExternalEventLogItemRepository
    {
        List<LogItem> GetExternalEventLogItems(string server, string SearchType, DateTime From, DateTime To, int SourceID, string Title, string Artist, string cart, string cut, bool Exact);
        void AddExternalEventLogItems(List<LogItem> LogItems);
    }
}
