/*
 * Defines two bit-flag role enums used to select publishers and meeting personnel by assignment:
 * AssignmentType for the general role set and WeekendAssignmentType for a separate weekend role
 * set. Each named member is one distinct bit, so values can be combined with OR and tested with
 * AND.
 */
using System;
using System.Runtime.InteropServices;

namespace MSAToolsLibrary.PublisherEntry.AssignmentInfo
{
    /// <summary>
    /// Each value other than None is a single bit from 0x1 to 0x10000000, bits 0 to 28, so every
    /// combination is unique: Attendant | Sound = 0x001 | 0x100 = 0x101.
    /// </summary>
    [ComVisible(true)]
    [Guid("0561AA4D-C29F-4D81-B5B5-8D518F8A2A76")]
    [Flags]
    public enum AssignmentType : int
    {
        /// <summary>
        /// Because None is zero, a test such as (x &amp; None) != 0 is always false, so None can
        /// only be matched by equality.
        /// </summary>
        None                = 0x00000000,//bits 0 - 31
        Attendant           = 0x00000001,
        ConductorCBS        = 0x00000002,
        ReaderCBS           = 0x00000004,
        Chairman            = 0x00000008,
        Mike                = 0x00000010,
        PlatformAttendant   = 0x00000020,
        Prayer              = 0x00000040,
        OCLM                = 0x00000080,
        Sound               = 0x00000100,
        Student             = 0x00000200,
        /// <summary>
        /// A custom assignment is further identified by the separate integer index that the
        /// publisher and name-query calls take.
        /// </summary>
        Custom              = 0x00000400,
        Demonstration       = 0x00000800,
        Assistant           = 0x00001000,
        Host                = 0x00002000,
        CoHost              = 0x00004000,
        OCLMTreasures       = 0x00008000,
        OCLMGems            = 0x00010000,
        OCLMLiving          = 0x00020000,
        StudentBibleReading = 0x00040000,
        StudentDiscussion   = 0x00080000,
        StudentTalk         = 0x00100000,
        ZoomAttendant       = 0x00200000,
        AuxClassCounsellor  = 0x00400000,
        WeekendChairman     = 0x00800000,
        Interpreter         = 0x01000000,
        WatchtowerConductor = 0x02000000,
        WatchtowerReader    = 0x04000000,
        WeekendPrayer       = 0x08000000,
        BibleVersesReader   = 0x10000000
    }

    /// <summary>
    /// Numbered independently of AssignmentType, so a shared name has a different value: Host is 1
    /// here but 0x2000 there, and converting needs a mapping by name rather than a cast.
    /// </summary>
    [ComVisible(true)]
    [Guid("DE850792-7E0C-4D36-A79E-A907706362A1")]
    [Flags]
    public enum WeekendAssignmentType : int
    {
        None = 0,
        Host = 1,
        CoHost = 2,
        ZoomAttendant = 4,
        Chairman = 8,
        Prayer = 0x00000010,
        Conductor = 0x00000020,
        Reader = 0x00000040,
        BibleVersesReader = 0x00000080,
        Interpretor = 0x00000100,
        Hospitality = 0x00000200,
        HomeSpeaker = 0x00000400,
        AwaySpeaker = 0x00000800,
        Misc = 0x00001000
    }  
}
