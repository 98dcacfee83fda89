/*
 * COM contract for one duty history lookup result, pairing a date with a name, as returned by
 * LookupDutyHistory.
 */
using System;
using System.Runtime.InteropServices;

namespace MSAToolsLibrary.SRRAssignmentHistory
{
    [ComVisible(true)]
    [Guid("8882D7E3-00C5-4AC3-954F-D336CBAF0685")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDutyAssignmentLookup
    {
        DateTime Date { get; set; }
        string Name { get; set; }
    }
}
