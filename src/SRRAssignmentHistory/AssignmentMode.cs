/*
 * Schedule mode for duty history entries: Weekly is 0, Midweek 1 and Weekend 2; these are plain
 * values, not flags.
 */
using System;
using System.Runtime.InteropServices;

namespace MSAToolsLibrary.SRRAssignmentHistory
{
    [ComVisible(true)]
    [Guid("C840E1EF-51FD-4AEE-B321-CEA4F7B44703")]
    public enum AssignmentMode : int
    {
        Weekly      = 0x00000000,
        Midweek     = 0x00000001,
        Weekend     = 0x00000002
    }
}
