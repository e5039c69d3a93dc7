/*
 * Lists the kinds of database object, with None as the zero default.
 */
using System;

namespace OspreyReportUtils
{
    [Serializable]
    public enum DatabaseObjectType
    {
        None = 0, Table = 1, View = 2, StoredProcedure = 3
    }
}
