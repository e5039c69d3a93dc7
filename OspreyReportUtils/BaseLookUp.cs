/*
 * Serializable description and value string pairs, with one empty subclass per kind of lookup.
 */
using System;

namespace OspreyReportUtils
{
    [Serializable]
    public class BaseLookUp
    {
        public string Description;
        public string Value;
    }

    /// <summary>
    /// The subclasses add no members and differ only by type.
    /// </summary>
    [Serializable]
    public class FeeEarnerLookUp : BaseLookUp {}
    [Serializable]
    public class WorktypeLookUp : BaseLookUp {}
    [Serializable]
    public class BranchLookUp : BaseLookUp {}
    [Serializable]
    public class DepartmentLookUp : BaseLookUp {}
    [Serializable]
    public class FranchiseLookUp : BaseLookUp {}
    [Serializable]
    public class UserLookUp : BaseLookUp {}
    [Serializable]
    public class CurrencyLookUp : BaseLookUp {}
    [Serializable]
    public class BankLookUp : BaseLookUp {}
    [Serializable]
    public class JournalLookUp : BaseLookUp {}
    [Serializable]
    public class PrivateLALookUp : BaseLookUp {}
}
